using System;

/// <summary>
/// The player's run in a WBBA event: when it ends, how many battles it allows, and the battles and
/// points so far. Saved in the record "WBBATournament".
/// </summary>
public class WBBATournamentData
{
    private WBBATournamentType mType;
    private DateTime mEndTime;
    private int mMaxBattles;
    private int mPoints;
    private int mWins;
    private int mLosses;
    private int mDraws;

    /// <summary>
    /// Reads the run from its record. An empty record gives a run that has already ended, which
    /// the callers treat as no run.
    /// </summary>
    public WBBATournamentData(SaveLoadManager.SaveLoadRecord record)
    {
        mType = (WBBATournamentType)record.GetSaveLoadField("Type", true).Integer;
        mEndTime = record.GetSaveLoadField("EndTime", true).Date;
        mMaxBattles = record.GetSaveLoadField("MaxBattles", true).Integer;
        mPoints = record.GetSaveLoadField("Points", true).Integer;
        mWins = record.GetSaveLoadField("Wins", true).Integer;
        mLosses = record.GetSaveLoadField("Losses", true).Integer;
        mDraws = record.GetSaveLoadField("Draws", true).Integer;
    }

    /// <summary>
    /// A new run of an event, ending at endTime, with maxBattles battles allowed.
    /// </summary>
    public WBBATournamentData(WBBATournamentType type, DateTime endTime, int maxBattles)
    {
        mType = type;
        mEndTime = endTime;
        mMaxBattles = maxBattles;
    }

    public WBBATournamentType Type
    {
        get { return mType; }
    }

    public int MaxBattles
    {
        get { return mMaxBattles; }
    }

    public int Points
    {
        get { return mPoints; }
    }

    public int Wins
    {
        get { return mWins; }
    }

    public int Losses
    {
        get { return mLosses; }
    }

    public int Draws
    {
        get { return mDraws; }
    }

    public int BattlesPlayed
    {
        get { return mWins + mLosses + mDraws; }
    }

    /// <summary>
    /// True once the event's time has run out.
    /// </summary>
    public bool TimeComplete
    {
        get { return DateTime.Now >= mEndTime; }
    }

    /// <summary>
    /// True once the time is up or every allowed battle has been fought.
    /// </summary>
    public bool Complete
    {
        get { return TimeComplete || BattlesPlayed >= mMaxBattles; }
    }

    public void AddWin(int points)
    {
        mWins++;
        mPoints += points;
    }

    public void AddLoss()
    {
        mLosses++;
    }

    public void AddDraw()
    {
        mDraws++;
    }

    public void Save(SaveLoadManager.SaveLoadRecord record)
    {
        record.GetSaveLoadField("Type", true).Integer = (int)mType;
        record.GetSaveLoadField("EndTime", true).Date = mEndTime;
        record.GetSaveLoadField("MaxBattles", true).Integer = mMaxBattles;
        record.GetSaveLoadField("Points", true).Integer = mPoints;
        record.GetSaveLoadField("Wins", true).Integer = mWins;
        record.GetSaveLoadField("Losses", true).Integer = mLosses;
        record.GetSaveLoadField("Draws", true).Integer = mDraws;
    }
}
