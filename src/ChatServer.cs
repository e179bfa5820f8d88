/*
 * Keeps a chat-service connection open for the signed-in player and uses private messages on it
 * for battle challenges, league notices and friend-list sync. Update calls Connect when the player
 * has a saved user name, the network is reachable, the client is disconnected and the cooldown has
 * run out. The cooldown is restarted by every SetState. Update also pumps the client with Service,
 * so listener callbacks run inside Update. OnConnected registers friends and publishes the
 * player's status. OnPrivateMessage parses the one-character-prefixed messages and fills the
 * battle target properties that the request dialog and RefuseRequest read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.Chat;

public class ChatServer : MonoBehaviour, IChatClientListener
{
  /// <summary>
  /// Room name for the pending battle. The sender builds it from its own user name, '#', and a
  /// random number from 0 to 100000; the receiver copies it from the request. Null when no request
  /// is pending.
  /// </summary>
  public string TargetRoom { get; private set; }
  /// <summary>
  /// Null when the request carried no arena field or the field did not parse as an integer.
  /// </summary>
  public int? TargetArena { get; private set; }
  public string BattleTarget { get; private set; }
  /// <summary>
  /// True when this side received the request, false when it sent it.
  /// </summary>
  public bool WasInvited { get; private set; }
  /// <summary>
  /// Set only when a league battle request is accepted, decoded from the base64 profile field of
  /// that message.
  /// </summary>
  public ProfileInfo BattleTargetProfile { get; private set; }
  public int BattleTargetSlot { get; private set; }

  /// <summary>
  /// Each message starts with one of these codes. Battle and league-battle requests carry data
  /// after the code and are matched with StartsWith. The other four codes are compared against the
  /// whole message.
  /// </summary>
  private const string _battleRequest = "b";
  private const string _leagueBattleRequest = "l";
  private const string _battleReject = "0";
  private const string _syncFriends = "s";
  private const string _leagueInvite = "i";
  private const string _leagueResponse = "r";

  public event EventHandler ConnectionStateChanged;
  public event EventHandler FriendStatusChanged;
  public event EventHandler BattleRejected;
  public event Action OnLeagueInvite;
  public event Action OnLeagueResponse;

  private string _myName;
  private ChatClient _client;
  private FriendStatus _myStatus = FriendStatus.Online;
  /// <summary>
  /// Last raw status the server reported for each user. Entries are only added or overwritten here,
  /// never removed, so a stale status can outlive a disconnect.
  /// </summary>
  private Dictionary<string, int> _friendStatus = new Dictionary<string, int>();
  /// <summary>
  /// Names already passed to AddFriends on the current connection. OnDisconnected clears it, so the
  /// next connection registers everyone again.
  /// </summary>
  private HashSet<string> _registeredFriends = new HashSet<string>();
  /// <summary>
  /// Seconds left before Update may try to connect. Every SetState resets it to ConnectRetrySeconds
  /// and Update counts it down.
  /// </summary>
  private float _connectCooldown;

  public float ConnectRetrySeconds = 5;

  public State CurrentState { get; private set; }
  /// <summary>
  /// Debug builds use the development app id unless the tuning values force the live server.
  /// </summary>
  public static string AppId
  {
    get
    {
      if (Debug.isDebugBuild && !GameTuningValues.Instance.ForceLiveServer)
      {
        return "YOUR_DEV_CHAT_APP_ID";
      }
      else
      {
        return "YOUR_LIVE_CHAT_APP_ID";
      }
    }
  }

  public static ChatServer Instance { get; private set; }

  public enum State
  {
    Offline,
    Connecting,
    Online
  }

  void Start()
  {
    // The client is created here, so Instance stays null and Update cannot run its checks until
    // Start has finished.
    _client = new ChatClient(this);
    _client.ChatRegion = "US";
    Instance = this;
    ClearRequests();
  }

  /// <summary>
  /// Allows one immediate reconnect from OnDisconnected. It is re-armed on each successful connect,
  /// so a second drop before reconnecting waits for the cooldown path in Update.
  /// </summary>
  private bool _instantRetry = true;

  // Update is called once per frame
  void Update()
  {
    // Uninitialized counts as disconnected, so the first Update after Start can open the first
    // connection.
    bool isDisconnected = _client.State == ChatState.Disconnected || _client.State == ChatState.Uninitialized;

    // The Offline check stops a second Connect while one is in progress. The cooldown check means
    // that after OnDisconnected sets Offline, Update waits ConnectRetrySeconds (5 by default)
    // before retrying.
    if (PlayerSaveDataManager.Instance.IsInitialized
      && PlayerSaveDataManager.Instance.HasUserName()
      && isDisconnected
      && Application.internetReachability != NetworkReachability.NotReachable
      && this.CurrentState == State.Offline
      && this._connectCooldown <= 0)
    {
      Connect();
    }

    if (_connectCooldown > 0)
    {
      _connectCooldown -= Time.deltaTime;
    }

    if (_client != null)
    {
      _client.Service();
    }
  }

  void SetState(State newState)
  {
    CurrentState = newState;
    if (ConnectionStateChanged != null)
    {
      ConnectionStateChanged(this, EventArgs.Empty);
    }
    // The cooldown restarts on every transition, including to Online and Connecting, not only on
    // failure.
    _connectCooldown = ConnectRetrySeconds;
  }

  void Connect()
  {
    _myName = PlayerSaveDataManager.Instance.NetworkUserName;
    SetState(State.Connecting);

    Debug.Log("Attempting to connect to chat.");

    // When Connect returns false the state goes back to Offline. That restarts the cooldown, so
    // Update retries after ConnectRetrySeconds.
    if (!_client.Connect(AppId, "1.0", PlayerSaveDataManager.Instance.ChatAuthValues))
    {
      Debug.Log("Failed to connect to chat.");
      SetState(State.Offline);
    }
  }

  public void Disconnect()
  {
    _client.Disconnect();
  }

  public void RequestBattle(string userName, int arenaId)
  {
    ClearRequests();
    Debug.Log("Requesting battle with " + userName);
    BattleTarget = userName;
    WasInvited = false;
    // For example, "<name>#4217". The receiver echoes this room back, so both sides join the same
    // room.
    TargetRoom = PlayerSaveDataManager.Instance.NetworkUserName + "#" + (int)(UnityEngine.Random.value * 100000);
    // Wire format is code, room, '|', arena, for example "b<name>#4217|3".
    _client.SendPrivateMessage(userName, _battleRequest + TargetRoom + "|" + arenaId);
  }

  public void RequestLeagueBattle(string userName, int arenaId)
  {
    ClearRequests();
    Debug.Log("Requesting battle with " + userName);
    BattleTarget = userName;
    WasInvited = false;
    TargetRoom = PlayerSaveDataManager.Instance.NetworkUserName + "#" + (int)(UnityEngine.Random.value * 100000);
    // League requests add the base64 profile and the league slot id as fields 2 and 3.
    // OnPrivateMessage reads them as contents[2] and contents[3].
    _client.SendPrivateMessage(userName, _leagueBattleRequest + TargetRoom + "|" + arenaId + "|" + PlayerSaveDataManager.Instance.PlayerProfile.GetBase64Data() + "|" + BattleLeagueDialog.CurrentLeagueSlotId);
  }

  public void NotifyOfLeagueResponse(string userName)
  {
    _client.SendPrivateMessage(userName, _leagueResponse);
  }

  public void NotifyOfLeagueInvite(string userName)
  {
    _client.SendPrivateMessage(userName, _leagueInvite);
  }

  public void RequestSync(string userName)
  {
    Debug.Log("Requesting sync for " + userName);
    _client.SendPrivateMessage(userName, _syncFriends);
  }

  /// <summary>
  /// Sends a reject only while a target is set, then clears it, so a repeated call sends nothing.
  /// </summary>
  public void RefuseRequest()
  {
    if (BattleTarget != null)
    {
      Debug.Log("Rejecting battle request.");
      _client.SendPrivateMessage(BattleTarget, _battleReject);
      ClearRequests();
    }
  }

  /// <summary>
  /// WasInvited, BattleTargetProfile and BattleTargetSlot keep their old values.
  /// </summary>
  public void ClearRequests()
  {
    BattleTarget = null;
    TargetRoom = null;
    TargetArena = null;
  }

  /// <summary>
  /// Collects opponents from league slots 0 to 2 and confirmed friends, skipping the player's own
  /// name and names already registered. A name found in both sources is added twice. Names are
  /// recorded only if AddFriends succeeds, so after a failure the next call tries them again.
  /// </summary>
  public void SyncFriends()
  {
    List<string> newFriends = new List<string>();
    string myUser = PlayerSaveDataManager.Instance.NetworkUserName;

    for (int i = 0; i < 3; i++)
    {
      LeagueSlot leagueSlot = PlayerSaveDataManager.Instance.LoadLeagueSlot(i);

      foreach (LeaguePlayer player in leagueSlot.Players)
      {
        string friendUserName = player.Player.BuildUserName();        
        if (friendUserName != myUser && !_registeredFriends.Contains(friendUserName))
        {          
          newFriends.Add(friendUserName);
        }
      }
    }

    foreach (Friend friend in PlayerSaveDataManager.Instance.Friends)
    {
      if (friend.State == FriendState.CONFIRMED && !_registeredFriends.Contains(friend.UserName))
      {
        newFriends.Add(friend.UserName);
      }
    }

    if (newFriends.Count > 0)
    {
      if (_client.AddFriends(newFriends.ToArray()))
      {
        foreach (string friend in newFriends)
        {
          _registeredFriends.Add(friend);
        }
        Debug.Log("Registered friends: " + string.Join(", ", newFriends.ToArray()));
      }
      else
      {
        Debug.Log("Failed to register friends!");
      }
    }
  }

  /// <summary>
  /// The player's own name returns the locally chosen status rather than a server report. Users
  /// never reported default to Offline.
  /// </summary>
  public FriendStatus GetFriendStatus(string userName)
  {
    if (userName == _myName)
    {
      return _myStatus;
    }
    int status;
    if (_friendStatus.TryGetValue(userName, out status))
    {
      return (FriendStatus)status;
    }
    return FriendStatus.Offline;
  }

  /// <summary>
  /// Invisible is treated the same as Offline.
  /// </summary>
  public bool IsFriendOnline(string userName)
  {
    switch (GetFriendStatus(userName))
    {
      case FriendStatus.Offline:
      case FriendStatus.Invisible:
        return false;
      default:
        return true;
    }
  }

  /// <summary>
  /// The status is always stored but is sent only while Online. OnConnected sends the stored value
  /// on every connect.
  /// </summary>
  public void SetCurrentStatus(FriendStatus status)
  {
    _myStatus = status;
    if (CurrentState == State.Online)
    {
      _client.SetOnlineStatus((int)_myStatus);
    }
  }

  void OnApplicationQuit()
  {
    _client.Disconnect();
  }

  void IChatClientListener.DebugReturn(DebugLevel level, string message)
  {
    Debug.Log(level + ": " + message);
  }

  /// <summary>
  /// Clearing the registered set makes SyncFriends re-add every friend after the next connect.
  /// </summary>
  void IChatClientListener.OnDisconnected()
  {
    SetState(State.Offline);    
    _registeredFriends.Clear();
    Debug.Log("Disconnected from Chat");
    if (_instantRetry)
    {
      _instantRetry = false;
      Connect();
    }
  }

  void IChatClientListener.OnConnected()
  {
    // Re-arms the single immediate reconnect for the next drop.
    _instantRetry = true;
    SetState(State.Online);
    Debug.Log("Connected to Chat");
    SyncFriends();
    _client.SetOnlineStatus((int)this._myStatus);
  }

  void IChatClientListener.OnChatStateChange(ChatState state)
  {

  }

  void IChatClientListener.OnGetMessages(string channelName, string[] senders, object[] messages)
  {

  }

  void IChatClientListener.OnPrivateMessage(string sender, object message, string channelName)
  {
    // Payloads that are not strings are ignored.
    string typedMsg = message as string;
    if (typedMsg == null)
    {
      return;
    }

    if (typedMsg.StartsWith(_battleRequest) || typedMsg.StartsWith(_leagueBattleRequest))
    {
      // A request from the player's own user name skips this block. It then matches none of the
      // whole-message codes below, so it is dropped.
      if (sender != PlayerSaveDataManager.Instance.NetworkUserName)
      {
        // Dropping the code character leaves "room|arena|...". contents[0] always exists, even
        // when empty. The room and arena become the target only once the request is accepted.
        string[] contents = typedMsg.Substring(1).Split('|');        
        string targetRoom = contents[0];

        int arenaId;
        int? targetArena;
        if (contents.Length > 1 && int.TryParse(contents[1], out arenaId))
        {
          targetArena = arenaId;
        }
        else
        {
          targetArena = null;
        }

        if (typedMsg.StartsWith(_leagueBattleRequest))
        {
          // While the player is in blade selection as a league challenger, incoming league
          // requests are treated as busy and rejected.
          bool onlyFriends = BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.LEAGUE_CHALLENGER
            && GameStateManager.Instance.GetCurrentState() is BladeSelectState;

          if (this._myStatus == FriendStatus.Online && !onlyFriends)
          {
            int targetSlot;
            // A league request with fewer than four fields or a non-integer slot is dropped
            // without sending a reject.
            if (contents.Length < 4 || !int.TryParse(contents[3], out targetSlot))
            {
              Debug.Log("Malformed league battle request from: " + sender);
              return;
            }
            MatchManager.Instance.SetWBBAOpponentDifficulty(WBBATournamentManager.WBBAOpponentDifficulty.NA);
            BattleTargetProfile = new ProfileInfo();
            BattleTargetProfile.SetBase64Data(contents[2]);
            BattleTargetSlot = targetSlot;
            TargetRoom = targetRoom;
            TargetArena = targetArena;
            WasInvited = true;
            BattleTarget = sender;
            Debug.Log("Battle league request from friend: " + sender);
            DialogManager.Instance.Show("BattleRequestDialog");
          }
          else
          {
            Debug.Log("Reqeuest while busy: " + sender);
            StartCoroutine(DelayedReject(sender));
          }
        }
        else
        {
          // Plain requests are accepted only from users in the saved friend list. The found index
          // is passed to the dialog.
          List<Friend> friends = PlayerSaveDataManager.Instance.Friends;
          int friendId = -1;
          for (int i = 0; i < friends.Count; i++)
          {
            if (friends[i].UserName == sender)
            {
              friendId = i;
              break;
            }
          }
          if (friendId != -1 && this._myStatus == FriendStatus.Online)
          {
            TargetRoom = targetRoom;
            TargetArena = targetArena;
            WasInvited = true;
            BattleTarget = sender;
            Debug.Log("Battle request from friend: " + sender);
            DialogManager.Instance.Show("BattleRequestDialog", null, friendId);
          }
          else
          {
            Debug.Log("Reqeuest from unknown friend: " + sender);
            // Unknown senders are rejected at once, while busy league requests are rejected after
            // a one-second delay.
            _client.SendPrivateMessage(sender, _battleReject);
          }
        }
        return;
      }
    }

    // A reject is acted on only from the current target, so a late reject from an earlier target
    // is ignored.
    if (typedMsg == _battleReject && sender == BattleTarget)
    {
      if (BattleRejected != null)
      {
        BattleRejected(this, EventArgs.Empty);
      }
    }
    else if (typedMsg == _syncFriends && PlayerSaveDataManager.Instance.AcceptsInvites)
    {
      StartCoroutine(DataManager.Instance.UpdateFriendList());
    }    
    else if (typedMsg == _leagueInvite)
    {
      Debug.Log("League invite notification from: " + sender);
      if (OnLeagueInvite != null)
      {
        OnLeagueInvite();
      }
    }
    else if (typedMsg == _leagueResponse)
    {
      Debug.Log("League response notification from: " + sender);
      if (OnLeagueResponse != null)
      {
        OnLeagueResponse();
      }
    }
  }

  /// <summary>
  /// Waits one second of scaled game time, then sends the reject.
  /// </summary>
  IEnumerator DelayedReject(string sender)
  {
    yield return new WaitForSeconds(1.0f);
    _client.SendPrivateMessage(sender, _battleReject);
  }

  void IChatClientListener.OnSubscribed(string[] channels, bool[] results)
  {

  }

  void IChatClientListener.OnUnsubscribed(string[] channels)
  {

  }

  void IChatClientListener.OnStatusUpdate(string user, int status, bool gotMessage, object message)
  {
    // Every update raises FriendStatusChanged, even when the status has not changed.
    _friendStatus[user] = status;
    if (FriendStatusChanged != null)
    {
      FriendStatusChanged(this, EventArgs.Empty);
    }
    Debug.Log(user + ": " + "new status of " + (FriendStatus)status);
  }

  /// <summary>
  /// Lets listeners refresh from the stored statuses without a new server report.
  /// </summary>
  public void ForceStatusChange()
  {
    if (FriendStatusChanged != null)
    {
      FriendStatusChanged(this, EventArgs.Empty);
    }
  }
}
