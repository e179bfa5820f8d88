using System.Linq;

/// <summary>
/// Scanning a physical toy's code, entered from the blade room with the slot it showed. A blade's
/// code adds it as a scanned blade (or merges it into the slot that already has it) and plays the
/// scan-unlock battle with it (LAUNCH 1, or 4 for a remote-control toy's code); an arena
/// accessory's code unlocks the accessory and its arena and goes back as the back button does. A code
/// that matches nothing is refused and scanning goes on. Shows "ScanDialog".
/// </summary>
public class ScanState : BaseState
{
    private int mSlot;

    public ScanState()
    {
    }

    public override void StartState(int parameter)
    {
        mSlot = parameter;
        DialogManager.Instance.Show("ScanDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
        Devices.CodeScanner.Start();
    }

    public override void EndState()
    {
        Devices.CodeScanner.Stop();
        DialogManager.Instance.Hide("ScanDialog", null);
    }

    public override void Update(float dTime)
    {
        int code;
        if (Devices.CodeScanner.TryRead(out code))
        {
            OnCodeScanned(code);
        }
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The next state is switched in while the screen is covered, then faded back in.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("ScanDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }

    /// <summary>
    /// The back button: the screen before (the blade room), on the slot it showed.
    /// </summary>
    public void GoBack()
    {
        PlayerSaveDataManager.Instance.CurrentBlade = mSlot;
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("ScanDialog", null);
            GameStateManager.Instance.GoBack(-1);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }

    private void OnCodeScanned(int code)
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        BladeConfiguration configuration = BladeManager.Instance.GetBladeConfiguration(code);
        if (configuration != null)
        {
            BladeDescription scanned = new BladeDescription(configuration.GetTopPartId(), configuration.GetMiddlePartId(), configuration.GetBottomPartId(), 1, 1, 1);
            scanned.Id = code;
            save.AddBlade(scanned, true);
            AnalyticsManager.Instance.RecordBladePurchase(configuration.ProjectNumItemName, code, true);
            save.SavePlayerData(false);
            PlayUnlockBattle(BladeManager.Instance.GetRCCodes().Contains(code) ? 4 : 1);
        }
        else if (ArenaManager.Instance.GetArenaDescs(code) != null)
        {
            save.UnlockAccessory(code);
            AnalyticsManager.Instance.RecordAccessoryScanned(code);
            Main.Instance.CleanPlayerData();
            save.SavePlayerData(false);
            GoBack();
        }
        else
        {
            UnityEngine.Debug.Log("Scan: no blade or accessory has code " + code);
        }
    }

    /// <summary>
    /// The scanned blade, now the current slot, against a random level-1 blade, as the blade room's
    /// tutorial battle is set up.
    /// </summary>
    private void PlayUnlockBattle(int battleParameter)
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        BladeDescription playerDescription = save.GetBladeDescription(save.CurrentBlade);
        BladeDescription opponentDescription = BladeManager.Instance.GetRandomBlade(1);

        BattleMenuModel.Instance.PlayerBladeDescription = playerDescription;
        BattleMenuModel.Instance.OpponentBladeDescription = opponentDescription;
        MatchManager.Instance.NewMatch();
        MatchManager.Instance.SetLocalPlayerBladeSlot(save.CurrentBlade);

        BladeManager.Instance.ClearBlades();
        BladeManager.Instance.SetLocalBlade(BladeManager.Instance.CreateBeyBlade((int)ControllerId.USER, true, playerDescription));
        BladeManager.Instance.SetRemoteBlade(BladeManager.Instance.CreateBeyBlade((int)ControllerId.AI_A, true, opponentDescription));

        NextState(StateType.LAUNCH, battleParameter);
    }
}
