/// <summary>
/// Game state that shows the achievements dialog after a 0.25-second fade-in. Leaving it fades the
/// UI out first, whether moving on to a chosen state or going back. Only in the fade's completion
/// callback does it hide the dialog and hand control to GameStateManager, so the dialog stays
/// visible for the whole fade.
/// </summary>
public class AchievementsState : BaseState
{
    public override void Update(float dTime)
    {
    }

    public override void StartState(int parameter)
    {
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        DialogManager.Instance.Show("AchievementsDialog", null, -1);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("AchievementsDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
        });
    }

    public void GoBack()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForGoBackFinished);
    }

    private void FadeOutForGoBackFinished()
    {
        DialogManager.Instance.Hide("AchievementsDialog", null);
        GameStateManager.Instance.GoBack(-1);
    }
}
