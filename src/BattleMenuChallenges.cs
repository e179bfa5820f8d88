using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Challenges battle menu: the weekly tournament and the five challenges, each panel showing its
/// title, requirement, entry cost and whether it is completed. A panel button's id is its
/// tournament's id (0 the weekly, 1 to 5 the challenges), which is also its index in the arrays.
/// Picking one that is not completed sets it and its requirement in the model for blade select.
/// </summary>
public class BattleMenuChallenges : BattleMenu {

    public SnappyButton2[] PanelButtons;
    public Text[] TitleTexts;
    public Text[] RequirementTexts;
    public Text[] CostTexts;
    public GameObject[] CompletedMarks;

    private Tournament[] mTournaments;

    public override void Init()
    {
        foreach (SnappyButton2 p in PanelButtons)
        {
            p.AddEventListener("click", OnPanelSelect);
        }
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        if (ResumeTournament())
        {
            return;
        }

        Tournament[] challenges = TournamentManager.Instance.GetChallenges();
        mTournaments = new Tournament[challenges.Length + 1];
        mTournaments[0] = TournamentManager.Instance.GetWeeklyTournament();
        challenges.CopyTo(mTournaments, 1);
        for (int i = 0; i < mTournaments.Length; i++)
        {
            TitleTexts[i].text = mTournaments[i].GenerateTitle(" ");
            RequirementTexts[i].text = mTournaments[i].GenerateRequirementDescription();
            CostTexts[i].text = mTournaments[i].entryCost.ToString("#,##0");
            CompletedMarks[i].SetActive(mTournaments[i].completed);
        }
    }

    /// <summary>
    /// A tournament saved in progress, left when the program closed, goes on at its saved round, its
    /// entry fee already paid. A finished or forfeited one is saved at round -1.
    /// </summary>
    private bool ResumeTournament()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        Tournament tournament = save.LoadTournament("InProgressTournament");
        if (tournament == null || save.GetLastKnownTournamentRound() < 0 || MatchManager.Instance.GetCurrentTournament() != null)
        {
            return false;
        }
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.CHALLENGE;
        MatchManager.Instance.SetLocalPlayerBladeSlot(save.CurrentBlade);
        MatchManager.Instance.StartTournament(tournament, save.GetLastKnownTournamentRound());
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.TOURNAMENTPROGRESS, 0);
        return true;
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A completed tournament is not entered again.
    /// </summary>
    public void OnPanelSelect(string id)
    {
        Tournament tournament = mTournaments[int.Parse(id)];
        if (tournament.completed)
        {
            return;
        }

        BattleMenuModel model = BattleMenuModel.Instance;
        model.Mode = BattleMenuModel.BattleMode.CHALLENGE;
        model.SelectedChallenge = tournament;
        model.ChallengeRestrictionType = tournament.restriction;
        model.LevelRequirement = tournament.requiredLevel;
        model.AbilityTypeRequirement = tournament.requiredType;
        model.RequiredBlade = tournament.requiredSpirit;
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
    }
}
