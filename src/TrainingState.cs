/*
 * Runs training mode. StartState shows the arena with a flyby camera and the training dialog.
 * BeginBattle then builds a match of the player's selected blade against a fixed AI blade chosen
 * by CurrentType, switches to the battle state and launches both blades toward each other.
 * CurrentType is static, so it holds its value across instances and must be set before
 * BeginBattle.
 */
using UnityEngine;

public class TrainingState : BaseState {
	private bool secondTry;
	public TrainingState() { }

	public static Ability.AbilityType CurrentType { get; set; }

	public override void StartState(int parameter) {
		UIManager.Instance.FadeIn(true, true, 0.25f);	
		AmbientAudioManager.Instance.Play("Battle_Ambience", true);
		ArenaManager.Instance.ShowArena(true);
		ArenaManager.Instance.PlayIntroAnim(1.0f);
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0, new Vector3(0.01f, 22, 12),new Vector3(0.01f, 22, 12));
		// Parameter 1 marks a second attempt; any other value is a first try.
		secondTry = parameter == 1;
		DialogManager.Instance.Show("TrainingDialog");
	}

	public bool IsSecondTry() {
		return secondTry;
	}

	private static BladeDescription BuildFromNames(string topName, string middleName, string bottomName) {
		// Every part uses variant 0.
		return new BladeDescription(new BladePartId(topName, 0, BladeManager.BladePartType.TOP),
									new BladePartId(middleName, 0, BladeManager.BladePartType.MIDDLE), 
									new BladePartId(bottomName, 0, BladeManager.BladePartType.BOTTOM), 1, 1, 1);
	}

	public void BeginBattle() {
    MatchManager.Instance.NewMatch();
		BladeDescription playerDesc = BattleMenuModel.Instance.PlayerBladeDescription;
		BladeDescription aiDesc = null;
		switch (CurrentType) {
		case Ability.AbilityType.ATTACK:
			aiDesc = BuildFromNames("Ragnaruk", "Heavy", "Survive");
			break;
		case Ability.AbilityType.DEFEND:
			aiDesc = BuildFromNames("Valkyrie", "Wing", "Accel");
			break;
		case Ability.AbilityType.STAMINA:
			aiDesc = BuildFromNames("Kerbeus", "Central", "Defense");
			break;
    // NONE gets the same opponent as BALANCED.
    case Ability.AbilityType.NONE:
    case Ability.AbilityType.BALANCED:
			aiDesc = BuildFromNames("Spriggan", "Spread", "Fusion");
			break;
		}

		// Steps run in a fixed order: create blades, register them as local and remote, reset
		// them, reset and sync network variables, and only then start the round.
		BeyBlade localBlade = BladeManager.Instance.CreateBeyBlade((int)ControllerId.USER, true, playerDesc);
		BeyBlade remoteBlade = BladeManager.Instance.CreateBeyBlade((int)ControllerId.AI_A, true, aiDesc);

		BladeManager.Instance.SetLocalBlade(localBlade);
		BladeManager.Instance.SetRemoteBlade(remoteBlade);

		localBlade.Reset();
		remoteBlade.Reset();
    NetworkVariableManager.Instance.ResetAndSync();
    		
		MatchManager.Instance.NewRound();

    UIManager.Instance.FadeIn(true, true, 1.0f);
		// The state switch happens before LaunchBlades, so the blades are launched once the battle
		// state is active.
		GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE, 3);
    CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform, 0.001f, new Vector3(1.5f, 0.75f, 0f), new Vector3(7f, 3.5f, 0f));
    DialogManager.Instance.Show("BattleDialog");
    LaunchBlades();
	}

  private void LaunchBlades() {
    // Yaw in degrees is value × 4 × Rad2Deg. The local blade uses +1 (about 229.2°) and the remote
    // uses -1 (about -229.2°), so the two spin off in mirrored directions.
    float angle = 1.0f;
    float direction = -1.0f;  // left

    Vector3 at = Vector3.zero;
    Vector3 dir = Vector3.forward;
    CameraManager.Instance.GetCameraPosAndAtDir(ref at, ref dir);
    // The launch point is 2 units ahead of the camera along its view direction and 0.5 units
    // lower.
    at += dir * 2.0f;
		at.y -= 0.5f;

    BeyBlade blade = BladeManager.Instance.GetLocalBlade();
    blade.gameObject.SetActive(true);
    blade.SetState(BeyBlade.BeyBladeState.ACTIVE);

    Quaternion q = new Quaternion();
    // In degrees: 1 * 4 * 57.2958 gives about 229.2 degrees of yaw.
    float yawAngle = angle * 4.0f * Mathf.Rad2Deg;
    q.eulerAngles = new Vector3(0, yawAngle, 0);
    Vector3 dFor = q * dir;
    blade.MoveComponent.Launch(at, dFor, 50);

    // Invert
    at.x *= -1.0f;
    at.z *= -1.0f;
    dir.x *= -1.0f;
    dir.z *= -1.0f;

    BeyBlade  blade2 = BladeManager.Instance.GetRemoteBlade();
    blade2.gameObject.SetActive(true);
    blade2.SetState(BeyBlade.BeyBladeState.ACTIVE);
    yawAngle = direction * 4.0f * Mathf.Rad2Deg;
    q.eulerAngles = new Vector3(0, yawAngle, 0);      
    dFor = q * dir;
    blade2.MoveComponent.Launch(at, dFor, 50);
    // The AI starts only after both blades are launched, and the camera is then aimed at the two
    // blades again.
    AIBrain.Instance.StartMatch();
    CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform, 0.001f, new Vector3(1.5f, 0.75f, 0f), new Vector3(7f, 3.5f, 0f));
  }

	public override void EndState() {
		DialogManager.Instance.Hide("TrainingDialog");
	}

	public override void NextState(StateType nextState, int nextStateParameter) {
		// The dialog is hidden and the state switched while the screen is faded out, then the
		// screen fades back in.
		UIManager.Instance.FadeOut(true, true, 0.25f, delegate {
			DialogManager.Instance.Hide("TrainingDialog");
			GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
			UIManager.Instance.FadeIn(true, true, 0.25f);
		});
	}
}
