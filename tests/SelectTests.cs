/*
 * Drives the selection screens by calling their dialog handlers directly and waiting on the shared
 * StartedGame until the state machine reaches the expected state. It then checks dialog widgets
 * (read by name through Field), save data and the BladeManager and ArenaManager singletons. Each
 * test notes EngineHost.ErrorCount first and compares it at the end, so any error logged along the
 * way fails it. All tests drive one running game, so each starts from INTRO and most put back what
 * they change (current blade, arena, mode NONE). SetMode clears every restriction, so one test's
 * requirement cannot cover panels in the next.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScreens;

/// <summary>
/// The screens between a battle menu and the battle: blade select, the custom opponent builder and
/// arena select, then the rules they rest on: the mode's requirement, the empty filter, and back
/// from each mode.
/// </summary>
[Collection("game")]
public class SelectTests
{
    /// <summary>
    /// Handed in by xUnit for the "game" collection, so the same running game serves every test
    /// class in it.
    /// </summary>
    readonly StartedGame mGame;

    public SelectTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void BladeSelectListsTheBladesAndSavesTheChosenSlotForTraining()
    {
        // Snapshot compared at the end: any error logged during the flow makes the counts differ.
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // Slot 0 is made current so the preselection is known and the later switch to slot 1 is
        // visible.
        save.CurrentBlade = 0;
        // As the training menu does for its attack type.
        SetMode(BattleMenuModel.BattleMode.TRAINING);
        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.ATTACK;
        mGame.GoTo(BaseState.StateType.SELECT_BLADE);

        BladeSelectDialog dialog = Dialog<BladeSelectDialog>("BladeSelectDialog");
        BladeSelectPanel[] panels = Panels(dialog);
        // One panel per save slot, in slot order, each showing its top part's name upper-cased.
        Assert.Equal(save.mBladeSlots.Select(s => BladeManager.Instance.GetBladeTop(s.mTop).PartName.ToUpper()),
            panels.Select(p => Field<Text>(p, "nameText").text));
        // Slot 0 is highlighted because it was made current above.
        Assert.True(Field<GameObject>(panels[0], "selectedHighlight").activeSelf);
        Assert.True(SelectShown(dialog));

        panels[1].OnClick();
        // The expected sequence is true only at index 1, so exactly one panel is highlighted after
        // the click.
        Assert.Equal(panels.Select((p, i) => i == 1), panels.Select(p => Field<GameObject>(p, "selectedHighlight").activeSelf));
        // In training mode a selection goes straight to TRAINING, with no arena step.
        dialog.OnSelectBlade();
        mGame.Until(() => mGame.State == BaseState.StateType.TRAINING, 2f);
        Assert.Equal(1, save.CurrentBlade);
        // A fresh SaveLoadManager reads the file, so this shows the choice reached the save and
        // not only memory.
        Assert.Equal(1, new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("PlayerStats", false).GetSaveLoadField("CurrentBlade", false).Integer);
        // The training state takes its type from the requirement set before blade select.
        Assert.Equal(Ability.AbilityType.ATTACK, TrainingState.CurrentType);
        Assert.Equal(save.GetBladeDescription(1).Top, BattleMenuModel.Instance.PlayerBladeDescription.Top);
        Assert.Null(DialogManager.Instance.GetDialog("BladeSelectDialog"));

        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheBuiltOpponentIsTheBladeFoughtInACustomExhibition()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        // As the exhibition menu does for a custom opponent.
        SetMode(BattleMenuModel.BattleMode.EXHIBITION_CUSTOM);
        mGame.GoTo(BaseState.StateType.CHOOSEOPPONENT);
        ChooseOpponentDialog builder = Dialog<ChooseOpponentDialog>("ChooseOpponentDialog");

        // Every layer but a contest one comes round, whatever the player owns.
        HashSet<string> tops = new HashSet<string>();
        for (int i = 0; i < BladeManager.Instance.GetNumBladeTops(); i++)
        {
            builder.OnNextTop();
            tops.Add(Field<Text>(builder.TopSelect, "partText").text);
        }
        // The count of distinct names must equal the number of non-contest tops; for example, 10
        // tops with 2 contest ones means ten presses must show exactly 8 different names.
        Assert.Equal(Enumerable.Range(0, BladeManager.Instance.GetNumBladeTops()).Count(i => !BladeManager.Instance.GetBladeTop(i).ContestPart), tops.Count);
        // One step on the middle and bottom as well, so every layer differs from what the builder
        // opened with.
        builder.OnPrevMiddle();
        builder.OnNextBottom();
        // Names are captured here, before the level changes, as they will be compared with the
        // fought blade.
        string[] parts = new[] { builder.TopSelect, builder.MiddleSelect, builder.BottomSelect }.Select(s => Field<Text>(s, "partText").text).ToArray();
        // Each level is set and then LevelChange is called; the middle is left alone, so it stays
        // at 1.
        builder.TopSelect.Level = 4;
        builder.TopSelect.LevelChange();
        builder.BottomSelect.Level = 2;
        builder.BottomSelect.LevelChange();
        // The opponent preview's level text follows the top's level.
        Assert.Equal("4", builder.Opponent.levelText.text);
        Assert.Equal("2", Field<Text>(builder.BottomSelect, "levelText").text);

        builder.OnContinueClick();
        // Continuing from the builder leads to blade select with the custom mode kept.
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        Assert.Equal(BattleMenuModel.BattleMode.EXHIBITION_CUSTOM, BattleMenuModel.Instance.Mode);
        // Waits as Panels does, so the dialog is ready before its select handler runs.
        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_ARENA, 2f);
        Dialog<ArenaSelectDialog>("ArenaSelectDialog").Menu.OnConfirmClick();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLEINTRO, 2f);

        BeyBlade opponent = BladeManager.Instance.GetRemoteBlade();
        // The selector texts are upper case, so the fought blade's part names are upper-cased to
        // match.
        Assert.Equal(parts, new[] { opponent.Top.PartName, opponent.Middle.PartName, opponent.Bottom.PartName }.Select(n => n.ToUpper()));
        // Top and bottom carry the levels set above; the untouched middle is at 1.
        Assert.Equal(new[] { 4, 1, 2 }, new[] { opponent.Top.Level, opponent.Middle.Level, opponent.Bottom.Level });
        // The battle is played out until its results open, up to 400 seconds, before leaving.
        mGame.Until(() => MatchResultModel.Instance.results != null && MatchResultModel.Instance.results.IsOpen, 400f);
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void CyclingDisksOfASpinFlagNoDiskHasComesBackToTheStartingDisk()
    {
        BladePartId middle = BladeManager.Instance.GetBladeMiddle(0).GetBladePartId();
        foreach (bool all in new[] { true, false })
        {
            // Both calls run on tasks with a five-second cap, so a step that never returns fails
            // the test instead of hanging it.
            Task<BladePartId>[] steps = { Task.Run(() => BladeManager.Instance.GetNextMiddle(middle, all, true)), Task.Run(() => BladeManager.Instance.GetPrevMiddle(middle, all, true)) };
            Assert.True(Task.WaitAll(steps, 5000));
            // With the third argument true, a step either way from middle 0 must give back middle
            // 0's object name, for both values of the second.
            Assert.All(steps, step => Assert.Equal(middle.ObjectName, step.Result.ObjectName));
        }
    }

    [Fact]
    public void ArenaSelectOffersTheUnlockedArenasAndThePickedOneStartsTheBattle()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // Kept so the arena can be put back at the end, since confirming a pick changes the save.
        int arenaAtStart = save.CurrentArena;
        SetMode(BattleMenuModel.BattleMode.EXHIBITION_RANDOM);
        // A random exhibition goes from blade select to arena select.
        mGame.GoTo(BaseState.StateType.SELECT_BLADE);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_ARENA, 2f);

        // The picker offers the unlocked arenas, starting on the current one.
        ArenaSelectMenu menu = Dialog<ArenaSelectDialog>("ArenaSelectDialog").Menu;
        ArenaDesc[] unlocked = ArenaManager.Instance.GetArenaDescs().Where(a => save.IsArenaUnlocked(a.Id)).ToArray();
        // The picker opens on the arena that is current.
        Assert.Equal(ArenaManager.Instance.GetCurrentArenaId(), menu.ArenaSelect.CurrArenaThumb.Description.Id);
        menu.ArenaSelect.OnNextClick();
        int picked = menu.ArenaSelect.CurrArenaThumb.Description.Id;
        // After one step the thumb still shows an unlocked arena.
        Assert.Contains(unlocked, a => a.Id == picked);
        menu.OnConfirmClick();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLEINTRO, 2f);
        // Confirming sets both the manager's current arena and the saved one.
        Assert.Equal(picked, ArenaManager.Instance.GetCurrentArenaId());
        Assert.Equal(picked, save.CurrentArena);
        Assert.Null(DialogManager.Instance.GetDialog("ArenaSelectDialog"));

        BladeDescription player = save.GetBladeDescription(save.CurrentBlade);
        BeyBlade local = BladeManager.Instance.GetLocalBlade(), remote = BladeManager.Instance.GetRemoteBlade();
        // The local blade is built from the player's current slot.
        Assert.Equal(BladeManager.Instance.GetBladeTop(player.Top).PartName, local.Top.PartName);
        foreach (int lift in new[] { remote.Top.Level - local.Top.Level, remote.Middle.Level - local.Middle.Level, remote.Bottom.Level - local.Bottom.Level })
        {
            // Each part of the random opponent is 0 to 2 levels above the player's: a local top at
            // 3 allows a remote top at 3, 4 or 5.
            Assert.InRange(lift, 0, 2);
        }

        // Restored before leaving so later tests start on the same arena.
        save.CurrentArena = arenaAtStart;
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ABladeThatFailsTheRequirementCannotBeSelected()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // As the challenges menu does for a tournament of attack types only; the current blade is
        // the balance type.
        int current = save.CurrentBlade;
        // Slot 1 made current, so preselection has to move off it to find a compatible blade.
        save.CurrentBlade = 1;
        SetMode(BattleMenuModel.BattleMode.CHALLENGE);
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.BladeType;
        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.ATTACK;
        mGame.GoTo(BaseState.StateType.SELECT_BLADE);
        BladeSelectDialog dialog = Dialog<BladeSelectDialog>("BladeSelectDialog");
        BladeSelectPanel[] panels = Panels(dialog);
        // The first two panels are the starters, attack then balanced.
        Assert.Equal(new[] { Ability.AbilityType.ATTACK, Ability.AbilityType.BALANCED }, panels.Take(2).Select(p => p.BladeAbility));
        // The cover is shown on exactly the panels whose type is not ATTACK.
        Assert.Equal(panels.Select(p => p.BladeAbility != Ability.AbilityType.ATTACK), panels.Select(p => Field<GameObject>(p, "incompatibleCover").activeSelf));
        // The compatible blade is preselected over the current one.
        Assert.True(Field<GameObject>(panels[0], "selectedHighlight").activeSelf);
        Assert.True(SelectShown(dialog));
        panels[1].OnClick();
        // Highlighting an incompatible blade hides the select button; picking a compatible one
        // brings it back.
        Assert.False(SelectShown(dialog));
        panels[0].OnClick();
        Assert.True(SelectShown(dialog));
        dialog.OnBackClick();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);

        // A level no blade has: nothing is selectable.
        SetMode(BattleMenuModel.BattleMode.CHALLENGE);
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.Level;
        BattleMenuModel.Instance.LevelRequirement = 2;
        mGame.GoTo(BaseState.StateType.SELECT_BLADE);
        dialog = Dialog<BladeSelectDialog>("BladeSelectDialog");
        // With the level requirement at 2, every panel is covered and select is never offered.
        Assert.All(Panels(dialog), p => Assert.True(Field<GameObject>(p, "incompatibleCover").activeSelf));
        Assert.False(SelectShown(dialog));

        // Restored before leaving so later tests see the slot they started with.
        save.CurrentBlade = current;
        LeaveBladeSelect(dialog);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void AFilterWithNoBladeOfItsTypeShowsItsEmptyMessage()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        SetMode(BattleMenuModel.BattleMode.EXHIBITION_RANDOM);
        mGame.GoTo(BaseState.StateType.SELECT_BLADE);
        BladeSelectDialog dialog = Dialog<BladeSelectDialog>("BladeSelectDialog");
        // Taken before any filter so the same text object is checked each time.
        Text empty = dialog.NoBladesText;
        BladeSelectPanel[] panels = Panels(dialog);

        // The starter blades are an attack and a balance type; a blade bought in the store may add one more type.
        var missing = new[] { (Ability.AbilityType.DEFEND, "Defense", "YOU HAVE NO DEFENSE BLADES"), (Ability.AbilityType.STAMINA, "Stamina", "YOU HAVE NO STAMINA BLADES") }
            .First(m => panels.All(p => p.BladeAbility != m.Item1));
        Filter(dialog, missing.Item2);
        Assert.True(empty.gameObject.activeSelf);
        Assert.Equal(missing.Item3, empty.text);
        // Under that filter every panel is hidden, so only the empty message is left.
        Assert.All(panels, p => Assert.False(p.gameObject.activeSelf));
        Assert.False(SelectShown(dialog));

        Filter(dialog, "Balanced");
        Assert.False(empty.gameObject.activeSelf);
        // The balanced tab shows exactly the balanced panels and hides the rest.
        Assert.Equal(panels.Select(p => p.BladeAbility == Ability.AbilityType.BALANCED), panels.Select(p => p.gameObject.activeSelf));
        // Panel 1, the balanced starter, carries the highlight, so select is offered.
        Assert.True(Field<GameObject>(panels[1], "selectedHighlight").activeSelf);
        Assert.True(SelectShown(dialog));

        Filter(dialog, "All");
        // The "All" tab shows every panel again.
        Assert.All(panels, p => Assert.True(p.gameObject.activeSelf));

        LeaveBladeSelect(dialog);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void BackReturnsToEachModesMenu()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        // Both exhibition modes lead back to the exhibition menu.
        var menus = new Dictionary<BattleMenuModel.BattleMode, BattleMenuModel.MenuType>
        {
            { BattleMenuModel.BattleMode.EXHIBITION_RANDOM, BattleMenuModel.MenuType.MENU_EXHIBITION },
            { BattleMenuModel.BattleMode.EXHIBITION_RECENT, BattleMenuModel.MenuType.MENU_EXHIBITION },
            { BattleMenuModel.BattleMode.CHALLENGE, BattleMenuModel.MenuType.MENU_CHALLENGES },
            { BattleMenuModel.BattleMode.TRAINING, BattleMenuModel.MenuType.MENU_TRAINING },
        };
        foreach (KeyValuePair<BattleMenuModel.BattleMode, BattleMenuModel.MenuType> menu in menus)
        {
            SetMode(menu.Key);
            mGame.GoTo(BaseState.StateType.SELECT_BLADE);
            Dialog<BladeSelectDialog>("BladeSelectDialog").OnBackClick();
            // Back from blade select always lands on BATTLE_MENU; the mode decides which menu it
            // shows.
            mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
            Assert.Equal(menu.Value, BattleMenuModel.Instance.Menu);
            Assert.Null(DialogManager.Instance.GetDialog("BladeSelectDialog"));
        }

        // A custom opponent: blade select → the builder → the exhibition menu.
        SetMode(BattleMenuModel.BattleMode.EXHIBITION_CUSTOM);
        mGame.GoTo(BaseState.StateType.SELECT_BLADE);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnBackClick();
        // With a custom opponent, back from blade select goes to the builder, not the menu.
        mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEOPPONENT, 2f);
        Dialog<ChooseOpponentDialog>("ChooseOpponentDialog").OnBackClick();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        Assert.Equal(BattleMenuModel.MenuType.MENU_EXHIBITION, BattleMenuModel.Instance.Menu);

        // Arena select goes back to blade select; a host's pick goes on to the lounge, no blade sent.
        SetMode(BattleMenuModel.BattleMode.MULTIPLAYER_HOST);
        mGame.GoTo(BaseState.StateType.SELECT_BLADE);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_ARENA, 2f);
        Dialog<ArenaSelectDialog>("ArenaSelectDialog").OnBackClick();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        // Waits as Panels does before the reopened dialog is used.
        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_ARENA, 2f);
        Dialog<ArenaSelectDialog>("ArenaSelectDialog").Menu.OnConfirmClick();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        Assert.Equal(BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE, BattleMenuModel.Instance.Menu);
        // Going to the lounge builds neither blade.
        Assert.Null(BladeManager.Instance.GetLocalBlade());
        Assert.Null(BladeManager.Instance.GetRemoteBlade());

        // The single-player setup's custom opponent: back from the builder returns there.
        mGame.GoTo(BaseState.StateType.SINGLEPLAYERSETUP);
        ((SinglePlayerSetupState)GameStateManager.Instance.GetCurrentState()).CustomOpponent();
        mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEOPPONENT, 2f);
        Dialog<ChooseOpponentDialog>("ChooseOpponentDialog").OnBackClick();
        mGame.Until(() => mGame.State == BaseState.StateType.SINGLEPLAYERSETUP, 2f);
        Assert.Null(DialogManager.Instance.GetDialog("ChooseOpponentDialog"));
        ((SinglePlayerSetupState)GameStateManager.Instance.GetCurrentState()).GoBack();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        // NONE so no mode is left for later tests.
        SetMode(BattleMenuModel.BattleMode.NONE);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// Sets the mode with no restriction, as a battle menu does before blade select.
    /// </summary>
    internal static void SetMode(BattleMenuModel.BattleMode mode)
    {
        // All three restriction fields are reset, since a challenge setup leaves a blade-type or
        // level requirement that would cover panels.
        BattleMenuModel model = BattleMenuModel.Instance;
        model.Mode = mode;
        model.ChallengeRestrictionType = TournamentManager.RestrictionType.None;
        model.AbilityTypeRequirement = Ability.AbilityType.NONE;
        model.LevelRequirement = 0;
    }

    /// <summary>
    /// Leaves blade select by its back button (a plain switch would leave its dialog up), then goes
    /// to the title.
    /// </summary>
    void LeaveBladeSelect(BladeSelectDialog dialog)
    {
        // Back goes to BATTLE_MENU first; only then is the mode cleared and the title reached.
        dialog.OnBackClick();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        SetMode(BattleMenuModel.BattleMode.NONE);
        mGame.GoTo(BaseState.StateType.INTRO);
    }

    /// <summary>
    /// The panels once the list is laid out (after the end of the first frame).
    /// </summary>
    BladeSelectPanel[] Panels(BladeSelectDialog dialog)
    {
        mGame.Frames(0.5f);
        // Inactive panels are included, so panels hidden by a filter are still returned and can be
        // checked.
        return dialog.BladeContainer.GetComponentsInChildren<BladeSelectPanel>(true);
    }

    /// <summary>
    /// The select button counts as shown while its slide is open.
    /// </summary>
    static bool SelectShown(BladeSelectDialog dialog)
    {
        return dialog.SelectButtonSlide.IsOpen;
    }

    static void Filter(BladeSelectDialog dialog, string tab)
    {
        // Clicks the filter tab found by its child name, passing no pointer data.
        dialog.FilterNavigation.transform.Find(tab).GetComponent<SnappyButton2>().OnPointerClick(null);
    }
}
