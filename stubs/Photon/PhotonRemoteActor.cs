// A test hook of this stand-in, with no PUN counterpart: a player of another process, simulated in
// this one. A test adds it to a room of the in-process Photon cloud and raises events as it, to drive
// the game's receive path; the events the room sends it are kept in ReceivedEvents.
using System.Collections.Generic;

public class PhotonRemoteActor
{
    /// <summary>One event as the actor received it.</summary>
    public class ReceivedEvent
    {
        public byte Code;
        public object Content;
        public int SenderId;
    }

    private readonly List<ReceivedEvent> mReceivedEvents = new List<ReceivedEvent>();

    private PhotonRemoteActor(Room room)
    {
        Room = room;
        ActorNumber = room.NextActorNumber();
    }

    public int ActorNumber { get; private set; }

    /// <summary>The room the actor is in, or null once it has left.</summary>
    public Room Room { get; private set; }

    public List<ReceivedEvent> ReceivedEvents
    {
        get { return mReceivedEvents; }
    }

    /// <summary>
    /// Joins the named room, or creates it (for two players) when there is none: visible unless
    /// isVisible is false, as a hosted friend room, which JoinRandomRoom never picks. Returns null
    /// when the room is full.
    /// </summary>
    public static PhotonRemoteActor Join(string roomName, bool isVisible = true)
    {
        Room room = PhotonNetwork.FindRoom(roomName);
        if (room == null)
        {
            room = PhotonNetwork.AddRoom(roomName, isVisible, 2);
        }
        else if (room.IsFull)
        {
            return null;
        }

        PhotonRemoteActor actor = new PhotonRemoteActor(room);
        room.mRemoteActors.Add(actor);
        return actor;
    }

    /// <summary>Sends an event to the other actors in the room, never back to this one.</summary>
    public bool RaiseEvent(byte eventCode, object eventContent)
    {
        if (Room == null)
        {
            return false;
        }

        Room.SendToOthers(ActorNumber, eventCode, eventContent);
        return true;
    }

    /// <summary>
    /// Leaves the room: the others see the player count drop, and the room closes once empty.
    /// </summary>
    public void Leave()
    {
        if (Room == null)
        {
            return;
        }

        Room.mRemoteActors.Remove(this);
        PhotonNetwork.CloseIfEmpty(Room);
        Room = null;
    }

    internal void Receive(byte eventCode, object content, int senderId)
    {
        mReceivedEvents.Add(new ReceivedEvent { Code = eventCode, Content = content, SenderId = senderId });
    }
}
