/// <summary>
/// What the match summary shows, filled by Init from the save's last match rewards and the match
/// score: coins and bonus coins, part XP and bonus XP, the parts' XP totals, the headline and the
/// Beymaster points to award.
/// </summary>
public class MatchResultModel
{
    /// <summary>
    /// The summary's headline text id and the rewards it shows.
    /// </summary>
    public class MatchResult
    {
        public string headlineID;
        public int beymasterPointReward;
        public int topXP;
        public int middleXP;
        public int bottomXP;
    }

    private static MatchResultModel s_Instance;

    public int Coins;
    public int BonusCoins;
    public int XP;
    public int BonusXP;
    public int TopXP;
    public int MiddleXP;
    public int BottomXP;
    public BeyBlade CurrentBeyBlade;
    public MatchResult Result = new MatchResult();
    public MatchResultsScreen results;
    public int summaryCueID = -1;

    public static MatchResultModel Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new MatchResultModel();
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Reads the rewards the save recorded for the last match. avatarTrack gives the earnings
    /// headline instead of victory, defeat or draw.
    /// </summary>
    public void Init(bool avatarTrack)
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        int? winner = MatchManager.Instance.GetMatchWinner();

        CurrentBeyBlade = BladeManager.Instance.GetLocalBlade();
        Coins = save.LastPoints;
        BonusCoins = save.LastPointsBonus;
        XP = save.LastExp;
        BonusXP = save.LastExpBonus;

        Result = new MatchResult();
        if (avatarTrack)
        {
            Result.headlineID = "avatar_track_results_earnings";
        }
        else if (winner == 1)
        {
            Result.headlineID = "battle_results_victory_headline";
        }
        else if (winner == 2)
        {
            Result.headlineID = "battle_results_defeat_headline";
        }
        else
        {
            Result.headlineID = "battle_results_draw_headline";
        }

        // Each part gets the same base XP; the bonus is added on top by the summary.
        Result.topXP = XP;
        Result.middleXP = XP;
        Result.bottomXP = XP;
        Result.beymasterPointReward = BeymasterManager.Instance.GetBattlePointReward(winner == 1);

        TopXP = save.GetBladeTopExp(CurrentBeyBlade.Top.name);
        MiddleXP = save.GetBladeMiddleExp(CurrentBeyBlade.Middle.name);
        BottomXP = save.GetBladeBottomExp(CurrentBeyBlade.Bottom.name);
    }
}
