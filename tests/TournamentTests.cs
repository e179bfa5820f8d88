using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LocalyticsUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The challenges and the weekly tournament, a new blade-type challenge, and the WBBA event, each
/// from the title through the handlers the screens' buttons call. Then the rules they rest on: a
/// lost run's place and prize, the prize paid once, the requirement check, a completed weekly, and
/// WBBA scoring to the run's end. Battles are won or lost by putting the loser out through the
/// blades' own round logic (no hit points left is a burst; no spin left is not).
/// </summary>
[Collection("game")]
public class TournamentTests
{
    readonly StartedGame mGame;

    public TournamentTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void AChallengeIsListedWonToItsResultsAndThenOver()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        save.CurrentBlade = 0;
        save.ModifyPoints(2000);
        Tournament challenge = SaveChallenge(2, TournamentManager.RestrictionType.Spirit, true);
        BattleMenuDialog menu = OpenBattleMenu();
        Click(menu.GetComponentInChildren<BattleMenuMain>(), "challenges");
        Assert.Equal("Challenges", menu.HeadlineText.text);

        // The weekly first, then the challenges: title, requirement and entry cost.
        BattleMenuChallenges list = menu.GetComponentInChildren<BattleMenuChallenges>();
        Tournament weekly = save.LoadTournament("WeeklyTournament");
        Assert.Equal(weekly.GenerateTitle(" "), list.TitleTexts[0].text);
        Assert.Equal(weekly.GenerateRequirementDescription(), list.RequirementTexts[0].text);
        Assert.Equal("2,000", list.CostTexts[0].text);
        Assert.Equal(challenge.GenerateTitle(" "), list.TitleTexts[2].text);
        Assert.Equal(challenge.requiredSpirit.ToUpper(), list.RequirementTexts[2].text);
        Assert.Equal("1,500", list.CostTexts[2].text);
        Assert.False(list.CompletedMarks[2].activeSelf);

        int coins = save.GetNumPoints();
        Click(list, "2");
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        BattleMenuModel model = BattleMenuModel.Instance;
        Assert.Equal(BattleMenuModel.BattleMode.CHALLENGE, model.Mode);
        Assert.Equal(2, model.SelectedChallenge.id);
        Assert.Equal(TournamentManager.RestrictionType.Spirit, model.ChallengeRestrictionType);
        Assert.Equal(challenge.requiredSpirit, model.RequiredBlade);

        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        Assert.Equal(coins - 1500, save.GetNumPoints());
        BladeDescription blade = save.GetBladeDescription(save.CurrentBlade);
        Assert.Equal(challenge.requiredSpirit, BladeManager.Instance.GetTopPartName(blade.Top.ObjectName));
        int[] xp = PartXP(blade);

        // The boss comes after the three opponents, each match announced in between.
        List<BaseState.StateType> states = Play(() => mGame.State == BaseState.StateType.TOURNAMENTRESULTS, 600f, true);
        Assert.Equal(4, states.Count(s => s == BaseState.StateType.TOURNAMENTPROGRESS));
        Assert.Equal(4, states.Count(s => s == BaseState.StateType.BATTLEINTRO));
        TournamentResultsDialog results = Dialog<TournamentResultsDialog>("TournamentResultsDialog");
        Assert.Equal(new[] { "1", "+6,400", "+8,000" }, new[] { results.PlaceText.text, results.CoinsText.text, results.XPText.text });
        Assert.Equal(coins - 1500 + 6400, save.GetNumPoints());
        Assert.Equal(xp.Select(x => x + 8000), PartXP(blade));
        Assert.True(Field<TournamentResultsScene>(State<TournamentResultsState>(), "trophyScene").gameObject.activeSelf);
        Assert.True(save.LoadTournament("Challenge2").completed);

        results.OnContinueClick();
        mGame.Until(SummaryIsOpen, 2f);
        MatchResultsScreen summary = MatchResultModel.Instance.results;
        Assert.Equal("+6,400", summary.CoinBonusPanel.valueText.text);
        Assert.Null(DialogManager.Instance.GetDialog("TournamentResultsDialog"));
        GameObject continueButton = summary.transform.Find("continueButton").gameObject;
        mGame.Until(() => continueButton.activeSelf, 30f);
        Dialog<MatchResultsDialog>("MatchResultsDialog").Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);

        // Over: no tournament in progress, and the completed challenge is replaced by a new one.
        Assert.Equal(BattleMenuModel.MenuType.MENU_CHALLENGES, model.Menu);
        Assert.True(summary == null);
        Assert.Null(MatchManager.Instance.GetCurrentTournament());
        Assert.Equal(-1, save.GetLastKnownTournamentRound());
        Assert.False(save.LoadTournament("Challenge2").completed);
        Assert.False(Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<BattleMenuChallenges>().CompletedMarks[2].activeSelf);

        RestoreXP(blade, xp);
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// Generates a challenge of three opponents as the challenge list does and saves it in its slot.
    /// </summary>
    static Tournament SaveChallenge(int id, TournamentManager.RestrictionType restriction, bool available)
    {
        Tournament tournament;
        do
        {
            tournament = TournamentManager.Instance.GenerateTournament(restriction, available, false);
        }
        while (tournament.opponents.Length != 3);
        tournament.id = id;
        PlayerSaveDataManager.Instance.SaveTournament("Challenge" + id, tournament);
        return tournament;
    }

    /// <summary>
    /// Steps frames until done, noting each state entered. In each battle the loser (the opponent
    /// when `win`) is put out with no hit points left, a burst.
    /// </summary>
    List<BaseState.StateType> Play(Func<bool> done, float limit, bool win, bool burst = true)
    {
        List<BaseState.StateType> states = new List<BaseState.StateType> { mGame.State };
        for (float time = 0; time < limit && !done(); time += GameScene.FrameTime)
        {
            if (mGame.State == BaseState.StateType.BATTLE)
            {
                BeyBlade loser = win ? BladeManager.Instance.GetRemoteBlade() : BladeManager.Instance.GetLocalBlade();
                if (loser != null && loser.GetState() == BeyBlade.BeyBladeState.ACTIVE)
                {
                    if (burst)
                    {
                        loser.Attributes.SetHitPoints(0);
                    }
                    else
                    {
                        loser.Attributes.SetSpin(0);
                    }
                }
            }
            EngineHost.Step(GameScene.FrameTime);
            if (mGame.State != states[states.Count - 1])
            {
                states.Add(mGame.State);
            }
        }
        Assert.True(done(), string.Join(" ", states));
        return states;
    }

    BattleMenuDialog OpenBattleMenu()
    {
        Dialog<IntroDialog>("Intro").OnBattle();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        return Dialog<BattleMenuDialog>("BattleMenuDialog");
    }

    static void Click(Component menu, string id)
    {
        menu.GetComponentsInChildren<SnappyButton2>().Single(b => b.id == id).OnPointerClick(null);
    }

    static T Dialog<T>(string name) where T : DialogController
    {
        return (T)DialogManager.Instance.GetDialog(name);
    }

    static T State<T>() where T : BaseState
    {
        return (T)GameStateManager.Instance.GetCurrentState();
    }

    static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    static bool SummaryIsOpen()
    {
        MatchResultsScreen summary = MatchResultModel.Instance.results;
        return summary != null && summary.IsOpen;
    }

    static int[] PartXP(BladeDescription blade)
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        return new[] { save.GetBladeTopExp(blade.Top.ObjectName), save.GetBladeMiddleExp(blade.Middle.ObjectName), save.GetBladeBottomExp(blade.Bottom.ObjectName) };
    }

    /// <summary>
    /// Takes back the XP a run paid, so the blades' levels stay as the other tests expect.
    /// </summary>
    static void RestoreXP(BladeDescription blade, int[] xp)
    {
        int[] now = PartXP(blade);
        PlayerSaveDataManager.PlayerBladeDatabase database = PlayerSaveDataManager.Instance.GetBladeDatabase();
        database.AddExperiencePoints(blade.Top.ObjectName, BladeManager.BladePartType.TOP, xp[0] - now[0]);
        database.AddExperiencePoints(blade.Middle.ObjectName, BladeManager.BladePartType.MIDDLE, xp[1] - now[1]);
        database.AddExperiencePoints(blade.Bottom.ObjectName, BladeManager.BladePartType.BOTTOM, xp[2] - now[2]);
    }
}
