using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The league's top three in the arena now shown, with the player's own row when they are not among
/// them. It follows the arena: when the arena selection moves, the scores of the new arena load.
/// </summary>
public class BattleLeagueArenaScoreboard : MonoBehaviour
{
    [SerializeField] private BattleLeagueScoreboard _scoreboard;
    [SerializeField] private Text _arenaName;

    private int mArenaId = -1;

    public void LoadScores()
    {
        mArenaId = ArenaManager.Instance.GetCurrentArenaId();

        LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(BattleLeagueDialog.CurrentLeagueSlotId);
        LeagueArenaScoreboard scores = slot.ArenaScoreboards.FirstOrDefault(x => x.ArenaId == mArenaId);
        if (scores == null)
        {
            // Nobody has scored in this arena yet.
            scores = new LeagueArenaScoreboard();
            scores.ArenaId = mArenaId;
        }

        _arenaName.text = ArenaManager.Instance.GetCurrentArenaName();
        _scoreboard.LoadArenaScores(scores);
    }

    private void Update()
    {
        if (mArenaId != -1 && mArenaId != ArenaManager.Instance.GetCurrentArenaId())
        {
            LoadScores();
        }
    }
}
