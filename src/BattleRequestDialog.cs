/*
 * Shows an incoming battle request and lets the player accept or decline it. Init picks the
 * requester: Parameter -1 builds a league request from ChatServer's battle target name, profile
 * and slot, while any other value indexes the saved friends list. Accept clears the battle
 * restrictions, hides the dialog, sets the battle mode to league-challenged or multiplayer guest
 * and moves to blade selection. Decline hides the dialog and refuses the request through
 * ChatServer.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleRequestDialog : DialogController
{
    //################################
    // Editable Fields
    //################################

    public Text UsernameText;

    private Friend friend;
    private int slot;
    /// <summary>
    /// Set by Init; in Accept it chooses between the league-challenged and multiplayer guest modes.
    /// </summary>
    private bool isLeague = false;

    //################################
    // IDialog implementation
    //################################

    public override void Enter()
    {
        base.Enter();

        // Init
        Init();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        // Exited is passed as the animation's completion callback, so the dialog reports its exit
        // only after sliding to (0, 100) over 0.35 seconds.
        this.gameObject.AnimateUIPositionTo(new Vector2(0, 100), 0.35f, EaseMode.In, EaseType.Quartic, null, 0f, Exited);
    }

    public void Accept()
    {
        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
        BattleMenuModel.Instance.LevelRequirement = 0;
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;

        DialogManager.Instance.Hide("BattleRequestDialog", null);
        PowerUpManager.Instance.Clear();

        NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);

        CameraManager.Instance.KillCamera();

        if (isLeague)
        {
            BattleLeagueDialog.CurrentLeagueSlotId = slot;
            BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.LEAGUE_CHALLENGED;
        }
        else
        {
            BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_GUEST;
        }

        // The state type is read before NextState runs, since that call may change what
        // GetCurrentState returns.
        bool isSelectState = GameStateManager.Instance.GetCurrentState() is BladeSelectState;

        // Move over to the multiplayer lounge
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE);

        // If the request arrived while blade selection was already showing, the blade select
        // dialog is hidden and the state is started again with -1.
        if (isSelectState)
        {
            DialogManager.Instance.Hide("BladeSelectDialog", null);
            GameStateManager.Instance.GetCurrentState().StartState(-1);
        }
    }

    public void Decline()
    {
        DialogManager.Instance.Hide("BattleRequestDialog", null);

        ChatServer.Instance.RefuseRequest();
    }

    //################################
    // Private
    //################################

    private void Init()
    {
        if (Parameter == -1)
        {
            isLeague = true;
            friend = new Friend();
            friend.UserName = ChatServer.Instance.BattleTarget;
            friend.Nickname = string.Empty;
            friend.Profile = ChatServer.Instance.BattleTargetProfile;
            slot = ChatServer.Instance.BattleTargetSlot;
        }
        else
        {
            // An empty friends list or an out-of-range index returns early, leaving friend, the
            // username text and isLeague as they were, and playing no sound.
            if (PlayerSaveDataManager.Instance.Friends.Count == 0 || Parameter < 0 || Parameter > PlayerSaveDataManager.Instance.Friends.Count -1)
            {
                return;
            } 

            isLeague = false;
            friend = PlayerSaveDataManager.Instance.Friends[Parameter];
        }

        // Example: a friend with the nickname Ace is shown as the readable name followed by 'Ace'
        // in single quotes; an empty nickname shows the readable name alone.
        if (friend.Nickname != string.Empty)
        {
            UsernameText.text = friend.GetReadableName() + " '" + friend.Nickname + "'";
        }
        else
        {
            UsernameText.text = friend.GetReadableName();
        }

        AudioManager.Instance.PlayCue("Audio/Cues/MessagePrompt_BattleRequest", 100, false);
    }
}
