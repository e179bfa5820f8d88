using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The multiplayer lounge (battle menu 8), reached from blade select or arena select. It opens the
/// session of the mode: a random game is joined or created; a host sends the friend the battle
/// request (a league challenger's went from blade select) and hosts the room it names; a guest
/// takes the arena of the request and joins its room. Once the opponent is in the room the server
/// syncs the players and each side sends its player info (the client after the server's, which
/// comes after the sync); the other's name shows and the ready button opens. Ready sends the
/// player's blade: blade 0 the host's, blade 1 the client's; the server starts the battle intro
/// once it has both. A refused request or a chat gone offline ends the session here; a connection
/// lost later goes back to the head-to-head menu.
/// </summary>
public class MultiplayerLounge : BattleMenu
{
    public Text StatusText;
    public Text OpponentNameText;
    public ReadyButton ReadyButton;

    private bool mOpponentSeen;
    private bool mInfoSent;

    public override void Init()
    {
        ReadyButton.Init();
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        mOpponentSeen = false;
        mInfoSent = false;
        OpponentNameText.text = "";
        StatusText.text = Translator.Instance.Token("multiplayer_lounge_waiting");

        NetworkMessageManager.Instance.RegisterMessageHandler((int)NetworkMessageType.PLAYER_INFO, new PlayerInfoMessage(), OnPlayerInfo);
        ChatServer.Instance.BattleRejected += OnBattleRejected;
        ChatServer.Instance.ConnectionStateChanged += OnChatStateChanged;
        NetworkConnectionManager.Instance.SetConnectionLostDelegate(OnConnectionLost);

        ChatServer chat = ChatServer.Instance;
        switch (BattleMenuModel.Instance.Mode)
        {
            case BattleMenuModel.BattleMode.MULTIPLAYER_RANDOM:
                NetworkConnectionManager.Instance.JoinRandomGame();
                break;
            case BattleMenuModel.BattleMode.MULTIPLAYER_HOST:
                chat.RequestBattle(BattleMenuModel.Instance.FriendUsername, ArenaManager.Instance.GetCurrentArenaId());
                NetworkConnectionManager.Instance.HostFriendGame(chat.TargetRoom);
                break;
            case BattleMenuModel.BattleMode.LEAGUE_CHALLENGER:
                NetworkConnectionManager.Instance.HostFriendGame(chat.TargetRoom);
                break;
            default:
                if (chat.WasInvited)
                {
                    if (chat.TargetArena.HasValue)
                    {
                        ArenaManager.Instance.SetCurrentArena(chat.TargetArena.Value);
                    }
                    NetworkConnectionManager.Instance.JoinFriendGame(chat.TargetRoom);
                }
                break;
        }
    }

    public override void Close()
    {
        NetworkMessageManager.Instance.UnregisterMessageHandler((int)NetworkMessageType.PLAYER_INFO);
        ChatServer.Instance.BattleRejected -= OnBattleRejected;
        ChatServer.Instance.ConnectionStateChanged -= OnChatStateChanged;
        // Left before the match, the session ends; left for it, the delegate stays to bring a lost
        // connection back to the menu.
        if (!NetworkConnectionManager.Instance.IsMultiplayer())
        {
            NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
            NetworkConnectionManager.Instance.Disconnect();
        }
        ReadyButton.Close();
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Messages sent before the opponent is there are handled locally and never reach them.
        if (!mOpponentSeen && NetworkConnectionManager.Instance.IsServer())
        {
            mOpponentSeen = true;
            NetworkConnectionManager.Instance.SyncPlayers();
            SendPlayerInfo();
        }
    }

    /// <summary>
    /// The ready button's handler.
    /// </summary>
    public void OnReady()
    {
        if (OpponentNameText.text == "")
        {
            return;
        }

        ReadyButton.Close();
        StatusText.text = Translator.Instance.Token("multiplayer_lounge_starting");
        MatchManager.Instance.SetIsMultiplayer(true);
        MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
        NetworkMessageManager.Instance.SendMessage(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(GetBladeId(), BattleMenuModel.Instance.PlayerBladeDescription), true);
    }

    private static int GetBladeId()
    {
        return NetworkConnectionManager.Instance.IsServer() ? 0 : 1;
    }

    private void SendPlayerInfo()
    {
        mInfoSent = true;
        BladeDescription blade = BattleMenuModel.Instance.PlayerBladeDescription;
        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.PLAYER_INFO, new PlayerInfoMessage(PlayerSaveDataManager.Instance.PlayerProfile, GetBladeId(),
            blade.Top, blade.Middle, blade.Bottom, blade.TopLevel, blade.MiddleLevel, blade.BottomLevel), true);
    }

    private void OnPlayerInfo(NetworkMessageBase message)
    {
        PlayerInfoMessage info = (PlayerInfoMessage)message;
        // Each side also gets its own info back.
        if (info.mBladeId == GetBladeId())
        {
            return;
        }

        if (!mInfoSent)
        {
            SendPlayerInfo();
        }
        OpponentNameText.text = info.mProfileInfo.GetReadableName();
        StatusText.text = Translator.Instance.Token("multiplayer_lounge_ready");
        ReadyButton.Open();
    }

    private void OnBattleRejected(object sender, EventArgs e)
    {
        EndSession("multiplayer_lounge_declined");
    }

    private void OnChatStateChanged(object sender, EventArgs e)
    {
        if (ChatServer.Instance.CurrentState == ChatServer.State.Offline && !NetworkConnectionManager.Instance.IsRandom())
        {
            EndSession("multiplayer_lounge_connection_lost");
        }
    }

    private void EndSession(string reason)
    {
        NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
        NetworkConnectionManager.Instance.Disconnect();
        ReadyButton.Close();
        StatusText.text = Translator.Instance.Token(reason);
    }

    /// <summary>
    /// The session ended by itself (the opponent left, no heartbeat, the connection failed): back to
    /// the head-to-head menu, from the lounge or from the match.
    /// </summary>
    private static void OnConnectionLost()
    {
        NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
        if (GameStateManager.Instance.GetCurrentState() is BattleMenuState)
        {
            BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD;
        }
        else
        {
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD);
        }
    }
}
