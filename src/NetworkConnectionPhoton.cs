/*
 * Implements the connection base over Photon with a small state machine. mState tracks progress
 * through connecting, the lobby, room creation, the room and disconnecting. mNextState holds a
 * room-creation or disconnect request made before Photon is ready, and the next lobby or room
 * callback carries it out. StartServer or StartClient connect only from InActive;
 * StartServerBroadcast then tries a random room and creates a two-player room if none is found.
 * Events 1 and 2 go to the base message delegate, and a disconnect resets both states and calls
 * the connection-lost delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NetworkConnectionPhoton : NetworkConnectionBase
{
    private enum PhotonState
    {
        InActive,
        ConnectingToMasterServer,
        ConnectedToMasterServer,
        CreatingRoom,
        InRoom,
        Disconnecting
    };
    
    private NetworkPhotonCallbackHandler mCallbackHandlerObject;

    /// <summary>
    /// Where the connection currently is. It returns to InActive only in Disconnected.
    /// </summary>
    private PhotonState mState;
    /// <summary>
    /// A deferred request: CreatingRoom or Disconnecting, or InActive when nothing is pending.
    /// </summary>
    private PhotonState mNextState;
    private string mBroadcastData;
    private bool mJoinedRoom;

    public NetworkConnectionPhoton()
    {
    }

    /// <summary>
    /// Hooks the Photon callbacks to the handlers below and starts both states at InActive. Only
    /// the random-join failure is hooked up.
    /// </summary>
    override public void Initialize(HandleRecievedMessageDelegate handleMessageDelegate, HandleConnectionLostDelegate handleConnectionLostDelegate)
    {
        base.Initialize(handleMessageDelegate, handleConnectionLostDelegate);

        GameObject gameObject = new GameObject("PunCallbackHandler");
        mCallbackHandlerObject = gameObject.AddComponent<NetworkPhotonCallbackHandler>();
        mCallbackHandlerObject.mJoinedLobbyDelegate = JoinedLobby;
        mCallbackHandlerObject.mRoomCreatedDelegate = RoomCreated;
        mCallbackHandlerObject.mDisconnectedDelegate = Disconnected;
        mCallbackHandlerObject.mPhotonRandomJoinFailed = JoinRandomRoomFailed;
        mCallbackHandlerObject.mJoinedRoom = RoomJoined;
        mCallbackHandlerObject.mConnectionFailed = ConnectionFailed;

        PhotonNetwork.OnEventCall += this.HandleEvent;

        mState = PhotonState.InActive;
        mNextState = PhotonState.InActive;

        int nameSuffix = (PlayerSaveDataManager.Instance.NameSuffix & 1023);
        int disconnectNonce = UnityEngine.Random.Range(0, 256);
        int rejoinToken = ((PlayerSaveDataManager.Instance.NameTumbler1 << 25) | (PlayerSaveDataManager.Instance.NameTumbler2 << 18) | (nameSuffix << 8) | (disconnectNonce));
    }

    /// <summary>
    /// Does nothing unless InActive. Only the connection starts here; a room is created when
    /// StartServerBroadcast is called.
    /// </summary>
    override public void StartServer()
    {
        mJoinedRoom = false;
        if (mState == PhotonState.InActive)
        {
            Status = "Connecting to Photon";
            ConnectToPhoton();
        }
    }
    override public void StartClient()
    {
        if (mState == PhotonState.InActive)
        {
            ConnectToPhoton();
            mIsServer = false;
        }
    }

    /// <summary>
    /// The state stays ConnectingToMasterServer until JoinedLobby reports the lobby.
    /// </summary>
    private void ConnectToPhoton()
    {
        mState = PhotonState.ConnectingToMasterServer;
        PhotonNetwork.AuthValues = PlayerSaveDataManager.Instance.AuthValues;
        PhotonNetwork.ConnectUsingSettings("6.1f", null);        
    }

    /// <summary>
    /// When connected or in a room, this disconnects at once. While connecting or creating a room,
    /// the request is stored in mNextState and carried out by JoinedLobby, RoomJoined or
    /// RoomCreated. When already disconnecting or inactive, it does nothing.
    /// </summary>
    override public void Disconnect()
    {
        if (mState == PhotonState.ConnectedToMasterServer || mState == PhotonState.InRoom)
        {
            Status = "Disconnecting";
            PhotonNetwork.Disconnect();
            mState = PhotonState.Disconnecting;
        }   
        else if (mState != PhotonState.Disconnecting && mState != PhotonState.InActive)
        {
            mNextState = PhotonState.Disconnecting;
        }
    } 

    /// <summary>
    /// Copies to an exact-size array; event 1 is reliable and event 2 unreliable, as HandleEvent
    /// expects.
    /// </summary>
    override public void SendData(byte[] data, int dataSize, bool reliable)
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
    /// The argument is used as a room name. The call is ignored unless this peer is in the lobby.
    /// </summary>
    override public void ConnectToServer(string ipAddress)
    {
        if (mState == PhotonState.ConnectedToMasterServer)
        {
            PhotonNetwork.JoinRoom(ipAddress);
        }
    }
    /// <summary>
    /// Starts matchmaking now if in the lobby; otherwise the request waits for JoinedLobby.
    /// </summary>
    override public void StartServerBroadcast(string broadcastData)
    {        
        mBroadcastData = broadcastData;

        if (mState == PhotonState.ConnectedToMasterServer)
        {
            mState = PhotonState.CreatingRoom;
            CreateOrJoinRoom();
        }
        else
        {
            mNextState = PhotonState.CreatingRoom;
        }
    }

    override public List<NetworkGameDesc> GetAvailableHosts()
    {
        // Always returns an empty list.
        List<NetworkGameDesc> availableHosts = new List<NetworkGameDesc>();

        return availableHosts;
    }
    override public bool IsClient()
    {
        return GetNumberActiveConnections() > 0 && mJoinedRoom && !mIsServer;
    }
    override public bool IsMultiplayer()
    {
        return GetNumberActiveConnections() > 0;
    }

    /// <summary>
    /// Unlike the manager class, there is no connected flag, so any current room counts.
    /// </summary>
    override public int GetNumberActiveConnections()
    {
        if (PhotonNetwork.room != null)
            return PhotonNetwork.room.PlayerCount - 1;
        else
            return 0;
    }

    /// <summary>
    /// Joins a random room as a client first. If that fails, JoinRandomRoomFailed creates a room
    /// and takes the server role.
    /// </summary>
    private void CreateOrJoinRoom()
    {
        Status = "Trying Random Room";
        mIsServer = false;
        PhotonNetwork.JoinRandomRoom();
    }

    private void JoinRandomRoomFailed()
    {
        // didn't find random room, make new instead
        Status = "Creating New Room";
        mIsServer = true;
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = 2;
        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    /// <summary>
    /// After the state moves to ConnectedToMasterServer, a pending request is carried out and
    /// cleared: either start matchmaking or disconnect.
    /// </summary>
    private void JoinedLobby()
    {
        if (mState == PhotonState.ConnectingToMasterServer)
        {
            mState = PhotonState.ConnectedToMasterServer;
        }
        
        if (mNextState == PhotonState.CreatingRoom)
        {
            mNextState = PhotonState.InActive;
            mState = PhotonState.CreatingRoom;
            CreateOrJoinRoom();
        }
        else if (mNextState == PhotonState.Disconnecting)
        {
            PhotonNetwork.Disconnect();
            mState = PhotonState.Disconnecting;
            mNextState = PhotonState.InActive;
        }
    }

    /// <summary>
    /// A client alone in a random room becomes the server. The server path leaves mState for
    /// RoomCreated to set.
    /// </summary>
    private void RoomJoined()
    {
        if (mIsServer)
        {
            Status = "Waiting For Opponent";
        }
        else
        {
            if (PhotonNetwork.room.PlayerCount <= 1)
            {
                mIsServer = true;
                Status = "Joined Empty Room";
                mState = PhotonState.InRoom;
            }
            else
            {
                Status = "Joined Random Room";
                mState = PhotonState.InRoom;
            }
        }
        mJoinedRoom = true;

        // A disconnect requested while the random join was under way is carried out here.
        if (mNextState == PhotonState.Disconnecting)
        {
            mNextState = PhotonState.InActive;
            Disconnect();
        }
    }

    /// <summary>
    /// Only Status changes here; mState is left as it was.
    /// </summary>
    private void ConnectionFailed(DisconnectCause cause)
    {
        Status = "Connection Failed: " + cause.ToString();
    }

    /// <summary>
    /// The room becomes InRoom only if this peer is the server. A pending disconnect is then
    /// carried out.
    /// </summary>
    private void RoomCreated()
    {
        if (mState == PhotonState.CreatingRoom && mIsServer)
        {
            Status = "Created Room";
            mState = PhotonState.InRoom;
        }

        if (mNextState == PhotonState.Disconnecting)
        {
            PhotonNetwork.Disconnect();
            mState = PhotonState.Disconnecting;
            mNextState = PhotonState.InActive;
        }
    }

    private void Disconnected()
    {
        // Returning to InActive lets StartServer and StartClient run again. A request still
        // pending ends with the session.
        mState = PhotonState.InActive;
        mNextState = PhotonState.InActive;

        if (mHandleConnectionLostDelegate != null)
        {
            mHandleConnectionLostDelegate();
        }
    }

    /// <summary>
    /// Code 1 is reliable and any other code unreliable. The payload is cast to byte[], and
    /// senderId is not used.
    /// </summary>
    private void HandleEvent(byte eventCode, object data, int senderId)
    {
        byte[] receieveBuffer = (byte[])data;

        if (eventCode == 1)
        {
            // reliable message
            mHandleMessageDelegate(receieveBuffer, receieveBuffer.Length, true);
        }
        else
        {
            // unreliable message
            mHandleMessageDelegate(receieveBuffer, receieveBuffer.Length, false);
        }
    }
}
