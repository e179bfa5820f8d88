/*
 * Runs the title screen. StartState resets match data, sets the saved arena, and spawns two random
 * blades that the AI battles in view of a locked flyby camera, then shows the Intro dialog.
 * NextState leaves through a fade that hides the title UI and sends a networked state switch.
 * InstantBattle instead builds the player's saved blade and a random opponent at matching levels
 * and heads for LAUNCH. Its flag makes EndState keep those blades rather than clear them.
 */
using UnityEngine;

public class IntroState : BaseState
{
    public static bool HasPlayedSplash = false;

    public bool IsInstantBattle;

	public override void StartState( int parameter )
	{
        // Reset on every entry, so an earlier instant battle cannot stop EndState from clearing
        // the title blades.
        IsInstantBattle = false;
        // No battle menu mode is chosen on the title, so a battle started from here is none of them.
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.NONE;

        Resources.UnloadUnusedAssets();
		AIBrain.Instance.StopMatch();
        BladeManager.Instance.ClearBlades();

        NameGeneratorUtility.CheckForDuplicates();

        // When the fade finishes, OnFadeInComplete plays the arena intro animation.
        UIManager.Instance.FadeIn( true, true, 0.25f, OnFadeInComplete );

        MusicManager.Instance.Play("Theme_General", true);
        AmbientAudioManager.Instance.Play("Start_Ambience", true);

		ArenaManager.Instance.SetCurrentArena( PlayerSaveDataManager.Instance.CurrentArena );

        // Both blades get random descriptions from GetRandomBlade(1), take ids 0 and 1, and are
        // registered as local and remote.
        var playerBlade = BladeManager.Instance.CreateBeyBlade(0, true, BladeManager.Instance.GetRandomBlade(1)); 
        BladeManager.Instance.SetLocalBlade(playerBlade);
        var opponentBlade = BladeManager.Instance.CreateBeyBlade(1, true, BladeManager.Instance.GetRandomBlade(1)); 
        BladeManager.Instance.SetRemoteBlade(opponentBlade);

        playerBlade.Reset();
        opponentBlade.Reset();

        Vector3 cameraPos = Vector3.zero;
        Vector3 cameraDirection = Vector3.forward;
        CameraManager.Instance.GetCameraPosAndAtDir( ref cameraPos, ref cameraDirection );
        // The launch point lies two units ahead of the camera along its view direction and half a
        // unit below it.
        cameraPos += cameraDirection * 2;
        cameraPos.y -= 0.5f;

        playerBlade = BladeManager.Instance.GetLocalBlade();
        playerBlade.gameObject.SetActive( true );
        playerBlade.SetState( BeyBlade.BeyBladeState.ACTIVE );
		Quaternion playerMove = new Quaternion();
		// The view direction is turned by this angle about Y for the player and by its negative
		// for the opponent, so the two blades leave in mirrored directions.
		float rotY = 229.18312f;
        playerMove.eulerAngles = new Vector3 (0, rotY, 0);
		Vector3 playerDir = playerMove * cameraDirection;
        playerBlade.MoveComponent.Launch( cameraPos, playerDir, 50 );

        opponentBlade = BladeManager.Instance.GetRemoteBlade();
        opponentBlade.gameObject.SetActive( true );
		opponentBlade.SetState( BeyBlade.BeyBladeState.ACTIVE );
		rotY = -229.18312f;
		playerMove.eulerAngles = new Vector3 (0, rotY, 0);
		playerDir = playerMove * cameraDirection;
		opponentBlade.MoveComponent.Launch( cameraPos, playerDir, 50 );
		// The AI drives both blades in the title battle until EndState calls StopMatch.
		AIBrain.Instance.StartMatch();

        ArenaManager.Instance.ShowArena(true);
		ArenaManager.Instance.ShowWBBALogo(false);
        var arenaPosition = ArenaManager.Instance.GetArenaDescs( PlayerSaveDataManager.Instance.CurrentArena ).ArenaOrbitPosition;
		// The same offset is passed as both vectors and then given to ModifyParams again. Locked
		// keeps this view until EndState unlocks it.
		CameraManager.Instance.SetCamera( BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0, new Vector3(-0.02f, 30, 20), new Vector3(-0.02f, 30, 20) );
		var activeCam = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
		activeCam.ModifyParams(activeCam.GetCurrentParams(), new Vector3(-0.02f, 30, 20), 0.01f);
		CameraManager.Instance.Locked = true;

		DialogManager.Instance.Show ("Intro", null);
	}

    public void ZoomCamera()
    {
        var activeCam = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
        // Gives the flyby camera a pair of offsets nearer to the arena than the 30/20 offsets set
        // in StartState.
        activeCam.ModifyParams(new Vector3(0.010f, 22, 12), new Vector3(0.020f, 9, 2.5f), 0.3f);
    }

    public override void EndState()
    {
        AIBrain.Instance.StopMatch();
        
        // After InstantBattle, the blades it created are left for the next state.
        if (!IsInstantBattle)
        {
            BladeManager.Instance.ClearBlades();
        }

        CameraManager.Instance.Locked = false;
        base.EndState();
    }

    public override void NextState(BaseState.StateType nextState, int nextStateParameter)
    {
        // Cleanup and the networked switch run only after the fade-out completes.
        UIManager.Instance.FadeOut(true, true, 0.25f, 
            () =>
            {
                DialogManager.Instance.Hide("Intro");
                
                ArenaManager.Instance.ShowArena(false);

                AmbientAudioManager.Instance.Stop(true);

                DialogManager.Instance.Hide("FriendsListDialog");
                DialogManager.Instance.Hide("LeaderboardDialog");

                GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
                UIManager.Instance.FadeIn(true, true, 0.25f, null);
            });
    }

    public void InstantBattle()
    {
        // The title's blades are removed first, because the battle blades reuse ids 0 and 1.
        BladeManager.Instance.ClearBlades();
        IsInstantBattle = true;
        DialogManager.Instance.Hide("Intro");
        ArenaManager.Instance.ShowArena(false);

        AmbientAudioManager.Instance.Stop(true);

        DialogManager.Instance.Hide("FriendsListDialog");
        DialogManager.Instance.Hide("LeaderboardDialog");

        // The player uses the currently saved blade; the opponent gets random parts at the
        // player's top, middle and bottom levels.
        var playerdesc = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);

        BladePartId topid = new BladePartId();
        BladePartId middleid = new BladePartId();
        BladePartId bottomid = new BladePartId();
        BladeManager.Instance.GetRandomParts(ref topid, ref middleid, ref bottomid);

        var topLevel = playerdesc.TopLevel;
        var middleLevel = playerdesc.MiddleLevel;
        var botLevel = playerdesc.BottomLevel;

        var oppDesc = new BladeDescription(topid, middleid, bottomid, topLevel, middleLevel, botLevel);

        var playerBlade = BladeManager.Instance.CreateBeyBlade(0, true, playerdesc);
        BladeManager.Instance.SetLocalBlade(playerBlade);
        var opponentBlade = BladeManager.Instance.CreateBeyBlade(1, true, oppDesc);
        BladeManager.Instance.SetRemoteBlade(opponentBlade);

        // Leaving through NextState gives the same fade and networked switch as a normal exit,
        // with -99 as the LAUNCH parameter.
        NextState(BaseState.StateType.LAUNCH, -99);
    }

    private void OnFadeInComplete()
    {
        ArenaManager.Instance.PlayIntroAnim(1);
    }
}
