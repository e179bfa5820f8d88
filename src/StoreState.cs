/// <summary>
/// Runs the store screen. On start it fades in, marks new store items as viewed, saves that flag
/// and shows the dialog. NextState fades out over 0.25 seconds, then hides the dialog and switches.
/// GoBack uses a zero-length fade, then hides the dialog and returns to the previous state through
/// GameStateManager.GoBack(-1).
/// </summary>
public class StoreState : BaseState
{
    public StoreState()
    {
    }

    public override void Update(float dTime)
    {
    }

    public override void StartState(int parameter)
    {
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
        PlayerSaveDataManager.Instance.NewStoreItemsViewed = true;
        PlayerSaveDataManager.Instance.SavePlayerData(false);
        DialogManager.Instance.Show("StoreDialog", null, -1);
    }

    public override void EndState()
    {
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(delegate
        {
            DialogManager.Instance.Hide("StoreDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
        }));
    }

    public void GoBack()
    {
        UIManager.Instance.FadeOut(true, true, 0F, new UIManager.FadeCompleteDelegate(delegate
        {
            DialogManager.Instance.Hide("StoreDialog", null);
            GameStateManager.Instance.GoBack(-1);
        }));
    }
}
