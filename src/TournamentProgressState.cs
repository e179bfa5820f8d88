/// <summary>
/// Shows the screen before each tournament battle, then starts that battle. StartState resets the
/// timer and the continued flag, fades in, shows the dialog and plays the battle intro music.
/// Update counts time, and after 3.5 seconds it calls Continue; Continue can also be called
/// directly. The continued flag lets it run once per entry. It removes the camera, blades and AI
/// match and starts a new match. It then sends two CREATE_BLADE messages: slot 0 with the player's
/// current blade and slot 1 with the opponent MatchManager supplies. NextState is the usual
/// fade-out, switch and fade-in.
/// </summary>
public class TournamentProgressState : BaseState
{
    private float timeInState;

    private bool continued;

    public TournamentProgressState()
    {
    }

    public override void StartState(int parameter)
    {
        timeInState = 0F;
        continued = false;
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
        DialogManager.Instance.Show("TournamentProgressDialog", null, -1);
        MusicManager.Instance.Play("Theme_BattleIntro", true);
    }

    public override void Update(float dTime)
    {
        timeInState += dTime;
        if (timeInState > 3.5F && !continued)
        {
            Continue();
        }
    }

    public void Continue()
    {
        if (continued)
        {
            return;
        }
        continued = true;
        CameraManager.Instance.KillCamera();
        BladeManager.Instance.ClearBlades();
        AIBrain.Instance.StopMatch();
        MatchManager.Instance.NewMatch();
        BladeDescription playerBlade = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
        BladeDescription opponentBlade = MatchManager.Instance.GetTournamentOpponent();
        NetworkMessageManager.Instance.SendMessage(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(0, playerBlade), true);
        NetworkMessageManager.Instance.SendMessage(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(1, opponentBlade), true);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("TournamentProgressDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("TournamentProgressDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}
