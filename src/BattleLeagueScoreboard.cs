/*
 * Fills a list with scoreboard rows in three modes. Load shows a slot's standings: active players
 * ranked in their given order, then a spacer and the inactive players. LoadResults shows
 * precomputed places and gains. LoadArenaScores shows the top three plus the local player. Each
 * mode first destroys the rows and spacer it built last time, then instantiates new ones under
 * _listRoot in display order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueScoreboard : MonoBehaviour
{
    [SerializeField] private BattleLeagueSpacerPanel _spacerPrefab;
    [SerializeField] private BattleLeagueScoreboardPanel _scoreboardPrefab;
    [SerializeField] private Transform _listRoot;
    [SerializeField] private Text _fullLeagueName;

    private List<BattleLeagueScoreboardPanel> _panels = new List<BattleLeagueScoreboardPanel>();
    private BattleLeagueSpacerPanel _lastSpacer;

    public void Load(LeagueSlot slot, bool shouldDelay = true)
    {
        foreach (BattleLeagueScoreboardPanel panel in _panels)
        {
            Destroy(panel.gameObject);
        }

        if (_lastSpacer != null)
        {
            Destroy(_lastSpacer.gameObject);
            _lastSpacer = null;
        }

        _panels.Clear();

        float delay = 0.1f;

        // No sorting happens here; ranks follow the order of slot.Players.
        LeaguePlayer[] active = slot.Players
            .Where(x => x.IsActive)
            .ToArray();

        LeaguePlayer[] inactive = slot.Players
            .Where(x => !x.IsActive)
            .ToArray();

        for (var i = 0; i < active.Length; i++)
        {
            LeaguePlayer player = active[i];

            BattleLeagueScoreboardPanel panel =
                Instantiate(_scoreboardPrefab, _listRoot, false);

            // Ranks count from 1 in the order of active players.
            panel.Load(player.Player, player.Score, i + 1, shouldDelay ? delay : 0, plusScore: false);
            _panels.Add(panel);
            delay += 0.025f;
        }


        if (inactive.Length > 0)
        {
            _lastSpacer = Instantiate(_spacerPrefab, _listRoot, false);
            _lastSpacer.Load(Translator.Instance.Token("battle_league_waiting"), shouldDelay ? delay : 0);
            delay += 0.025f;
            for (var i = 0; i < inactive.Length; i++)
            {
                LeaguePlayer player = inactive[i];

                BattleLeagueScoreboardPanel panel =
                    Instantiate(_scoreboardPrefab, _listRoot, false);

                // Rank 0 makes the panel show "-" for both rank and score.
                panel.Load(player.Player, player.Score, 0, shouldDelay ? delay : 0, plusScore: false);
                _panels.Add(panel);
                delay += 0.025f;
            }
        }
    }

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

    public void LoadResults(CustomResult[] players)
    {
        foreach (BattleLeagueScoreboardPanel panel in _panels)
        {
            Destroy(panel.gameObject);
        }

        if (_lastSpacer != null)
        {
            Destroy(_lastSpacer.gameObject);
            _lastSpacer = null;
        }

        _panels.Clear();

        float delay = 0.1f;

        for (var i = 0; i < players.Length; i++)
        {
            CustomResult player = players[i];

            BattleLeagueScoreboardPanel panel =
                Instantiate(_scoreboardPrefab, _listRoot, false);

            // Place goes straight through as the rank, so 1 shows a trophy where the prefab has
            // one and 0 shows "-". Delays are always staggered here.
            panel.Load(player.Player, player.Score, player.Place, delay, plusScore: true);
            _panels.Add(panel);
            delay += 0.025f;
        }

        // The league name label is optional on this prefab; the slot comes from the static current
        // dialog slot.
        if (_fullLeagueName != null)
        {
            SetFullLeagueName(BattleLeagueDialog.CurrentLeagueSlotId);
        }
    }

    public void LoadArenaScores(LeagueArenaScoreboard scores)
    {
        foreach (BattleLeagueScoreboardPanel panel in _panels)
        {
            Destroy(panel.gameObject);
        }

        if (_lastSpacer != null)
        {
            Destroy(_lastSpacer.gameObject);
            _lastSpacer = null;
        }

        _panels.Clear();


        // True only when the local player is among the three rows already shown, so no extra row
        // is needed.
        bool added = false;
        string userName = PlayerSaveDataManager.Instance.NetworkUserName;
        LeaguePlayer me = null;
        // A player with no score in this arena gets score 0 and rank Players.Length + 1.
        int rank = scores.Players.Length + 1;
        for (var i = 0; i < scores.Players.Length; i++)
        {
            LeaguePlayer player = scores.Players[i];

            // Only the first three entries get rows, but the loop keeps going so the local player
            // can be found at any position.
            if (i < 3)
            {
                BattleLeagueScoreboardPanel panel =
                    Instantiate(_scoreboardPrefab, _listRoot, false);

                panel.Load(player.Player, player.Score, i + 1, 0, plusScore: false);
                _panels.Add(panel);
            }

            // Example: if the local player is at index 5, added stays false and rank becomes 6, so
            // that player is shown below the spacer with rank 6.
            if (player.Player.BuildUserName() == userName)
            {
                added = i < 3;
                me = player;
                rank = i + 1;
            }
        }

        if (!added)
        {
            _lastSpacer = Instantiate(_spacerPrefab, _listRoot, false);

            if (me == null)
            {
                // A fallback entry with score 0 for a player who has no arena score.
                me = new LeaguePlayer(PlayerSaveDataManager.Instance.PlayerProfile, 0);
            }

            BattleLeagueScoreboardPanel panel =
                Instantiate(_scoreboardPrefab, _listRoot, false);

            panel.Load(me.Player, me.Score, rank, 0, plusScore: false);
            _panels.Add(panel);
        }
    }
    
    /// <summary>
    /// A row for LoadResults: a profile, the score shown with a plus sign, and a place used as the
    /// rank.
    /// </summary>
    public class CustomResult
    {
        public CustomResult(ProfileInfo player, int score, int place)
        {
            Player = player;
            Score = score;
            Place = place;
        }

        public ProfileInfo Player { get; set; }
        public int Score { get; set; }
        public int Place { get; set; }
    }
}
