/*
 * Drives the real game through the StartedGame shared by the "game" collection, so one test's end
 * state is where the next begins and the screen tests first return to INTRO. Screen tests call
 * dialog and state methods the way buttons would, then step the engine with Play until a condition
 * holds, asserting on the states Play recorded and on the saved data. Play also checks every
 * round's results dialog as it opens. Each screen test snapshots EngineHost.ErrorCount first and
 * requires it unchanged at the end. Rule tests build loose blades with MakeBlade, step them by
 * hand and must release them with Remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScreens;

/// <summary>
/// Battles against the AI from the title screen to their results (the intro's demo, the instant
/// battle, a random opponent, training, the debug blade selector), then the rules they rest on:
/// damage and burst, stamina, the match score and the rewards.
/// </summary>
[Collection("game")]
public class BattleTests
{
    /// <summary>
    /// The running game; State, GoTo, Until and Frames all act on it.
    /// </summary>
    readonly StartedGame mGame;

    public BattleTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void IntroDemoBattleRunsUntilABladeIsDown()
    {
        // Only errors logged after this snapshot count against this test.
        int errors = EngineHost.ErrorCount;
        // A fresh demo: the title screen is entered again.
        mGame.GoTo(BaseState.StateType.BLADESELECTOR);
        mGame.GoTo(BaseState.StateType.INTRO);
        BeyBlade a = BladeManager.Instance.GetLocalBlade(), b = BladeManager.Instance.GetRemoteBlade();
        Assert.Equal(BeyBlade.BeyBladeState.ACTIVE, a.GetState());
        Assert.Equal(BeyBlade.BeyBladeState.ACTIVE, b.GetState());

        // The 120 is game time; if no blade goes down by then, Play fails with the states it saw.
        Play(() => a.IsDying || b.IsDying, 120f);
        BeyBlade loser = a.IsDying ? a : b;
        // Out by a burst with no hit points left, or spun down.
        Assert.Equal(0f, loser.IsExploding ? loser.Attributes.GetHitPoints() : loser.Attributes.GetSpin());
        // The demo battle stays on the title screen instead of moving to launch or results.
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void InstantBattlePlaysAMatchToItsSummaryAndCreditsTheRewardsOnce()
    {
        int errors = EngineHost.ErrorCount;
        BackToIntro();
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        BladeDescription player = save.GetBladeDescription(save.CurrentBlade);
        int points = save.GetNumPoints();
        // Snapshot before the match so the XP each part gains can be worked out afterwards.
        int[] xp = PartXP(player);

        ((IntroState)GameStateManager.Instance.GetCurrentState()).InstantBattle();
        List<BaseState.StateType> states = Play(SummaryIsOpen, 400f);
        MatchManager match = MatchManager.Instance;
        // Each round passes once through LAUNCH and once through BATTLE, so both counts equal the
        // rounds played; a three-round match gives 3 of each.
        Assert.Equal(match.GetCurrentRound(), states.Count(s => s == BaseState.StateType.LAUNCH));
        Assert.Equal(match.GetCurrentRound(), states.Count(s => s == BaseState.StateType.BATTLE));
        Assert.True(match.MatchIsOver());
        BeyBlade opponent = BladeManager.Instance.GetRemoteBlade();
        // The instant battle's opponent has exactly the player's part levels.
        Assert.Equal(new[] { player.TopLevel, player.MiddleLevel, player.BottomLevel }, new[] { opponent.Top.Level, opponent.Middle.Level, opponent.Bottom.Level });

        // The summary shows the result, the coins and each part's XP, all as the save now holds them.
        MatchResultsScreen summary = MatchResultModel.Instance.results;
        int? winner = match.GetMatchWinner();
        // Winner 1 is the player, 2 the opponent and null a draw.
        string headline = winner == 1 ? "battle_results_victory_headline" : winner == 2 ? "battle_results_defeat_headline" : "battle_results_draw_headline";
        Assert.Equal(Translator.Instance.Token(headline), summary.transform.Find("headlineText").GetComponent<Text>().text);
        int coins = save.GetNumPoints() - points;
        int bonus = MatchResultModel.Instance.BonusCoins;
        // A win pays kPointsPerWin plus the bonus shown; a loss or a draw pays its fixed amount.
        Assert.Equal(winner == 1 ? PlayerSaveDataManager.kPointsPerWin + bonus : winner == 2 ? PlayerSaveDataManager.kPointsPerLoss : PlayerSaveDataManager.kPointsPerDraw, coins);
        // The "#,##0" format groups thousands in the current culture, so 1500 coins show as
        // "+1,500" in English.
        Assert.Equal("+" + coins.ToString("#,##0"), summary.CoinBonusPanel.valueText.text);
        StoreUI balance = summary.GetComponentInChildren<StoreUI>();
        // When the summary opens, the store balance still shows the amount from before the match.
        Assert.Equal(points, balance.Coins);
        int[] gained = PartXP(player).Zip(xp, (now, before) => now - before).ToArray();
        // One meter per part, in top, middle, bottom order, matching the gains worked out from the
        // save.
        Assert.Equal(gained.Select(g => "+" + g.ToString("#,##0")), summary.GetComponentsInChildren<MatchResultsMeter>().Select(m => m.xpText.text));
        Assert.All(gained, g => Assert.True(g > 0));

        // Later frames credit nothing more; the balance shown moves to the saved one, also on disk.
        mGame.Frames(6f);
        Assert.Equal(points + coins, save.GetNumPoints());
        Assert.Equal(points + coins, balance.Coins);
        SaveLoadManager.SaveLoadRecord stats = new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("PlayerStats", false);
        Assert.Equal(points + coins, stats.GetSaveLoadField("Points", false).Integer);

        ((BattleResultsState)GameStateManager.Instance.GetCurrentState()).Continue();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void RandomOpponentIsAtLeastThePlayersLevelsAndPlaysToTheSummary()
    {
        int errors = EngineHost.ErrorCount;
        BackToIntro();
        ((IntroDialog)DialogManager.Instance.GetDialog("Intro")).OnSinglePlayer();
        // Waits up to 2 for the setup screen opened by the single-player button.
        mGame.Until(() => mGame.State == BaseState.StateType.SINGLEPLAYERSETUP, 2f);

        ((SinglePlayerDialog)DialogManager.Instance.GetDialog("SinglePlayerDialog")).OnRandomOpponent();
        List<BaseState.StateType> states = Play(SummaryIsOpen, 400f);
        // The list starts with SINGLEPLAYERSETUP because Play seeds it with the state current when
        // it is called.
        Assert.Equal(new[] { BaseState.StateType.SINGLEPLAYERSETUP, BaseState.StateType.BATTLEINTRO, BaseState.StateType.LAUNCH, BaseState.StateType.BATTLE, BaseState.StateType.RESULTS }, states.Take(5));
        Assert.True(MatchManager.Instance.MatchIsOver());
        BeyBlade local = BladeManager.Instance.GetLocalBlade(), remote = BladeManager.Instance.GetRemoteBlade();
        // Each difference is opponent level minus player level for one part; a player top at level
        // 1 allows an opponent top at 1, 2 or 3.
        foreach (int lift in new[] { remote.Top.Level - local.Top.Level, remote.Middle.Level - local.Middle.Level, remote.Bottom.Level - local.Bottom.Level })
        {
            Assert.InRange(lift, 0, 2);
        }

        ((BattleResultsState)GameStateManager.Instance.GetCurrentState()).Continue();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TrainingFightsEachTypesBladeBackToTraining()
    {
        int errors = EngineHost.ErrorCount;
        BackToIntro();
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        int points = save.GetNumPoints();
        // Each ability type's training opponent, recognised by the name of its top part.
        var opponents = new Dictionary<Ability.AbilityType, string>
        {
            { Ability.AbilityType.ATTACK, "Ragnaruk" }, { Ability.AbilityType.DEFEND, "Valkyrie" },
            { Ability.AbilityType.STAMINA, "Kerbeus" }, { Ability.AbilityType.BALANCED, "Spriggan" },
        };
        foreach (KeyValuePair<Ability.AbilityType, string> opponent in opponents)
        {
            // Training is entered again on each pass, because the previous match ends back in
            // training.
            mGame.GoTo(BaseState.StateType.TRAINING);
            // As the blade select screen does in training mode.
            BattleMenuModel.Instance.PlayerBladeDescription = save.GetBladeDescription(save.CurrentBlade);
            // The opponent's type is read from this static field when the battle begins.
            TrainingState.CurrentType = opponent.Key;
            ((TrainingState)GameStateManager.Instance.GetCurrentState()).BeginBattle();
            // A short run of frames lets BeginBattle create the blades before the opponent is
            // checked.
            mGame.Frames(0.1f);
            Assert.Equal(opponent.Value, BladeManager.Instance.GetRemoteBlade().Top.PartName);

            // Play stops only when the match has gone back to training, so RESULTS must appear in
            // between.
            List<BaseState.StateType> states = Play(() => mGame.State == BaseState.StateType.TRAINING, 400f);
            Assert.Contains(BaseState.StateType.RESULTS, states);
            Assert.True(BattleResultsState.IsTrainingMatch);
            Assert.True(MatchManager.Instance.MatchIsOver());
            // After one fought match, training counts as a second try.
            Assert.True(((TrainingState)GameStateManager.Instance.GetCurrentState()).IsSecondTry());
        }
        // Training pays nothing.
        Assert.Equal(points, save.GetNumPoints());
        // Leaves the game on the title screen for the next test.
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void BladeSelectorSimulatesThePairAndLaunchesIt()
    {
        int errors = EngineHost.ErrorCount;
        BackToIntro();
        mGame.GoTo(BaseState.StateType.BLADESELECTOR);
        BladeSelectorDialog dialog = (BladeSelectorDialog)DialogManager.Instance.GetDialog("BladeSelectorDialog");
        // Player 1's parts three levels up make it the stronger blade.
        dialog.Player1.Level = 3;

        dialog.Simulate();
        mGame.Frames(0.1f);
        Assert.Equal(BaseState.StateType.BLADESELECTOR, mGame.State);
        // For "Win: [70% / 30%]" the groups are 70 and 30; the player 1 share must be the larger.
        Match wins = Regex.Match(dialog.WinText.text, @"^Win: \[(\d+)% / (\d+)%\]$");
        Assert.True(wins.Success, dialog.WinText.text);
        Assert.True(int.Parse(wins.Groups[1].Value) > int.Parse(wins.Groups[2].Value), dialog.WinText.text);
        Assert.Matches(@"^Win by Burst: \[\d+% / \d+%\]$", dialog.BurstText.text);
        Match length = Regex.Match(dialog.MatchLength.text, @"^Average Match Length: (\d+)s$");
        // The average length must parse as whole seconds and be above zero.
        Assert.True(length.Success && int.Parse(length.Groups[1].Value) > 0, dialog.MatchLength.text);

        dialog.Launch();
        Play(SummaryIsOpen, 400f);
        BeyBlade local = BladeManager.Instance.GetLocalBlade();
        // BladeText shows the three part names joined by spaces, top first.
        Assert.Equal(dialog.Player1.BladeText.text, string.Join(" ", local.Top.PartName, local.Middle.PartName, local.Bottom.PartName));
        // The level chosen in the selector carries into the launched blade.
        Assert.Equal(3, local.Top.Level);

        ((BattleResultsState)GameStateManager.Instance.GetCurrentState()).Continue();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void HitsDependOnPartsAndLevelsAndNoHitPointsLeftIsABurst()
    {
        BeyBlade attacker = MakeBlade("Valkyrie", "Wing", "Accel", 1);
        BeyBlade defender = MakeBlade("Kerbeus", "Central", "Defense", 1);
        BeyBlade levelledAttacker = MakeBlade("Valkyrie", "Wing", "Accel", 3);
        // The first blade is an attack blade and the second a defence blade, so the first must hit
        // harder on average; raising only the level must also raise it.
        Assert.True(MeanHit(attacker, defender) > MeanHit(defender, attacker));
        Assert.True(MeanHit(levelledAttacker, defender) > MeanHit(attacker, defender));

        // A fresh blade has 1 hit point (the stamina test checks this), so two 0.5 hits leave 0.5
        // and then 0; the state is checked after each DoUpdate step.
        defender.SetState(BeyBlade.BeyBladeState.ACTIVE);
        defender.Attributes.TakeHit(0.5f, false);
        defender.DoUpdate(0.02f);
        Assert.False(defender.IsDying);
        defender.Attributes.TakeHit(0.5f, false);
        defender.DoUpdate(0.02f);
        Assert.True(defender.IsDying);
        Assert.True(defender.IsExploding);

        Remove(attacker, defender, levelledAttacker);
    }

    [Fact]
    public void SpinRunsOutSoonerWithLessStaminaAndThatIsNoBurst()
    {
        BeyBlade stamina = MakeBlade("Ragnaruk", "Heavy", "Survive", 1);
        BeyBlade attack = MakeBlade("Valkyrie", "Wing", "Accel", 1);
        // The stamina bottom must outlast the attack bottom, and spinning out leaves the hit
        // points untouched at 1.
        Assert.True(SpinOutTime(stamina) > SpinOutTime(attack));
        Assert.False(attack.IsExploding);
        Assert.Equal(1f, attack.Attributes.GetHitPoints());

        Remove(stamina, attack);
    }

    [Fact]
    public void AWinScoresOneABurstTwoAndThreeEndTheMatch()
    {
        MatchManager match = MatchManager.Instance;
        // NewMatch clears both scores before the first round.
        match.NewMatch();
        match.NewRound();
        // A win without a burst scores 1, so the score is 1 to 0.
        match.RecordPlayer1Win(false);
        Assert.Equal(1, match.GetRoundWinner());
        Assert.Equal(new[] { 1, 0 }, new[] { match.GetPlayer1Wins(), match.GetPlayer2Wins() });
        match.NewRound();
        // A burst scores 2, so player 2 goes from 0 to 2 while player 1 stays at 1.
        match.RecordPlayer2Win(true);
        Assert.Equal(2, match.GetRoundWinner());
        Assert.Equal(new[] { 1, 2 }, new[] { match.GetPlayer1Wins(), match.GetPlayer2Wins() });
        Assert.False(match.MatchIsOver());
        match.NewRound();
        // Player 1 goes from 1 to 3 with a burst, which ends the match.
        match.RecordPlayer1Win(true);
        Assert.Equal(3, match.GetPlayer1Wins());
        Assert.True(match.MatchIsOver());
        Assert.Equal(1, match.GetMatchWinner());

        // Both blades out in the same step: the round is a draw, and so is a match both reach 3 in.
        match.NewMatch();
        match.NewRound();
        match.RecordPlayer2Win(false);
        // Both wins recorded in one round make it a draw, yet each side still scores 1.
        match.RecordPlayer1Win(false);
        Assert.Null(match.GetRoundWinner());
        match.NewRound();
        match.RecordPlayer2Win(true);
        // Both bursts lift 1 to 3 on each side, so the match ends with no winner.
        match.RecordPlayer1Win(true);
        Assert.True(match.MatchIsOver());
        Assert.Null(match.GetMatchWinner());
    }

    /// <summary>
    /// Steps frames until done or the game time limit, noting each state entered. At each round's
    /// results the dialog must show the round's winner, whose opponent is out.
    /// </summary>
    List<BaseState.StateType> Play(Func<bool> done, float limit)
    {
        // Seeded with the current state, so only the changes made by stepping are added.
        List<BaseState.StateType> states = new List<BaseState.StateType> { mGame.State };
        // Time is game time advanced by GameScene.FrameTime per step, and the limit keeps a stuck
        // game from looping forever.
        for (float time = 0; time < limit && !done(); time += GameScene.FrameTime)
        {
            EngineHost.Step(GameScene.FrameTime);
            // A change is only noticed between steps, so a state entered and left within one step
            // is not recorded.
            if (mGame.State != states[states.Count - 1])
            {
                states.Add(mGame.State);
                if (mGame.State == BaseState.StateType.RESULTS)
                {
                    CheckRoundResults();
                }
            }
        }
        // On failure the message lists every state entered, in order.
        Assert.True(done(), string.Join(" ", states));
        return states;
    }

    static void CheckRoundResults()
    {
        BattleResultsDialog dialog = (BattleResultsDialog)DialogManager.Instance.GetDialog("BattleResultsDialog");
        int? winner = MatchManager.Instance.GetRoundWinner();
        GameObject shown = winner == 1 ? dialog.Win : winner == 2 ? dialog.Lose : dialog.Draw;
        // Exactly one of the win, lose and draw panels is active, and it is the one for the
        // recorded winner.
        Assert.Equal(new[] { shown }, new[] { dialog.Win, dialog.Lose, dialog.Draw }.Where(panel => panel.activeSelf));
        Assert.Equal(Translator.Instance.Token(winner == 1 ? "battle_you_won" : winner == 2 ? "battle_you_lost" : "battle_you_tied"),
            (winner == 1 ? dialog.winText : winner == 2 ? dialog.loseText : dialog.drawText).text);
        // If player 1 won, the opponent must be going down; if player 2 won, the player must be;
        // in a draw, both are.
        Assert.True(winner == 2 || BladeManager.Instance.GetRemoteBlade().IsDying);
        Assert.True(winner == 1 || BladeManager.Instance.GetLocalBlade().IsDying);
    }

    void BackToIntro()
    {
        // Skips GoTo when the game is already on the title screen, so it is not entered again.
        if (mGame.State != BaseState.StateType.INTRO)
        {
            mGame.GoTo(BaseState.StateType.INTRO);
        }
    }

    static int[] PartXP(BladeDescription blade)
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // XP is stored per part, keyed by each part's ObjectName, in top, middle, bottom order.
        return new[] { save.GetBladeTopExp(blade.Top.ObjectName), save.GetBladeMiddleExp(blade.Middle.ObjectName), save.GetBladeBottomExp(blade.Bottom.ObjectName) };
    }

    static BeyBlade MakeBlade(string top, string middle, string bottom, int level)
    {
        // All three parts get the same level.
        return BladeManager.Instance.CreateBeyBlade(1, true, new BladeDescription(
            new BladePartId(top, 0, BladeManager.BladePartType.TOP), new BladePartId(middle, 0, BladeManager.BladePartType.MIDDLE),
            new BladePartId(bottom, 0, BladeManager.BladePartType.BOTTOM), level, level, level));
    }

    /// <summary>
    /// As BladeManager.ClearBlades does, so a burst's slow motion ends with the blade.
    /// </summary>
    static void Remove(params BeyBlade[] blades)
    {
        foreach (BeyBlade blade in blades)
        {
            // The blade's own Destroy comes first, then the manager lets it go, in the same order
            // as BladeManager.ClearBlades.
            blade.Destroy();
            BladeManager.Instance.DestroyBeyBlade(blade);
        }
    }

    static float MeanHit(BeyBlade attacker, BeyBlade defender)
    {
        // Averaging 200 calls evens out any variation between calls to GetHitDamage.
        return Enumerable.Range(0, 200).Average(i => attacker.Attributes.GetHitDamage(defender));
    }

    static float SpinOutTime(BeyBlade blade)
    {
        blade.SetState(BeyBlade.BeyBladeState.ACTIVE);
        float time = 0;
        // Runs at most 600 in steps of 0.02, which is 30000 updates, and the assert then checks
        // the blade really spun out instead of reaching the cap.
        while (!blade.IsDying && time < 600f)
        {
            blade.DoUpdate(0.02f);
            time += 0.02f;
        }
        Assert.True(blade.IsDying);
        return time;
    }
}
