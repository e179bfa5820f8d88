/// <summary>
/// Choosing the blade to play with a connected remote-controlled toy. Shows "BladeSelectDialog" on
/// its RC path (parameter 1); the dialog calls Continue once a blade is chosen and GoBack to leave.
/// </summary>
public class RCSelectState : BaseState
{
    public RCSelectState()
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("BladeSelectDialog", null, 1);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("BladeSelectDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The next state is switched in while the screen is covered, then faded back in.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("BladeSelectDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }

    /// <summary>
    /// The chosen blade is already the saved current blade; play goes on with the toy.
    /// </summary>
    public void Continue()
    {
        NextState(StateType.RC, -1);
    }

    public void GoBack()
    {
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("BladeSelectDialog", null);
            GameStateManager.Instance.GoBack(-1);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}
