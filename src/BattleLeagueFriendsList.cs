/*
 * Builds the vertical list of friend panels used to pick players for a league slot, in three
 * modes: members already in the slot (LoadSelectorForLeague), friends not yet in the slot
 * (LoadFriendsForLeague, which runs a coroutine), and every friend without selection
 * (LoadAllFriends). Each mode clears the old panels and spacer first. It then adds selectable
 * panels, followed by one spacer and the unselectable panels. Panel animation delays are staggered
 * from 0.1 s in steps of 0.025 s. UpdateSelected turns the selection count into the label, the
 * button state and _canSelectNew, which every panel reads through the lambda it got in Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueFriendsList : MonoBehaviour
{
    [SerializeField] private BattleLeagueSpacerPanel _spacerPrefab;
    [SerializeField] private BattleLeagueFriendPanel _friendPrefab;
    [SerializeField] private Transform _friendsListRoot;
    [SerializeField] private Text _fullLeagueName;
    [SerializeField] private Text _selectedCount;
    [SerializeField] private GameObject _loader;
    [SerializeField] private GameObject _disabledButton;
    [SerializeField] private GameObject _normalButton;

    /// <summary>
    /// Every panel created by the current load, selectable or not, so Clear can destroy them all
    /// and the selection queries see the whole list.
    /// </summary>
    private List<BattleLeagueFriendPanel> _panels = new List<BattleLeagueFriendPanel>();
    /// <summary>
    /// A load creates at most one spacer, so one reference is enough to remove it later.
    /// </summary>
    private BattleLeagueSpacerPanel _lastSpacer;
    private int _minimumSelection;
    /// <summary>
    /// A value of int.MaxValue means no upper bound; UpdateSelected then shows only the count,
    /// without the "/ max" part.
    /// </summary>
    private int _maximumSelection;
    /// <summary>
    /// Panels read this through a closure, not a copy, so a change made by UpdateSelected reaches
    /// every existing panel without reloading it.
    /// </summary>
    private bool _canSelectNew;
    /// <summary>
    /// Incremented on each LoadFriendsRoutine start; a routine compares its own snapshot with this
    /// after its waits to learn whether a newer load has taken over.
    /// </summary>
    private int _loadsStarted;

    /// <summary>
    /// Unsubscribes before Destroy because Unity destroys objects only at the end of the frame, and
    /// a pending panel could still call UpdateSelected with a stale count.
    /// </summary>
    private void Clear()
    {
        foreach (BattleLeagueFriendPanel panel in _panels)
        {
            panel.OnSelectedChanged -= UpdateSelected;
            Destroy(panel.gameObject);
        }

        if (_lastSpacer != null)
        {
            Destroy(_lastSpacer.gameObject);
            _lastSpacer = null;
        }

        _panels.Clear();
    }

    /// <summary>
    /// Sets at least one pick and no maximum; the list itself is cleared inside the coroutine, not
    /// here.
    /// </summary>
    public void LoadFriendsForLeague(int leagueSlot)
    {
        _minimumSelection = 1;
        _maximumSelection = int.MaxValue;
        SetFullLeagueName(leagueSlot);
        StartCoroutine(LoadFriendsRoutine(leagueSlot));
    }

    /// <summary>
    /// Lists players who have joined this league slot. With offlineUnavailable set, the local player is
    /// skipped and offline players go below a spacer, unselectable.
    /// </summary>
    public void LoadSelectorForLeague(int leagueSlot, bool offlineUnavailable, int minimumSelection, int maximumSelection)
    {
        Clear();
        _minimumSelection = minimumSelection;
        _maximumSelection = maximumSelection;
        SetFullLeagueName(leagueSlot);

        // Offline players are collected here and rendered later, so they end up below every online
        // entry.
        List<ProfileInfo> offline = new List<ProfileInfo>();
        float delay = 0.1f;
        LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(leagueSlot);
        string me = PlayerSaveDataManager.Instance.NetworkUserName;
        // Inactive players are dropped. The bool key sorts the local player first (true before
        // false), then the rest by readable name: "Zed" (me), "Amy" and "Bob" come out as Zed,
        // Amy, Bob.
        List<LeaguePlayer> players = slot.Players.Where(x => x.IsActive).OrderByDescending(x => x.Player.BuildUserName() == me).ThenBy(x => x.Player.GetReadableName()).ToList();
        foreach (LeaguePlayer player in players)
        {
            if (offlineUnavailable && player.Player.BuildUserName() == me) //Offline unavailable also excludes self
                continue;
            
            if (offlineUnavailable && !ChatServer.Instance.IsFriendOnline(player.Player.BuildUserName()))
            {
                offline.Add(player.Player);
                continue;
            }

            BattleLeagueFriendPanel friend =
                Instantiate(_friendPrefab, _friendsListRoot, false);

            // The first panel animates after 0.1 s, the next after 0.125 s and so on; offline
            // panels and the spacer continue the same sequence.
            friend.Load(player.Player, delay, () => _canSelectNew);
            delay += 0.025f;


            friend.CanSelect = true;
            friend.IsSelected = false;
            friend.OnSelectedChanged += UpdateSelected;

            _panels.Add(friend);
        }

        if (offline.Count > 0)
        {
            // Instantiate with a parent appends as the last child, so the spacer sits just below
            // the online panels.
            _lastSpacer = Instantiate(_spacerPrefab, _friendsListRoot, false);
            string offlineToken = Translator.Instance.Token("common_offline");
            _lastSpacer.Load(offlineToken, delay);
            delay += 0.025f;
            foreach (ProfileInfo profile in offline)
            {
                BattleLeagueFriendPanel friend =
                    Instantiate(_friendPrefab, _friendsListRoot, false);
                
                friend.Load(profile, delay, () => _canSelectNew);
                delay += 0.025f;

                // Offline panels are not subscribed to OnSelectedChanged because they cannot be
                // selected.
                friend.CanSelect = false;
                friend.IsSelected = false;
                _panels.Add(friend);
            }
        }

        // Every panel starts unselected, so this shows a count of 0 and sets the buttons and
        // _canSelectNew to match the new bounds.
        UpdateSelected();
    }

    private IEnumerator LoadFriendsRoutine(int leagueSlot)
    {
        // The snapshot is taken before Clear, so the newest call owns the list from here on.
        int load = ++_loadsStarted;
        Clear();
        _loader.SetActive(true);

        // The friend list is refreshed before CheckFriends runs, so the occupancy check sees
        // current friends.
        yield return DataManager.Instance.UpdateFriendList();

        DataManager.CheckFriends checkFriends = new DataManager.CheckFriends(leagueSlot);
        yield return checkFriends.Run();
        yield return new WaitForSeconds(0.5f);
        // A later load has cleared the list and fills it itself.
        if (load != _loadsStarted)
            yield break;
        float delay = 0.1f;
        List<Friend> unavailable = new List<Friend>();
        LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(leagueSlot);
        // Players already in this slot are added to the occupied set, so they also appear as
        // unavailable rather than selectable.
        foreach (LeaguePlayer player in slot.Players)
        {
            checkFriends.OccupiedFriends.Add(player.Player.BuildUserName());
        }
        
        foreach (Friend friend in PlayerSaveDataManager.Instance.Friends)
        {
            // Only friends whose State is Sent are listed; every other state is skipped.
            if (friend.State != FriendState.Sent)
                continue;

            if (checkFriends.OccupiedFriends.Contains(friend.UserName))
            {
                unavailable.Add(friend);
                continue;
            }


            BattleLeagueFriendPanel panel =
                Instantiate(_friendPrefab, _friendsListRoot, false);

            panel.Load(friend.Profile, delay, () => _canSelectNew);
            delay += 0.025f;


            panel.CanSelect = true;
            panel.IsSelected = false;
            panel.OnSelectedChanged += UpdateSelected;

            _panels.Add(panel);
        }

        if (unavailable.Count > 0)
        {
            // Slots 0, 1 and 2 pick the day, week or month text; any other slot leaves the spacer
            // text empty.
            _lastSpacer = Instantiate(_spacerPrefab, _friendsListRoot, false);
            string text = "";
            switch (leagueSlot)
            {
                case 0:
                    text = Translator.Instance.Token("battle_league_duration_day_engaged");
                    break;
                case 1:
                    text = Translator.Instance.Token("battle_league_duration_week_engaged");
                    break;
                case 2:
                    text = Translator.Instance.Token("battle_league_duration_month_engaged");
                    break;
            }

            _lastSpacer.Load(text, delay);
            delay += 0.025f;
            foreach (Friend friend in unavailable)
            {
                BattleLeagueFriendPanel panel =
                    Instantiate(_friendPrefab, _friendsListRoot, false);

                panel.Load(friend.Profile, delay, () => _canSelectNew);
                delay += 0.025f;

                panel.CanSelect = false;
                panel.IsSelected = false;
                _panels.Add(panel);
            }
        }

        // The loader hides only after all panels exist and the counters are refreshed.
        UpdateSelected();
        _loader.SetActive(false);
    }

    /// <summary>
    /// Slots outside 0–2 leave the label unchanged.
    /// </summary>
    private void SetFullLeagueName(int leagueSlot)
    {
        switch (leagueSlot)
        {
            case 0:
                _fullLeagueName.text = Translator.Instance.Token("battle_league_duration_day_full");
                break;
            case 1:
                _fullLeagueName.text = Translator.Instance.Token("battle_league_duration_week_full");
                break;
            case 2:
                _fullLeagueName.text = Translator.Instance.Token("battle_league_duration_month_full");
                break;
        }
    }

    /// <summary>
    /// Panels here are created with CanSelect false. When shouldDelay is false every panel gets
    /// delay 0, but the delay variable still advances.
    /// </summary>
    public void LoadAllFriends(bool shouldDelay = true)
    {
        Clear();
        if (_loader != null)
        {
            _loader.SetActive(false);
        }

        float delay = 0.1f;
        foreach (Friend friend in PlayerSaveDataManager.Instance.Friends)
        {
            if (friend.State != FriendState.Sent)
                continue;

            BattleLeagueFriendPanel panel =
                Instantiate(_friendPrefab, _friendsListRoot, false);

            panel.Load(friend.Profile, shouldDelay ? delay : 0, () => _canSelectNew);
            delay += 0.025f;


            panel.CanSelect = false;
            panel.OnSelectedChanged += UpdateSelected;

            _panels.Add(panel);
        }
    }

    /// <summary>
    /// Lazy queries: each enumeration reads the panels' current IsSelected values, not a snapshot
    /// taken at call time.
    /// </summary>
    public IEnumerable<string> GetSelectedUsers()
    {
        return _panels.Where(x => x.IsSelected).Select(x => x.UserName);
    }

    public IEnumerable<ProfileInfo> GetSelectedProfiles()
    {
        return _panels.Where(x => x.IsSelected).Select(x => x.Profile);
    }

    /// <summary>
    /// Panels call this whenever their selection changes. With no count label it returns at once
    /// and leaves buttons and _canSelectNew as they were. Example with minimum 1 and maximum 4: 2
    /// selected shows "2 / 4", enables the normal button and allows more picks; 4 selected stays
    /// valid but sets _canSelectNew to false.
    /// </summary>
    public void UpdateSelected()
    {
        if (_selectedCount != null)
        {
            int selected = GetSelectedUsers().Count();

            string label;
            if (_maximumSelection != int.MaxValue) label = selected + " / " + _maximumSelection;
            else label = selected.ToString();

            // The translated token carries a "{0}" placeholder, which is filled by plain
            // replacement.
            _selectedCount.text = Translator.Instance.Token("battle_league_players_selected").Replace("{0}", label);
            
            bool isValid = selected >= _minimumSelection && selected <= _maximumSelection;
            _normalButton.SetActive(isValid);
            _disabledButton.SetActive(!isValid);

            _canSelectNew = selected < _maximumSelection;
        }
    }
}
