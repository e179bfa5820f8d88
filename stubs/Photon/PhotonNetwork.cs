// Stands in for PUN classic's PhotonNetwork (global namespace): the one session of this process with
// the Photon cloud. The cloud is in the process too: its rooms are kept in a table here, connecting
// always succeeds, and each answer of the cloud reaches the client on a later frame, dispatched by
// PhotonHandler as in PUN, which calls the callbacks of every enabled Photon.PunBehaviour.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    // Photon's error codes for failed room operations.
    private const short kGameIdAlreadyExists = 32766;
    private const short kGameFull = 32765;
    private const short kGameDoesNotExist = 32758;
    private const short kNoRandomMatchFound = 32760;

    private enum ClientState
    {
        Disconnected,
        Connecting,
        JoinedLobby,
        Joining,
        Joined,
        Disconnecting
    }

    private static readonly Dictionary<string, Room> s_Rooms = new Dictionary<string, Room>();
    private static readonly PhotonPeer s_Peer = new PhotonPeer();
    private static ClientState s_State = ClientState.Disconnected;
    private static PhotonHandler s_Handler;

    /// <summary>Called for each event another actor of the room raised.</summary>
    public static EventCallback OnEventCall;

    public static AuthenticationValues AuthValues { get; set; }

    /// <summary>The room the client is in, or null.</summary>
    public static Room room { get; private set; }

    /// <summary>
    /// Connects to the cloud and joins its lobby; OnJoinedLobby follows on a later frame. Fails only
    /// when a session is already running or ending.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion, string appId)
    {
        if (s_State != ClientState.Disconnected)
        {
            Debug.Log("ConnectUsingSettings() failed. Can only connect while disconnected. Current state: " + s_State);
            return false;
        }

        s_State = ClientState.Connecting;
        Send(delegate
        {
            if (s_State == ClientState.Connecting)
            {
                s_State = ClientState.JoinedLobby;
                Photon.PunBehaviour.CallAll(b => b.OnJoinedLobby());
            }
        });
        return true;
    }

    /// <summary>Creates a room and enters it; a null name lets the cloud choose one.</summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!StartJoining())
        {
            return false;
        }

        RoomOptions options = roomOptions ?? new RoomOptions();
        Send(delegate
        {
            if (s_State != ClientState.Joining)
            {
                return;
            }

            string name = roomName ?? Guid.NewGuid().ToString();
            if (s_Rooms.ContainsKey(name))
            {
                s_State = ClientState.JoinedLobby;
                object[] codeAndMsg = new object[] { kGameIdAlreadyExists, "A game with the specified id already exist." };
                Photon.PunBehaviour.CallAll(b => b.OnPhotonCreateRoomFailed(codeAndMsg));
                return;
            }

            Enter(AddRoom(name, options.IsVisible, options.MaxPlayers));
            Photon.PunBehaviour.CallAll(b => b.OnCreatedRoom());
            Photon.PunBehaviour.CallAll(b => b.OnJoinedRoom());
        });
        return true;
    }

    /// <summary>Enters the named room if it exists and has space; otherwise OnPhotonJoinRoomFailed.</summary>
    public static bool JoinRoom(string roomName)
    {
        if (!StartJoining())
        {
            return false;
        }

        Send(delegate
        {
            if (s_State != ClientState.Joining)
            {
                return;
            }

            Room found = FindRoom(roomName);
            if (found == null || found.IsFull)
            {
                s_State = ClientState.JoinedLobby;
                object[] codeAndMsg = found == null
                    ? new object[] { kGameDoesNotExist, "Game does not exist" }
                    : new object[] { kGameFull, "Game full" };
                Photon.PunBehaviour.CallAll(b => b.OnPhotonJoinRoomFailed(codeAndMsg));
                return;
            }

            Enter(found);
            Photon.PunBehaviour.CallAll(b => b.OnJoinedRoom());
        });
        return true;
    }

    /// <summary>Enters a visible room that has space; otherwise OnPhotonRandomJoinFailed.</summary>
    public static bool JoinRandomRoom()
    {
        if (!StartJoining())
        {
            return false;
        }

        Send(delegate
        {
            if (s_State != ClientState.Joining)
            {
                return;
            }

            foreach (Room candidate in s_Rooms.Values)
            {
                if (candidate.mIsVisible && !candidate.IsFull)
                {
                    Enter(candidate);
                    Photon.PunBehaviour.CallAll(b => b.OnJoinedRoom());
                    return;
                }
            }

            s_State = ClientState.JoinedLobby;
            object[] codeAndMsg = new object[] { kNoRandomMatchFound, "No match found" };
            Photon.PunBehaviour.CallAll(b => b.OnPhotonRandomJoinFailed(codeAndMsg));
        });
        return true;
    }

    /// <summary>
    /// Leaves the room at once (the others see the player count drop) and ends the session;
    /// OnDisconnectedFromPhoton follows on a later frame.
    /// </summary>
    public static void Disconnect()
    {
        if (s_State == ClientState.Disconnected || s_State == ClientState.Disconnecting)
        {
            return;
        }

        if (room != null)
        {
            room.mLocalActorNumber = 0;
            CloseIfEmpty(room);
            room = null;
        }

        s_State = ClientState.Disconnecting;
        Send(delegate
        {
            s_State = ClientState.Disconnected;
            Photon.PunBehaviour.CallAll(b => b.OnDisconnectedFromPhoton());
        });
    }

    /// <summary>Sends an event to the other actors of the room, never back to the sender.</summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (room == null)
        {
            Debug.Log("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room");
            return false;
        }

        room.SendToOthers(room.mLocalActorNumber, eventCode, eventContent);
        return true;
    }

    internal static Room FindRoom(string roomName)
    {
        Room found;
        return roomName != null && s_Rooms.TryGetValue(roomName, out found) ? found : null;
    }

    internal static Room AddRoom(string roomName, bool isVisible, byte maxPlayers)
    {
        Room newRoom = new Room(roomName, isVisible, maxPlayers);
        s_Rooms[roomName] = newRoom;
        return newRoom;
    }

    internal static void CloseIfEmpty(Room closing)
    {
        if (closing.PlayerCount == 0)
        {
            s_Rooms.Remove(closing.Name);
        }
    }

    /// <summary>An event from another actor of the room, handed to OnEventCall on a later frame.</summary>
    internal static void ReceiveEvent(byte eventCode, object content, int senderId)
    {
        Send(delegate
        {
            if (OnEventCall != null)
            {
                OnEventCall(eventCode, content, senderId);
            }
        });
    }

    /// <summary>Dispatches what the cloud sent; PhotonHandler calls it once a frame.</summary>
    internal static void Service()
    {
        s_Peer.Service();
    }

    private static bool StartJoining()
    {
        if (s_State != ClientState.JoinedLobby)
        {
            Debug.Log("Operation failed: the client is not in the lobby. Current state: " + s_State);
            return false;
        }

        s_State = ClientState.Joining;
        return true;
    }

    private static void Enter(Room entered)
    {
        entered.mLocalActorNumber = entered.NextActorNumber();
        room = entered;
        s_State = ClientState.Joined;
    }

    /// <summary>Queues an answer of the cloud, making sure a PhotonHandler exists to dispatch it.</summary>
    private static void Send(Action dispatch)
    {
        if (s_Handler == null)
        {
            s_Handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
        }

        s_Peer.Receive(dispatch);
    }
}
