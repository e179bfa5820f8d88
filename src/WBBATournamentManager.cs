/// <summary>
/// Keeps the player's active WBBA event run and scores its battles: points for a win by the
/// opponent's difficulty, with a bonus for a burst; losses, draws and quits count as battles.
/// </summary>
public class WBBATournamentManager
{
    public enum WBBAOpponentDifficulty
    {
        NA = 0,
        EASY,
        MEDIUM,
        HARD
    }

    public const string kRecordName = "WBBATournament";

    /// <summary>
    /// Points for a win, by difficulty (NA, EASY, MEDIUM, HARD).
    /// </summary>
    public static readonly int[] kWinPoints = { 0, 100, 200, 300 };
    public const int kBurstBonus = 50;

    /// <summary>
    /// Battles allowed and days a run lasts, by event type (None, Daily, Weekly).
    /// </summary>
    public static readonly int[] kMaxBattles = { 0, 5, 20 };
    public static readonly int[] kDays = { 0, 1, 7 };

    private static WBBATournamentManager s_Instance;

    private WBBATournamentData mActiveTournament;

    public WBBATournamentManager()
    {
    }

    public static WBBATournamentManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new WBBATournamentManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// The run saved in the player's data, or null when the player has no active event.
    /// </summary>
    public WBBATournamentData ActiveTournament
    {
        get { return mActiveTournament; }
    }

    public void Initialize()
    {
        mActiveTournament = null;

        if (PlayerSaveDataManager.Instance.HasActiveWBBATournament)
        {
            mActiveTournament = PlayerSaveDataManager.Instance.LoadWBBATournament(kRecordName);
        }
    }

    /// <summary>
    /// Starts a run of the event with the blade entered, saved at once.
    /// </summary>
    public void EnterTournament(WBBATournamentType type, BladeDescription blade)
    {
        mActiveTournament = new WBBATournamentData(type, System.DateTime.Now.AddDays(kDays[(int)type]), kMaxBattles[(int)type]);
        PlayerSaveDataManager.Instance.HasActiveWBBATournament = true;
        PlayerSaveDataManager.Instance.SaveWBBATournament(kRecordName, mActiveTournament);
        AnalyticsManager.Instance.RecordWBBAEventEntered(type.ToString(), blade);
    }

    /// <summary>
    /// Ends the run once its results have been seen. It pays no reward, and the position reported
    /// is the saved WBBA rank.
    /// </summary>
    public void EndTournament()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        WBBATournamentData run = mActiveTournament;
        AnalyticsManager.Instance.RecordWBBAEventComplete(run.Type.ToString(), save.WBBARank, save.GetBladeDescription(save.CurrentBlade),
            run.BattlesPlayed >= run.MaxBattles, run.Points, run.BattlesPlayed, 0, 0);
        mActiveTournament = null;
        save.HasActiveWBBATournament = false;
        save.SavePlayerData(false);
    }

    /// <summary>
    /// Only a win scores; a win by burst adds the burst bonus.
    /// </summary>
    public int GetBattlePoints(WBBAOpponentDifficulty difficulty, bool win, bool burst)
    {
        if (!win)
        {
            return 0;
        }

        int points = kWinPoints[(int)difficulty];
        if (burst)
        {
            points += kBurstBonus;
        }
        return points;
    }

    public void AddPlayerWin(int points)
    {
        mActiveTournament.AddWin(points);
    }

    public void AddPLayerLoss()
    {
        mActiveTournament.AddLoss();
    }

    public void AddPlayerDraw()
    {
        mActiveTournament.AddDraw();
    }

    /// <summary>
    /// Leaving a battle counts as a loss, saved at once.
    /// </summary>
    public void OnPlayerQuit()
    {
        mActiveTournament.AddLoss();
        PlayerSaveDataManager.Instance.SaveWBBATournament(kRecordName, mActiveTournament);
    }
}
