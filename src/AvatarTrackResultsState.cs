/// <summary>
/// Results of a finished avatar track for the blade made for it. Shows "AvatarTrackResultsDialog".
/// </summary>
public class AvatarTrackResultsState : BaseState
{
    /// <summary>
    /// Shows the avatar-track results dialog with a quarter-second fade-in when started and hides
    /// it when ended; leaving fades out first and, once the screen is covered, hides the dialog,
    /// switches to the requested state and fades back in.
    /// </summary>
    public AvatarTrackResultsState()
    {
    }

    public override void StartState(int parameter)
    {
        // The state's parameter is handed to the dialog unchanged.
        DialogManager.Instance.Show("AvatarTrackResultsDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("AvatarTrackResultsDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("AvatarTrackResultsDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}
