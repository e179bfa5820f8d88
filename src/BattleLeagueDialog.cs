/*
 * Runs the battle-league dialog: choosing one of three league slots, creating or joining a league,
 * answering invites, picking an arena, then a toy or digital match mode. A single State value,
 * changed only through SetState, decides what is visible. SetState hides the overlay panels, may
 * redirect SelectArena to a results or waiting view, runs per-state setup, then toggles every
 * BattleLeagueItem child by MatchesState. Server work runs in coroutines that usually switch to
 * Loading, run DataManager calls, finish with SyncLeagues and a fixed wait, then reload the slot
 * from PlayerSaveDataManager and move on. Chat server events trigger silent resyncs while the
 * matching screen is open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class BattleLeagueDialog : DialogController
{
    /// <summary>
    /// Each state is its own bit, so values can be combined into a mask, but this class holds
    /// exactly one state at a time and compares states with ==.
    /// </summary>
    [Flags]
    public enum State
    {
        Loading = 1,
        SelectLeague = 1 << 1,
        CreateLeague = 1 << 2,
        SelectArena = 1 << 3,
        Results = 1 << 4,
        SelectMode = 1 << 5,
        SelectDigitalGame = 1 << 6,
        SelectToyGame = 1 << 7,
        SelectToyOpponent = 1 << 8,
        SelectTournamentParticpants = 1 << 9,
        SelectDigitalOpponent = 1 << 10,
        SelectDigitalExhibition = 1 << 11,
        ToyBattle = 1 << 12,
        DigitalResults = 1 << 13,
        BrowseFinalResults = 1 << 14,
        Splash = 1 << 15,
        InitialLoading = 1 << 16
    }

    [SerializeField]
    private float _minimumWait = 0.35f;

    /// <summary>
    /// Shows slot 0; the week and month tiles below show slots 1 and 2.
    /// </summary>
    [SerializeField]
    private BattleLeagueHexagon _dayLeagueTile = null;
    [SerializeField]
    private BattleLeagueHexagon _weekLeagueTile = null;
    [SerializeField]
    private BattleLeagueHexagon _monthLeagueTile = null;
    [SerializeField]
    private BattleLeagueTimer _timer = null;

    [SerializeField]
    private RectTransform _headerSlider = null;

    /// <summary>
    /// Friend picker used when creating a league; its selection is read by CreateLeagueRoutine.
    /// </summary>
    [SerializeField]
    private BattleLeagueFriendsList _creator = null;

    /// <summary>
    /// Friend picker for inviting more players into an existing league; read by
    /// InviteNewPlayersRoutine.
    /// </summary>
    [SerializeField]
    private BattleLeagueFriendsList _inviter = null;

    [SerializeField]
    private BattleLeagueFriendsList _friends = null;


    [SerializeField]
    private BattleLeagueScoreboard _scoreboard = null;

    /// <summary>
    /// Shared by toy head-to-head, toy tournament and digital head-to-head, each loading it with
    /// different counts.
    /// </summary>
    [SerializeField]
    private BattleLeagueFriendsList _particpantSelector = null;

    [SerializeField]
    private ArenaSelectController _arenaSelect = null;

    [SerializeField]
    private BattleLeagueInvitations _invitations = null;

    [SerializeField]
    private BattleLeagueToyBattler _toyBattler = null;

    [SerializeField]
    private BattleLeagueScoreChange _scoreChange = null;

    [SerializeField]
    private BattleLeagueExhibitionSelector _exhibitionSelector = null;

    [SerializeField]
    private BattleLeagueDigitalResults _digitalResults = null;

    [SerializeField]
    private BattleLeagueArenaScoreboard _arenaScoreboard = null;

    [SerializeField]
    private BattleLeagueFinalResults _finalResults = null;


    [SerializeField]
    private GameObject _waitingForParticpants = null;

    /// <summary>
    /// Overlay used by the invite and decline routines, which work without leaving the current
    /// state.
    /// </summary>
    [SerializeField]
    private GameObject _genericLoading = null;

    [SerializeField]
    private Image _arenaPreview = null;

    [SerializeField]
    private Image _arenaBacking = null;

    [SerializeField]
    private GameObject _leagueMenu = null;

    [SerializeField]
    private GameObject _quitConfirmPrompt = null;

    /// <summary>
    /// A new copy is instantiated for each rank change and destroyed in DismissRankChange.
    /// </summary>
    [SerializeField]
    private BattleLeagueRankChange _rankChangePrefab = null;

    [SerializeField]
    private GameObject _welcomeTutorial;

    [SerializeField]
    private GameObject _createTutorial;

    [SerializeField]
    private GameObject _manageTutorial;

    [SerializeField]
    private GameObject _friendsTutorial;

    /// <summary>
    /// Zero-based slot index, static so it persists across openings of the dialog.
    /// </summary>
    static int _currentLeagueSlotId;

    private State _currentState = State.SelectLeague;

    private BattleLeagueItem[] _items;

    private BattleLeagueRankChange _rankChange = null;

    /// <summary>
    /// Invites for the chosen slot that have not been declined while the invitation panel is open.
    /// </summary>
    private List<LeagueInvite> _currentInvites = new List<LeagueInvite>();

    /// <summary>
    /// Declined invites waiting to be sent to the server; emptied by DeclineRequestRoutine and
    /// reset whenever a slot's invites are opened.
    /// </summary>
    private List<LeagueInvite> _declineQueue = new List<LeagueInvite>();


    public int CurrentServerSlotId
    {
        // The server numbers slots from one, so local slot 0 is server slot 1; only CreateLeague
        // sends this value.
        get { return _currentLeagueSlotId + 1; }
    }

    public static int CurrentLeagueSlotId
    {
        get { return _currentLeagueSlotId; }
        set { _currentLeagueSlotId = value; }
    }

    /// <summary>
    /// _items must be gathered before the first SetState call, because SetState loops over it to
    /// show and hide panels.
    /// </summary>
    public override void Enter()
    {
        base.Enter();

        _scoreChange.gameObject.SetActive(false);
        _arenaSelect.Init();

        // WBBA arenas reset the active arena, so we need to reset it back
        ArenaManager.Instance.ShowArena(true);
        ArenaManager.Instance.SetCurrentArena(PlayerSaveDataManager.Instance.CurrentArena);
        ArenaManager.Instance.ShowWBBALogo(false);

        // Retrieve all items rooted on this object, including inactive
        _items = GetComponentsInChildren<BattleLeagueItem>(true);

        // If an initial param has been specified (-1 is no param), use that when setting initial state panel
        if (Parameter != -1)
        {
            // Parameter is cast straight to State, so a caller must pass one of the bit values,
            // for example 8 for SelectArena.
            SetState((State) Parameter);
        }

        // If no param was specified then lets default to the splash panel the first time they load this dialog
        else
        {
            SetState(State.Splash);
        }

        Entered();
    }

    /// <summary>
    /// Subscriptions are paired with OnDisable so a hidden dialog gets no chat events.
    /// </summary>
    private void OnEnable()
    {
        ChatServer.Instance.OnLeagueInvite += OnLeagueInvite;
        ChatServer.Instance.OnLeagueResponse += OnLeagueResponse;
    }
    private void OnDisable()
    {
        ChatServer.Instance.OnLeagueInvite -= OnLeagueInvite;
        ChatServer.Instance.OnLeagueResponse -= OnLeagueResponse;

    }

    public void ShowTutorial()
    {
        _welcomeTutorial.SetActive(true);
    }

    public void DismissWelcomeTutorial()
    {
        _welcomeTutorial.SetActive(false);
        _createTutorial.SetActive(true);
    }

    public void DismissCreateTutorial()
    {
        _createTutorial.SetActive(false);
        // Marks the intro tutorial done and saves at once, so SetState(SelectLeague) will not
        // reopen the welcome tutorial.
        PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.LeagueIntro);
        PlayerSaveDataManager.Instance.SavePlayerData(false);

        // The friends tutorial follows only for a player with no friends, matching the check in
        // SetState.
        if (PlayerSaveDataManager.Instance.Friends.Count == 0)
        {
            _friendsTutorial.SetActive(true);
        }
    }

    public void DismissManageTutorial()
    {
        _manageTutorial.SetActive(false);
        PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.LeagueManage);
        PlayerSaveDataManager.Instance.SavePlayerData(false);
    }

    public void DismissFriendsTutorial()
    {
        _friendsTutorial.SetActive(false);
    }

    /// <summary>
    /// A new invite only refreshes the tiles while league select is showing; other screens pick it
    /// up on the next SelectLeague.
    /// </summary>
    private void OnLeagueInvite()
    {
        if (_currentState == State.SelectLeague)
        {
            StartCoroutine(SilentLeagueUpdate());
        }
    }

    /// <summary>
    /// A response only matters while waiting for participants, since it may mean the league can now
    /// start.
    /// </summary>
    private void OnLeagueResponse()
    {
        if (_waitingForParticpants.activeSelf)
        {
            StartCoroutine(SilentParticipantUpdate());
        }
    }

    public void ContinueFromSplash()
    {
        StartCoroutine(InitialLoadingRoutine());
    }

    /// <summary>
    /// Used both after the splash and by GoBack from league-level screens, so it always ends on
    /// league select with fresh data.
    /// </summary>
    private IEnumerator InitialLoadingRoutine()
    {
        SetState(State.InitialLoading);

        // Sync all of the league data
        var sync = new DataManager.SyncLeagues();
       
        yield return sync.Run();

        yield return new WaitForSeconds(_minimumWait);

        SetState(State.SelectLeague);
    }

    private IEnumerator SilentParticipantUpdate()
    {
        // Sync all of the league data
        var sync = new DataManager.SyncLeagues();
        
        yield return sync.Run();

        // Checked again after the sync because the waiting panel may have closed meanwhile.
        if (_waitingForParticpants.activeSelf)
        {
            var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);

            // Once the league has started, the waiting panel is swapped for the timer and
            // scoreboard in place, without a state change.
            if (slot.IsStarted)
            {
                _waitingForParticpants.SetActive(false);
                _timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
                _scoreboard.Load(slot, true);
            }
        }
    }

    private IEnumerator SilentLeagueUpdate()
    {
        // Sync all of the league data
        var sync = new DataManager.SyncLeagues();
        yield return sync.Run();

        // Checked again after the sync in case the player left league select while it ran.
        if (_currentState == State.SelectLeague)
        {
            _dayLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(0));
            _weekLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(1));
            _monthLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(2));
        }
    }

    /// <summary>
    /// Posts each username-to-score entry for the current arena one call at a time, then syncs and
    /// shows the refreshed league on arena select; null scores skip the posting.
    /// </summary>
    private IEnumerator ArenaSyncRoutine(Dictionary<string, int> newScores)
    {
        SetState(State.Loading);
        var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);

        // Make add score calls for each new score
        if (newScores != null)
        {
            foreach (var score in newScores)
            {
                var addScore = new DataManager.AddScore(slot.LeagueId, score.Key, PlayerSaveDataManager.Instance.CurrentArena, score.Value);
                yield return addScore.Run();
            }
        }

        // Sync all of the league data
        var sync = new DataManager.SyncLeagues();
        yield return sync.Run();

        yield return new WaitForSeconds(_minimumWait);

        // Reloaded because the sync replaced the saved slot data read above.
        slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
        _timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
        _scoreboard.Load(slot, true);

        // Entering SelectArena runs UpdateScores, which compares the synced score and rank with
        // the last values seen.
        SetState(State.SelectArena);
    }

    private IEnumerator DeclineRequestRoutine()
    {
        _genericLoading.SetActive(true);

        // Each declined invite leaves its league; analytics record only successful leaves, but the
        // inviter is notified either way.
        foreach (var invite in _declineQueue)
        {
            var leave = new DataManager.LeaveLeague(invite.LeagueId);
            yield return leave.Run();

            if (!leave.Error)
            {
                AnalyticsManager.Instance.RecordLeagueDecline(_currentLeagueSlotId);
            }

            ChatServer.Instance.NotifyOfLeagueResponse(invite.Player.BuildUserName());
        }

        // Cleared before syncing so a later accept or decline does not send these invites again.
        _declineQueue.Clear();
        var sync = new DataManager.SyncLeagues();
        yield return sync.Run();

        yield return new WaitForSeconds(_minimumWait);

        // The tiles are refreshed directly, since this routine leaves the state unchanged.
        _dayLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(0));
        _weekLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(1));
        _monthLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(2));

        _genericLoading.SetActive(false);
    }

    private IEnumerator InviteNewPlayersRoutine()
    {
        _genericLoading.SetActive(true);

        // Copied to an array once so the server call and the notifications use the same users.
        var users = _inviter.GetSelectedUsers().ToArray();
        var invite = new DataManager.InviteFriendsToLeague(users, _currentLeagueSlotId);

        yield return invite.Run();

        // Each invited user is notified whether or not the invite call reported an error.
        foreach (var user in users)
        {
            ChatServer.Instance.NotifyOfLeagueInvite(user);
        }

        // Sync all of the league data
        var sync = new DataManager.SyncLeagues();
        yield return sync.Run();

        yield return new WaitForSeconds(_minimumWait);

        var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
        _timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
        _scoreboard.Load(slot, true);

        _genericLoading.SetActive(false);
    }

    /// <summary>
    /// Creates the league for the current slot with the selected friends, notifies each of them,
    /// then syncs and opens arena select, which shows the waiting panel until the league starts.
    /// </summary>
    private IEnumerator CreateLeagueRoutine()
    {
        SetState(State.Loading);
        var users = _creator.GetSelectedUsers().ToArray();

        // Make league create call
        var create = new DataManager.CreateLeague(users, CurrentServerSlotId);
        yield return create.Run();

        if (!create.Error)
        {
            AnalyticsManager.Instance.RecordLeagueCreation(_currentLeagueSlotId, users.Length);
        }

        foreach (var user in users)
        {
            ChatServer.Instance.NotifyOfLeagueInvite(user);
        }

        // Sync all of the league data
        var sync = new DataManager.SyncLeagues();
        yield return sync.Run();

        yield return new WaitForSeconds(_minimumWait);

        var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
        _timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
        _scoreboard.Load(slot, false);

        SetState(State.SelectArena);
    }

    /// <summary>
    /// Leaves the slot's league, records the leave with whether it was complete, syncs, then
    /// returns to league select.
    /// </summary>
    private IEnumerator QuitLeagueRoutine()
    {
        SetState(State.Loading);
        var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);

        // Make league leave call
        var leave = new DataManager.LeaveLeague(slot.LeagueId);
        yield return leave.Run();

        if (!leave.Error)
        {
            AnalyticsManager.Instance.RecordLeagueLeave(_currentLeagueSlotId, slot.IsComplete);
        }

        // Sync all of the league data
        var sync = new DataManager.SyncLeagues();
        yield return sync.Run();

        yield return new WaitForSeconds(_minimumWait);

        SetState(State.SelectLeague);
    }

    private IEnumerator AcceptRoutine()
    {
        SetState(State.Loading);
        // Captured before any call so the same invite is compared against in the decline loop
        // below.
        var acceptInvite = _invitations.CurrentInvite;

        // Make accept call
        var accept = new DataManager.AcceptLeague(acceptInvite.LeagueId);
        yield return accept.Run();

        if (!accept.Error)
        {
            AnalyticsManager.Instance.RecordLeagueJoin(_currentLeagueSlotId);
        }

        // If we have multiple invites then decline all but the one we accepted, and those declined
        // before it
        foreach (var invite in _currentInvites.Concat(_declineQueue))
        {
            if (invite != acceptInvite)
            {
                var leave = new DataManager.LeaveLeague(invite.LeagueId);
                yield return leave.Run();

                if (!leave.Error)
                {
                    AnalyticsManager.Instance.RecordLeagueDecline(_currentLeagueSlotId);
                }
                
                ChatServer.Instance.NotifyOfLeagueResponse(invite.Player.BuildUserName());
            }
        }

        // Sync all of the league data
        var sync = new DataManager.SyncLeagues();
        yield return sync.Run();

        yield return new WaitForSeconds(_minimumWait);

        var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
        _timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
        _scoreboard.Load(slot, false);

        // The inviter of the accepted league is notified after the sync, once the other invites
        // are handled.
        ChatServer.Instance.NotifyOfLeagueResponse(acceptInvite.Player.BuildUserName());

        SetState(State.SelectArena);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// Tiles read slots 0 to 2 from saved data; shouldDelay is passed through to the friends list.
    /// </summary>
    private void PrepareLeagueSelect(bool shouldDelay)
    {
        _dayLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(0));
        _weekLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(1));
        _monthLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(2));

        _friends.LoadAllFriends(shouldDelay);
    }

    /// <summary>
    /// Slides the header to y -80.5 when down or y 0 when up over 0.35 seconds, or sets the
    /// position at once when animate is false.
    /// </summary>
    private void SetScorePanel(bool down, bool animate = true)
    {
        if (animate)
        {
            if (down)
            {
                _headerSlider.gameObject.AnimateUIPositionTo(new Vector2(0f, -80.5f), 0.35f, EaseMode.Out, EaseType.Exponential);
            }
            else
            {
                _headerSlider.gameObject.AnimateUIPositionTo(new Vector2(0f, 0f), 0.35f, EaseMode.Out, EaseType.Exponential);
            }
        }
        else
        {
            _headerSlider.anchoredPosition = new Vector2(0f, down ? -80.5f : 0f);
        }
    }

    /// <summary>
    /// forceSync makes LoadArena run ArenaSyncRoutine with no new scores, so the league is only
    /// resynced before arena select.
    /// </summary>
    public void ContinueFromDigitalResults()
    {
        BattleResultsState.KillScene();
        LoadArena(true);
    }

    /// <summary>
    /// Adds the points for the player's own username on the given arena; no sync follows, so shown
    /// data updates on a later sync.
    /// </summary>
    private IEnumerator AddScoreRoutine(int addScore, int arenaId)
    {
        var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
        var score = new DataManager.AddScore(slot.LeagueId, PlayerSaveDataManager.Instance.NetworkUserName, arenaId, addScore);
        yield return score.Run();
    }

    public void ContinueFromFinalResults()
    {
        SetState(State.BrowseFinalResults);
    }

    /// <summary>
    /// States not listed here, such as ToyBattle and DigitalResults, ignore the back action.
    /// </summary>
    public void GoBack()
    {
        switch (_currentState)
        {
            case State.Loading:
            case State.SelectLeague:
            case State.Splash:
            case State.InitialLoading:
                GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_MENU);
                break;
            case State.CreateLeague:
            case State.SelectArena:
            case State.Results:
            case State.BrowseFinalResults:
                // League-level screens resync and return to league select rather than setting the
                // state directly.
                StartCoroutine(InitialLoadingRoutine());
                break;
            case State.SelectMode:
                SetState(State.SelectArena);
                break;
            case State.SelectDigitalGame:
                SetState(State.SelectMode);
                break;
            case State.SelectToyGame:
                SetState(State.SelectMode);
                break;
            case State.SelectToyOpponent:
            case State.SelectTournamentParticpants:
                SetState(State.SelectToyGame);
                break;
            case State.SelectDigitalOpponent:
            case State.SelectDigitalExhibition:
                SetState(State.SelectDigitalGame);
                break;
        }
    }

    /// <summary>
    /// Moves to Results and locks arena selection by hiding the confirm button; SelectLeague turns
    /// both back on for a league still running.
    /// </summary>
    private void GoToResults(LeagueSlot slot)
    {
        SetState(State.Results);

        _finalResults.LoadData(slot);

        _arenaSelect.PreventSelect = true;
        _arenaSelect.ConfirmButton.gameObject.SetActive(false);

        _timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
        _scoreboard.Load(slot);
    }

    /// <summary>
    /// A joined slot opens arena select or results, an unjoined slot with invites opens the
    /// invitation overlay without changing state, and any other slot opens league creation.
    /// </summary>
    public void SelectLeague(int slotId)
    {
        _currentLeagueSlotId = slotId;

        var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(slotId);
        if (slot.IsJoined)
        {
            if (!slot.IsComplete)
            {
                // The state is set before selection is re-enabled, undoing any lock GoToResults
                // left from an earlier completed slot.
                SetState(State.SelectArena);
                _arenaSelect.PreventSelect = false;
                _arenaSelect.ConfirmButton.gameObject.SetActive(true);
                _timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
                _scoreboard.Load(slot);
            }
            else
            {
                GoToResults(slot);
            }
        }

        // Show the invite screen if we havent joined yet and there are pending invites 
        else if (slot.Invites.Count > 0)
        {
            _invitations.gameObject.SetActive(true);

            // Copied so declines can remove entries without changing the slot's own invite list.
            _currentInvites.Clear();
            _currentInvites.AddRange(slot.Invites);

            _declineQueue.Clear();

            _invitations.Load(slot.Invites.ToArray(), _currentLeagueSlotId);
        }

        else
        {
            SetState(State.CreateLeague);
        }

    }

    public void CreateLeague()
    {
        StartCoroutine(CreateLeagueRoutine());
    }

    public void ConfirmArena()
    {
        // The chosen arena is stored before its description is read, so both use the same id.
        PlayerSaveDataManager.Instance.CurrentArena = ArenaManager.Instance.GetCurrentArenaId();
        ArenaDesc desc = ArenaManager.Instance.GetArenaDescs(ArenaManager.Instance.GetCurrentArenaId());
        _arenaBacking.color = desc.UIColor;
        // The thumbnail is loaded from Resources under UI/ArenaIcons/Thumbs by the arena's
        // Thumbnail name.
        _arenaPreview.sprite = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + desc.Thumbnail);

        (CameraManager.Instance.GetActiveCamera() as FlyByCamera).ModifyParams(new Vector3(-0.02f, 30f, 30f), 0.3f, 0f);

        SetState(State.SelectMode);
    }

    public void SelectToy()
    {
        SetState(State.SelectToyGame);
    }

    public void SelectDigital()
    {
        SetState(State.SelectDigitalGame);
    }

    void ZoomInCamera()
    {
        (CameraManager.Instance.GetActiveCamera() as FlyByCamera).ModifyParams(new Vector3(0.02f, 9f, 2.5f), 0.3f, 0f);
    }


    public void SelectToyHeadToHead()
    {
        // ConfirmOpponents later reads the first two selected profiles for this mode.
        _particpantSelector.LoadSelectorForLeague(_currentLeagueSlotId, false, 2, 2);
        SetState(State.SelectToyOpponent);
    }

    public void SelectToyTournament()
    {
        _particpantSelector.LoadSelectorForLeague(_currentLeagueSlotId, false, 3, 8);
        SetState(State.SelectTournamentParticpants);
    }

    public void SelectDigitalHeadToHead()
    {
        // ConfirmOpponents uses only the first selected profile as the digital opponent.
        _particpantSelector.LoadSelectorForLeague(_currentLeagueSlotId, true, 1, 1);
        SetState(State.SelectDigitalOpponent);
    }

    public void SelectDigitalExhibition()
    {
        SetState(State.SelectDigitalExhibition);
    }

    /// <summary>
    /// The inviter opens as an overlay over the league menu; SendNewInvites or
    /// CancelNewPlayerInvite closes it.
    /// </summary>
    public void InviteNewPlayers()
    {
        _leagueMenu.SetActive(false);
        _inviter.gameObject.SetActive(true);
        _inviter.LoadFriendsForLeague(_currentLeagueSlotId);
    }

    public void SendNewInvites()
    {
        _inviter.gameObject.SetActive(false);
        StartCoroutine(InviteNewPlayersRoutine());
    }

    public void CancelNewPlayerInvite()
    {
        _inviter.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closing the panel sends any queued declines; invites never declined stay pending on the
    /// server.
    /// </summary>
    public void HideInvites()
    {
        _invitations.gameObject.SetActive(false);

        if (_declineQueue.Count > 0)
        {
            StartCoroutine(DeclineRequestRoutine());
        }
    }

    public void AcceptInvitation()
    {
        _invitations.gameObject.SetActive(false);
        StartCoroutine(AcceptRoutine());
    }

    /// <summary>
    /// The shown invite moves to the decline queue; if others remain, the panel reloads with them,
    /// otherwise all queued declines are sent.
    /// </summary>
    public void DeclineInvitation()
    {
        _declineQueue.Add(_invitations.CurrentInvite);
        _currentInvites.Remove(_invitations.CurrentInvite);

        // Do we have more than one invite?
        if (_currentInvites.Count > 0)
        {
            // Show next invite
            _invitations.Load(_currentInvites.ToArray(), _currentLeagueSlotId);
        }
        else
        {
            _invitations.gameObject.SetActive(false);
            StartCoroutine(DeclineRequestRoutine());
        }
    }

    public void ShowFriends()
    {
        DialogManager.Instance.Show("FriendsListDialog");
    }

    public void ShowLeagueMenu()
    {
        _leagueMenu.SetActive(true);
    }

    public void HideLeagueMenu()
    {
        _leagueMenu.SetActive(false);
    }

    public void ShowQuitConfirm()
    {
        _quitConfirmPrompt.SetActive(true);
    }

    public void HideQuitConfirm()
    {
        _quitConfirmPrompt.SetActive(false);
    }

    public void QuitLeague()
    {
        StartCoroutine(QuitLeagueRoutine());
    }

    /// <summary>
    /// Toy modes switch to ToyBattle before starting the match; digital modes fill BattleMenuModel
    /// and hand off to blade selection through GameStateManager.
    /// </summary>
    public void ConfirmOpponents()
    {
        switch (_currentState)
        {
            case State.SelectToyOpponent:
                var profiles = _particpantSelector.GetSelectedProfiles().ToArray();
                SetState(State.ToyBattle);
                _toyBattler.BeginMatch(profiles[0], profiles[1]);
                break;
            case State.SelectTournamentParticpants:
                SetState(State.ToyBattle);
                _toyBattler.BeginTournament(_particpantSelector.GetSelectedProfiles().ToArray());
                break;
            case State.SelectDigitalOpponent:
                MatchManager.Instance.SetWBBAOpponentDifficulty(WBBATournamentManager.WBBAOpponentDifficulty.NA);
                BattleMenuModel.Instance.FriendUsername = _particpantSelector.GetSelectedProfiles().First().BuildUserName();
                BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.LEAGUE_CHALLENGER;
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE);
                ChatServer.Instance.SetCurrentStatus(FriendStatus.InMultiplayer);
                break;
            case State.SelectDigitalExhibition:
                BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.LEAGUE_EXHIBITION;
                BattleMenuModel.Instance.OpponentBladeDescription = _exhibitionSelector.SelectedBlade;
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE);
                break;
        }
    }

    /// <summary>
    /// A sync runs when forced or when scores are given; otherwise arena select opens from saved
    /// data.
    /// </summary>
    public void LoadArena(bool forceSync = false, Dictionary<string, int> newScores = null)
    {
        if (forceSync || newScores != null)
        {
            StartCoroutine(ArenaSyncRoutine(newScores));
        }

        else
        {
            SetState(State.SelectArena);
        }
    }

    /// <summary>
    /// Finds the player's one-based position in slot.Players, compares it and the score with the
    /// saved LastRank and LastScore, and shows popups for changes. Example: LastRank 3 and the
    /// player now at Players[0] gives rank 1, so a 3 to 1 change is shown. A value of -1 means no
    /// earlier visit, so no popup appears.
    /// </summary>
    private void UpdateScores()
    {
        var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
        var username = PlayerSaveDataManager.Instance.NetworkUserName;

        int playerIndex = -1;
        int playerScore = -1;
        for (int i = 0; i < slot.Players.Count; ++i)
        {
            var player = slot.Players[i];
            if (player.Player.BuildUserName() == username)
            {
                playerIndex = i + 1;
                playerScore = player.Score;
                break;
            }
        }

        bool scoreChange = false;
        if (slot.LastScore != -1 && slot.LastScore != playerScore)
        {
            _scoreChange.ShowNewScore(slot.LastScore, playerScore);
            _scoreChange.gameObject.SetActive(true);
            scoreChange = true;
        }
        // Saved even when unchanged, so the next visit compares against this visit's values.
        slot.LastScore = playerScore;

        if (slot.LastRank != -1 && slot.LastRank != playerIndex)
        {
            // Created under this dialog's transform and kept hidden until it can be shown.
            _rankChange = Instantiate(_rankChangePrefab, transform, false);
            _rankChange.gameObject.SetActive(false);
            _rankChange.Dismissed += DismissRankChange;
            _rankChange.ShowNewRank(slot.LastRank, playerIndex, slot.Players.Count);
            // When a score popup is also up, the rank popup waits with ShouldShow set until
            // DismissScoreChange shows it.
            if (!scoreChange)
            {
                _rankChange.gameObject.SetActive(true);
                _rankChange.OnShown();
            }
            else
            {
                _rankChange.ShouldShow = true;
            }
        }
        slot.LastRank = playerIndex;

        // Writes the updated LastScore and LastRank back so popups are not repeated.
        PlayerSaveDataManager.Instance.SaveLeagueSlot(_currentLeagueSlotId, slot);
    }

    /// <summary>
    /// Raised through the rank popup's Dismissed event; unsubscribing before Destroy leaves no
    /// handler on the destroyed object.
    /// </summary>
    public void DismissRankChange()
    {
        _rankChange.Dismissed -= DismissRankChange;
        Destroy(_rankChange.gameObject);
        _rankChange = null;
    }

    /// <summary>
    /// Hides the score popup and then shows any rank popup that was held back behind it.
    /// </summary>
    public void DismissScoreChange()
    {
        _scoreChange.gameObject.SetActive(false);

        if (_rankChange != null && _rankChange.ShouldShow)
        {
            _rankChange.ShouldShow = false;
            _rankChange.gameObject.SetActive(true);
            _rankChange.OnShown();
        }
    }

    /// <summary>
    /// Order matters: overlays are hidden first, SelectArena may be redirected, per-state setup
    /// runs, and the item pass last decides which panels are active.
    /// </summary>
    public void SetState(State state)
    {
        // Hide everything when switching states
        _leagueMenu.SetActive(false);
        _quitConfirmPrompt.SetActive(false);
        _waitingForParticpants.SetActive(false);
        _inviter.gameObject.SetActive(false);
        _genericLoading.SetActive(false);

        // Do we need to show the waiting for particpants screen instead of arena select?
        if (state == State.SelectArena)
        {
            var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
            if (!slot.IsStarted)
            {
                _waitingForParticpants.SetActive(true);
            }
            else if (slot.IsComplete)
            {
                // GoToResults sets Results itself, so returning here keeps SelectArena from
                // overwriting it.
                GoToResults(slot);
                return;
            }
        }

        // The previous state chooses animation and delay below.
        var lastState = _currentState;
        _currentState = state;

        switch (_currentState)
        {
            case State.Loading:
                break;

            case State.SelectLeague:
                SetScorePanel(false);

                // The friends list loads without delay only when coming from CreateLeague or
                // Loading.
                PrepareLeagueSelect(lastState != State.CreateLeague && lastState != State.Loading);

                if (!PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.LeagueIntro))
                {
                    _welcomeTutorial.SetActive(true);
                }
                else if (PlayerSaveDataManager.Instance.Friends.Count == 0)
                {
                    _friendsTutorial.SetActive(true);
                }
                
                break;

            case State.CreateLeague:
                break;

            case State.SelectArena:
                UpdateScores();

                _arenaSelect.UpdateArenaCamera();

                _arenaScoreboard.LoadScores();
                // Arriving from CreateLeague sets the header down without animation.
                SetScorePanel(true, lastState != State.CreateLeague);

                if (!PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.LeagueManage))
                {
                    _manageTutorial.SetActive(true);
                }
                break;

            case State.Results:
                SetScorePanel(true);
                break;

            case State.SelectMode:
                SetScorePanel(true);
                break;

            case State.SelectDigitalGame:
                SetScorePanel(true);
                break;

            case State.SelectToyGame:
                SetScorePanel(true);
                break;

            case State.SelectDigitalExhibition:
                _exhibitionSelector.LoadOpponents();
                break;

            case State.DigitalResults:
                _digitalResults.InitializeResults();
                // Points from the digital results are posted for the arena of the last battle.
                StartCoroutine(AddScoreRoutine(_digitalResults.TotalPoints, BattleMenuState.LastBattleArena));
                break;
            case State.BrowseFinalResults:
                _arenaScoreboard.LoadScores();
                SetScorePanel(true, false);
                break;
        }

        // Every BattleLeagueItem gathered in Enter is shown or hidden by whether it matches the
        // new state.
        foreach (var item in _items)
        {
            item.gameObject.SetActive(item.MatchesState(_currentState));
        }

        if (_currentState == State.CreateLeague)
        {
            // Done after the item pass, once the create league panel's active state is set.
            _creator.LoadFriendsForLeague(_currentLeagueSlotId);
        }
    }
}
