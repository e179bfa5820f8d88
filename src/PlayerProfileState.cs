/// <summary>
/// Game state for the player profile dialog: on entry it fades in and shows the dialog, and on exit
/// it saves player data before running the base cleanup. It is left either forward through
/// NextState or backward through GoBack. Both ways fade out for a quarter second and hide the
/// dialog before asking GameStateManager to switch states or go back.
/// </summary>
public class PlayerProfileState : BaseState
{
    public PlayerProfileState() : base() { }

    public override void StartState(int parameter)
    {
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        DialogManager.Instance.Show("PlayerProfileDialog", null, -1);
    }
    public override void EndState()
    {
        PlayerSaveDataManager.Instance.SavePlayerData(true);
        base.EndState();
    }
    
    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate ()
        {
            DialogManager.Instance.Hide("PlayerProfileDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }

    public void GoBack()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForGoBackFinished);
    }

    private void FadeOutForGoBackFinished()
    {
        DialogManager.Instance.Hide("PlayerProfileDialog", null);
        GameStateManager.Instance.GoBack(-1);
    }
}
