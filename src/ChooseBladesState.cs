using UnityEngine;

/// <summary>
/// The blade room. It builds the room's 3D blade (ChooseBlade) on the current blade slot and shows
/// ChooseBladeDialog. Parameter 2 means the player comes back from the tutorial's first battle.
/// From here the player goes to the battle menu, the scan, the avatar-track results, or home.
/// </summary>
public class ChooseBladesState : BaseState
{
    private ChooseBlade mChooseBlade;

    public ChooseBladesState()
    {
    }

    public override void StartState(int parameter)
    {
        AIBrain.Instance.StopMatch();
        BladeManager.Instance.ClearBlades();
        ArenaManager.Instance.ShowArena(false);

        UIManager.Instance.FadeIn(true, true, 0.25f, null);

        GameObject room = new GameObject("BladeRoom");
        mChooseBlade = room.AddComponent<ChooseBlade>();
        mChooseBlade.Init(PlayerSaveDataManager.Instance.CurrentBlade);

        DialogManager.Instance.Show("ChooseBladeDialog", null, parameter);
        AnalyticsManager.Instance.EnterBladeRoom();
    }

    public override void EndState()
    {
        if (mChooseBlade != null)
        {
            Object.Destroy(mChooseBlade.gameObject);
            mChooseBlade = null;
        }

        // The slot last shown stays the current blade.
        PlayerSaveDataManager.Instance.SavePlayerData(false);
    }

    public override void NextState(StateType nextState, int nextStateParameter = -1)
    {
        NextState(nextState, nextStateParameter, true);
    }

    /// <summary>
    /// Hides the blade room's dialogs and switches, after a 0.25 s fade-out when fade is set.
    /// </summary>
    public void NextState(StateType nextState, int nextStateParameter, bool fade)
    {
        if (fade)
        {
            UIManager.Instance.FadeOut(true, true, 0.25f, new UIManager.FadeCompleteDelegate(delegate
            {
                Leave(nextState, nextStateParameter);
            }));
        }
        else
        {
            Leave(nextState, nextStateParameter);
        }
    }

    public ChooseBlade GetChooseBlade()
    {
        return mChooseBlade;
    }

    public int GetCurrentBladeSlotIndex()
    {
        if (mChooseBlade == null)
        {
            return PlayerSaveDataManager.Instance.CurrentBlade;
        }
        return mChooseBlade.GetCurrentSlot();
    }

    /// <summary>
    /// Battle button: the battle menu's main page.
    /// </summary>
    public void Play()
    {
        NextState(StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_MAIN);
    }

    /// <summary>
    /// Last tutorial page: the first battle, the shown blade against a random level-1 blade. Battle
    /// parameter 2 marks the tutorial, which comes back here when it ends.
    /// </summary>
    public void PlayTutorial()
    {
        BladeDescription playerDescription = mChooseBlade.CurrentBlade();
        BladeDescription opponentDescription = BladeManager.Instance.GetRandomBlade(1);

        BattleMenuModel.Instance.PlayerBladeDescription = playerDescription;
        BattleMenuModel.Instance.OpponentBladeDescription = opponentDescription;
        MatchManager.Instance.NewMatch();
        MatchManager.Instance.SetLocalPlayerBladeSlot(GetCurrentBladeSlotIndex());

        BladeManager.Instance.ClearBlades();
        BladeManager.Instance.SetLocalBlade(BladeManager.Instance.CreateBeyBlade((int)ControllerId.USER, true, playerDescription));
        BladeManager.Instance.SetRemoteBlade(BladeManager.Instance.CreateBeyBlade((int)ControllerId.AI_A, true, opponentDescription));

        NextState(StateType.LAUNCH, 2);
    }

    /// <summary>
    /// History button: the battle history of the current blade.
    /// </summary>
    public void ShowHistory()
    {
        DialogManager.Instance.Show("BattleHistory", null, 0);
    }

    private void Leave(StateType nextState, int nextStateParameter)
    {
        DialogManager.Instance.Hide("AvatarTrackDialog");
        DialogManager.Instance.Hide("ChooseBladeDialog");
        GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
    }
}
