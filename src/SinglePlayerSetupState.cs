/*
 * Runs the single-player setup screen. StartState shows its dialog and fades in. Each of the three
 * choices fades out over 0.25 seconds, and the fade's callback then hides the dialog and acts.
 * Custom opponent and going back free unused assets and switch state. Random opponent builds an
 * opponent with random parts at the player's levels plus random bonuses, and starts a battle by
 * sending two blade-creation messages. NextState is a generic fade-out, switch and fade-in path.
 */
using UnityEngine;

public class SinglePlayerSetupState : BaseState
{
    public SinglePlayerSetupState()
    {
    }

    public override void Update(float dTime)
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("SinglePlayerDialog", null, -1);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
    }

    public override void EndState()
    {
    }

    /// <summary>
    /// Called from the dialog. The work waits for the fade callback, so the dialog is hidden only
    /// once the screen has gone dark.
    /// </summary>
    public void CustomOpponent()
    {
        UIManager.Instance.FadeOut(true, true, 0.25F, FadeOutForCustomOpponent);
    }

    public void RandomOpponent()
    {
        UIManager.Instance.FadeOut(true, true, 0.25F, FadeOutForRandomOpponent);
    }

    public void GoBack()
    {
        UIManager.Instance.FadeOut(true, true, 0.25F, FadeOutForGoBack);
    }

    public void FadeOutForCustomOpponent()
    {
        DialogManager.Instance.Hide("SinglePlayerDialog", null);
        // Unused assets are released and collected before the switch, while the screen is still
        // faded out.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        GameStateManager.Instance.SwitchToState(StateType.CHOOSEOPPONENT, 0);
    }

    public void FadeOutForRandomOpponent()
    {
        DialogManager.Instance.Hide("SinglePlayerDialog", null);
        // GetRandomParts fills these three ids through ref, so each starts as a default value.
        BladePartId randomTopId = new BladePartId();
        BladePartId randomMiddleId = new BladePartId();
        BladePartId randomBottomId = new BladePartId();
        BladeManager.Instance.GetRandomParts(ref randomTopId, ref randomMiddleId, ref randomBottomId);
        // The title has cleared its blades, so the levels come from the saved current blade.
        BladeDescription blade = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
        int topLevel = blade.TopLevel;
        int middleLevel = blade.MiddleLevel;
        int bottomLevel = blade.BottomLevel;
        // Each part level is raised on its own roll. A roll of 0.9 or more adds 2, a roll from
        // 0.75 up to 0.9 adds 1, and anything lower leaves the level alone. So about 10% of parts
        // gain 2 and 15% gain 1; a top at level 3 with a roll of 0.8 becomes 4.
        float value = UnityEngine.Random.value;
        if (value >= 0.9F)
        {
            topLevel += 2;
        }
        else
        {
            if (value >= 0.75F)
            {
                topLevel++;
            }
        }
        // A fresh roll for the middle part, with the same thresholds.
        value = UnityEngine.Random.value;
        if (value >= 0.9F)
        {
            middleLevel += 2;
        }
        else
        {
            if (value >= 0.75F)
            {
                middleLevel++;
            }
        }
        // A fresh roll for the bottom part, with the same thresholds.
        value = UnityEngine.Random.value;
        if (value >= 0.9F)
        {
            bottomLevel += 2;
        }
        else
        {
            if (value >= 0.75F)
            {
                bottomLevel++;
            }
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        // The player's blade is sent as slot 0 and the opponent as slot 1; BladeManager starts the
        // battle once both exist, so no state switch happens here.
        MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.CREATE_BLADE, new CreateBladeMessage(0, blade), true);
        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.CREATE_BLADE, new CreateBladeMessage(1, randomTopId, randomMiddleId, randomBottomId, topLevel, middleLevel, bottomLevel), true);
    }

    public void FadeOutForGoBack()
    {
        DialogManager.Instance.Hide("SinglePlayerDialog", null);
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        // Going back passes -1 to the intro, while choosing an opponent passes 0.
        GameStateManager.Instance.SwitchToState(StateType.INTRO, -1);
    }

    /// <summary>
    /// Generic exit: fades out, hides the dialog, switches, then fades back in. The button paths
    /// above do not fade in here.
    /// </summary>
    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("SinglePlayerDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}
