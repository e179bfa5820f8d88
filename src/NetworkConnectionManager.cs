/*
 * Runs a two-player Photon session from one lazily created instance and drives the game's
 * networked message, variable and random managers. Initialize hooks Photon callbacks to private
 * handlers and registers the sync and heartbeat messages. JoinRandomGame, HostFriendGame or
 * JoinFriendGame then set the role flags and connect, and the lobby and room callbacks carry
 * matchmaking forward from those flags. Update must be called every frame: it pumps the managers,
 * times out a silent opponent, sends client heartbeats, and ends the session when the opponent
 * leaves mid-battle. Any connection loss clears queued messages and calls the registered delegate.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;

public class NetworkConnectionManager
{
    public delegate void ConnectionLostDelegate();
    public const int kMaxMessageSize = 1024;
    /// <summary>
    /// Update disconnects once more than 150 frames pass with an opponent present and no heartbeat.
    /// That is three full heartbeat intervals of 50 frames, so one late heartbeat does not end the
    /// session.
    /// </summary>
    private const int kMaxFramesWithoutHeartBeat = 150;
    /// <summary>
    /// The client sends a heartbeat every 50th Update call while IsClient holds.
    /// </summary>
    private const int kHeartBeatInterval = 50;

    /// <summary>
    /// Counted up once per Update. SyncPlayers sets it to 0, and the sync message sets it negative
    /// on the client, so the client's count reaches 0 a fixed number of frames after the server's.
    /// </summary>
    private int mFrameNumber;
    private ConnectionLostDelegate mConnectionLostDelegate = null;

    // heartbeat stuff
    private int mFramesSinceHeartBeatRecieved;
    private int mFramesSinceHeartBeatSent;

    // networking stuff
    private bool mIsServer;
    private byte[] mMessageBuffer;

    private NetworkPhotonCallbackHandler mCallbackHandlerObject;
    private enum PhotonState
    {
        InActive,
        ConnectingToMasterServer,
        ConnectedToMasterServer,
        CreatingRoom,
        InRoom,
        Disconnecting
    };    
    private bool mJoinedRoom;
    private bool mRandomGame;
    /// <summary>
    /// True from ConnectToPhoton until Disconnect, Disconnected or ConnectionFailed. While it is
    /// false, GetNumberActiveConnections returns 0, and so every role query returns false.
    /// </summary>
    private bool mConnected;
    /// <summary>
    /// Set once a second player is in the room. Update then treats a drop in the player count as
    /// the end of the battle.
    /// </summary>
    private bool mInBattle;
    private string mRoomName;


    /// <summary>
    /// Debug builds use the demo id unless the ForceLiveServer tuning value is set; release builds
    /// always use the live id.
    /// </summary>
    public static string AppId
    {
        // algorithm for choosing what app id to use 
        get
        {
            if (Debug.isDebugBuild && !GameTuningValues.Instance.ForceLiveServer)
                return "YOUR_PHOTON_DEMO_APP_ID"; // Photon DEMO App ID
            else
                return "YOUR_PHOTON_LIVE_APP_ID"; // Photon LIVE App ID
        }
    }

    /// <summary>
    /// Created on first access. The constructor does nothing, so Initialize must still be called
    /// once before any connection call.
    /// </summary>
    public static NetworkConnectionManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new NetworkConnectionManager();

            return s_Instance;
        }
    }
    private static NetworkConnectionManager s_Instance;

    public NetworkConnectionManager()
    {
    }

    /// <summary>
    /// Each call creates another callback GameObject and adds another HandleEvent subscription, so
    /// call it once. Both the random-join failure and the named-join failure go to RoomJoinFailed,
    /// which chooses its behaviour from mRandomGame.
    /// </summary>
    public void Initialize()
    {
        mMessageBuffer = new byte[kMaxMessageSize];

        GameObject gameObject = new GameObject("PunCallbackHandler");
        mCallbackHandlerObject = gameObject.AddComponent<NetworkPhotonCallbackHandler>();
        mCallbackHandlerObject.mJoinedLobbyDelegate = JoinedLobby;
        mCallbackHandlerObject.mRoomCreatedDelegate = RoomCreated;
        mCallbackHandlerObject.mDisconnectedDelegate = Disconnected;
        mCallbackHandlerObject.mPhotonRandomJoinFailed = RoomJoinFailed;
        mCallbackHandlerObject.mJoinedRoom = RoomJoined;
        mCallbackHandlerObject.mJoinFailed = RoomJoinFailed;
        mCallbackHandlerObject.mConnectionFailed = ConnectionFailed;

        PhotonNetwork.OnEventCall += this.HandleEvent;

        NetworkMessageManager.Instance.Initialize();
        NetworkedRandom.Instance.Initialize();
        NetworkVariableManager.Instance.Initialize();
        // Ids -1000 and -2000 are the sync and heartbeat messages. The heartbeat also gets
        // RelayHeartBeatMessage as its validation delegate, which handles the server side.
        NetworkMessageManager.Instance.RegisterMessageHandler(-1000, new SyncPlayersMessage(), new NetworkMessageBase.MessageHandlerDelegate(HandleSyncPlayersMessage), null);
        NetworkMessageManager.Instance.RegisterMessageHandler(-2000, new GenericIntMessage(), new NetworkMessageBase.MessageHandlerDelegate(HandleHeartBeatMessage), new NetworkMessageBase.MessageValidationDelegate(RelayHeartBeatMessage) );
    }

    public void SetConnectionLostDelegate(ConnectionLostDelegate connLostDelegate)
    {
        mConnectionLostDelegate = connLostDelegate;
    }

    private void ConnectToPhoton()
    {
        // Cleared so that a battle flag left from an earlier session cannot make Update disconnect
        // the new one.
        mInBattle = false;
        // Set from the start, so a Disconnect before the lobby answers still ends the session.
        mConnected = true;
        
        PhotonNetwork.AuthValues = PlayerSaveDataManager.Instance.AuthValues;
        PhotonNetwork.ConnectUsingSettings("1.0", AppId);               
    }

    /// <summary>
    /// For a random game, this peer becomes server and creates an unnamed two-player room. For a
    /// friend game, the failed named join refuses the chat request and disconnects.
    /// </summary>
    private void RoomJoinFailed()
    {
        if (mRandomGame)
        {
            // didn't find random room, make new instead
            Debug.Log("Photon: Creating Random Room");
            mIsServer = true;
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.MaxPlayers = 2;
            PhotonNetwork.CreateRoom(null, roomOptions, null);
        }
        else
        {
            // room was full
            ChatServer.Instance.RefuseRequest();            
            Disconnect();
        }        
    }

    /// <summary>
    /// Acts on the flags set by the public entry calls. A random game joins any room as a
    /// non-server. A friend host creates a hidden two-player room under mRoomName. A friend guest
    /// joins that name.
    /// </summary>
    private void JoinedLobby()
    {
        ChatServer.Instance.SetCurrentStatus(FriendStatus.InMultiplayer);

        Debug.Log("Photon: Joined lobby");
        mConnected = true;

        if (mRandomGame)
        {
            // try to find a random room
            Debug.Log("Photon: Trying Random Room");
            mIsServer = false;
            PhotonNetwork.JoinRandomRoom();
        }
        else
        {
            if (mIsServer)
            {
                // try to find a friend room
                Debug.Log("Photon: Creating Friend Room");
                mIsServer = true;
                RoomOptions roomOptions = new RoomOptions();
                roomOptions.IsVisible = false;
                roomOptions.MaxPlayers = 2;
                PhotonNetwork.CreateRoom(mRoomName, roomOptions, null);
            }
            else
            {
                // try to join a friend room
                PhotonNetwork.JoinRoom(mRoomName);
            }
        }        
    } 

    /// <summary>
    /// A non-server that finds itself alone in the room (PlayerCount 1) takes the server role.
    /// mJoinedRoom is set on every path, so the role queries work once an opponent arrives.
    /// </summary>
    private void RoomJoined()
    {        
        if (mIsServer)
        {
            Debug.Log("Photon: Waiting For Opponent");
        }
        else
        {
            if (PhotonNetwork.room.PlayerCount <= 1)
            {
                mIsServer = true;
                Debug.Log("Photon: Joined Empty Room");
            }
            else
            {
                Debug.Log("Photon: Joined Room");
            }
        }        
        mJoinedRoom = true;
    }

    /// <summary>
    /// mConnected is cleared before HandleConnectionLost, so code run by the loss delegate already
    /// sees zero connections.
    /// </summary>
    private void ConnectionFailed(DisconnectCause cause)
    {
        ChatServer.Instance.RefuseRequest();        

        Debug.Log("Photon: Connection Failed, " + cause.ToString());
        mConnected = false;
        ChatServer.Instance.SetCurrentStatus(FriendStatus.Online);

        HandleConnectionLost();
    }

    private void RoomCreated()
    {
        if (mIsServer)
        {
            Debug.Log("Photon: Created Room");
        }
    }

    /// <summary>
    /// Photon calls this for every disconnect, including those started by Disconnect, so the loss
    /// delegate also fires when a session is ended on purpose.
    /// </summary>
    private void Disconnected()
    {
        mInBattle = false;
        mConnected = false;
        ChatServer.Instance.SetCurrentStatus(FriendStatus.Online);

        HandleConnectionLost();
    }

    /// <summary>
    /// Code 1 is reliable and any other code is unreliable, matching the codes SendMessage raises.
    /// The payload is cast to byte[], and senderId is not used.
    /// </summary>
    private void HandleEvent(byte eventCode, object data, int senderId)
    {
        byte[] receieveBuffer = (byte[])data;

        if (eventCode == 1)
        {
            // reliable message
            HandleRecievedMessage(receieveBuffer, receieveBuffer.Length, true);
        }
        else
        {
            // unreliable message
            HandleRecievedMessage(receieveBuffer, receieveBuffer.Length, false);
        }
    }

    /// <summary>
    /// mIsServer is decided later, by JoinedLobby and, if no room is found, by RoomJoinFailed.
    /// </summary>
    public void JoinRandomGame()
    {
        mJoinedRoom = false;
        mRandomGame = true;
        mRoomName = null;
        ConnectToPhoton();
    }

    public void HostFriendGame(string roomName)
    {
        Debug.Log("Photon: Creating room " + roomName);
        mRandomGame = false;
        // Set before connecting so that JoinedLobby creates the named room instead of joining it.
        mIsServer = true;
        mRoomName = roomName;
        ConnectToPhoton();
    }

    
    public void JoinFriendGame(string roomName)
    {        
        Debug.Log("Photon: Joining room " + roomName);
        mRandomGame = false;
        mIsServer = false;
        mRoomName = roomName;
        ConnectToPhoton();
    }
    

    public bool IsConnectedToNetwork()
    {
        // Checks the address of the Unity NetworkManager singleton, not any Photon state.
        return GetIPAddress() != "0.0.0.0";
    }
    
    public void Disconnect()
    {
        // The guard makes repeat calls do nothing. The flags are cleared before
        // PhotonNetwork.Disconnect, so the checks in Update do not call it again.
        if (mConnected)
        {
            ChatServer.Instance.SetCurrentStatus(FriendStatus.Online);

            Debug.Log("Photon: Disconnecting");
            mInBattle = false;
            mConnected = false;            
            PhotonNetwork.Disconnect();
        }
    }

    public void Update(float dTime)
    {
        NetworkMessageManager.Instance.Update(dTime);

        mFrameNumber++;
        mFramesSinceHeartBeatRecieved++;
        // The count starts once an opponent is there; past the limit the connection counts as lost.
        if (GetNumberActiveConnections() == 0)
        {
            mFramesSinceHeartBeatRecieved = 0;
        }
        else if (mFramesSinceHeartBeatRecieved > kMaxFramesWithoutHeartBeat)
        {
            Debug.Log("Photon: No heartbeat");
            Disconnect();
        }

        NetworkVariableManager.Instance.Update(dTime);

        // Only the client starts heartbeats. The server resets its own counter when it receives
        // them, in RelayHeartBeatMessage.
        if (IsClient())
        {
            mFramesSinceHeartBeatSent++;

            if (mFramesSinceHeartBeatSent >= kHeartBeatInterval)
            {
                // Carries the client's frame number and is sent reliably.
                NetworkMessageManager.Instance.SendMessage(-2000, new GenericIntMessage(mFrameNumber), true);
                mFramesSinceHeartBeatSent = 0;
            }
        }        

        // Once two players are in the room, the battle begins. If the room is later gone or down
        // to one player while still connected, the opponent has left, and the session is ended.
        if (PhotonNetwork.room != null && mConnected && PhotonNetwork.room.PlayerCount >= 2)
        {
            mInBattle = true;
        }
        else if (mInBattle && mConnected)
        {
            Disconnect();
        }
    }

    /// <summary>
    /// Needs an opponent as well as the server flag, so a host alone in its room returns false.
    /// </summary>
    public bool IsServer()
    {
        return GetNumberActiveConnections() > 0 && mJoinedRoom && mIsServer;
    }

    public bool IsRandom()
    {
        return mRandomGame;
    }

    public bool IsClient()
    {
        return GetNumberActiveConnections() > 0 && mJoinedRoom && !mIsServer;
    }

    public bool IsMultiplayer()
    {
        return GetNumberActiveConnections() > 0;
    }

    public String GetIPAddress()
    {
        return NetworkManager.singleton.networkAddress;
    }


    /// <summary>
    /// The room's player count minus this peer; for example, 2 players give 1. It is 0 outside a
    /// room or when not connected.
    /// </summary>
    public int GetNumberActiveConnections()
    {
        if (PhotonNetwork.room != null && mConnected)
            return PhotonNetwork.room.PlayerCount - 1;
        else
            return 0;
    }

    /// <summary>
    /// Copies the first dataSize bytes into an exact-size array, so the caller may reuse its
    /// buffer. Reliable data goes as event 1 and unreliable data as event 2, matching HandleEvent.
    /// </summary>
    public void SendMessage(byte[] data, int dataSize, bool reliable)
    {
        byte[] sendBuffer = new byte[dataSize];
        Array.Copy(data, 0, sendBuffer, 0, dataSize);

        if (reliable)
        {
            PhotonNetwork.RaiseEvent(1, sendBuffer, reliable, null);
        }
        else
        {
            PhotonNetwork.RaiseEvent(2, sendBuffer, reliable, null);
        }
    }

    /// <summary>
    /// The server resets its frame count and variables, then seeds the shared random generator with
    /// the room name, which both peers share, and sends a frame delay of 10. Without an opponent,
    /// or on a client, only the local reset happens.
    /// </summary>
    public void SyncPlayers()
    {
        if (IsServer() && GetNumberActiveConnections() > 0)
        {
            mFrameNumber = 0;
            NetworkVariableManager.Instance.ResetAndSync();
            NetworkedRandom.Instance.Seed(PhotonNetwork.room.Name);
            NetworkMessageManager.Instance.SendMessage(-1000, new SyncPlayersMessage(10), true, 0);
        }
        else
        {
            mFrameNumber = 0;
            NetworkVariableManager.Instance.ResetAndSync();
        }
    }

    public float GetAveragePing()
    {
        return 0.05f;
    }

    public int FrameNumber()
    {
        return mFrameNumber;
    }

    private void HandleRecievedMessage(byte[] data, int dataSize, bool reliable)
    {
        NetworkMessageManager.Instance.HandleRecievedMessage(data, dataSize, reliable);
    }

    /// <summary>
    /// Queued messages are cleared before the delegate runs, so the listener starts from an empty
    /// queue.
    /// </summary>
    private void HandleConnectionLost()
    {
        NetworkMessageManager.Instance.ClearMessages();

        if (mConnectionLostDelegate != null)
        {
            mConnectionLostDelegate();
        }
    }



    //
    // 	MESSAGE HANDLING
    //

    private void HandleSyncPlayersMessage(NetworkMessageBase message)
    {
        // For example, a frame delay of 10 sets the client's frame to -10, and it reaches 0 ten
        // Updates later. The generator is seeded from the same room name the server used.
        if (!IsServer())
        {
            SyncPlayersMessage syncPlayersMessage = (SyncPlayersMessage)message;
            mFrameNumber = -syncPlayersMessage.mFrameDelay;
            NetworkVariableManager.Instance.ResetAndSync();
            NetworkedRandom.Instance.Seed(PhotonNetwork.room.Name);
        }
    }

    private void HandleHeartBeatMessage(NetworkMessageBase message)
    {
        // Only the arrival of the heartbeat matters on the client; its value is not read.
        if (!IsServer() && GetNumberActiveConnections() > 0)
        {
            GenericIntMessage heartBeatMessage = (GenericIntMessage)message;
            mFramesSinceHeartBeatRecieved = 0;
        }
    }

    /// <summary>
    /// On the server, the heartbeat's value is replaced with the server's frame number, the timeout
    /// counter is reset, and true is returned. Everywhere else it returns false.
    /// </summary>
    private bool RelayHeartBeatMessage(NetworkMessageBase message)
    {
        if (IsServer() && GetNumberActiveConnections() > 0)
        {
            GenericIntMessage heartBeatMessage = (GenericIntMessage)message;

            heartBeatMessage.mValue = mFrameNumber;        // server ignores the heartbeat value
            mFramesSinceHeartBeatRecieved = 0;
            return true;
        }
        else
        {
            return false;
        }
    }

}
