/// <summary>
/// Picking a custom opponent for a single-player exhibition. Shows "ChooseOpponentDialog".
/// </summary>
public class ChooseOpponentState : BaseState
{
    public ChooseOpponentState()
    {
    }

    /// <summary>
    /// The parameter is passed on to the dialog; its Back button returns to the single-player setup
    /// on 0 and to the exhibition menu on any other value.
    /// </summary>
    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("ChooseOpponentDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("ChooseOpponentDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The dialog is hidden and the state switched only after the 0.25 s fade-out completes,
        // and then the screen fades back in.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("ChooseOpponentDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}
