// Stands in for PUN classic's Room (global namespace): a room of the Photon cloud. The cloud is this
// process, so one Room object serves the server and every player in it: the local client (the one
// PhotonNetwork session of the process) and the remote actors a test adds (PhotonRemoteActor).
using System.Collections.Generic;

public class Room
{
    internal readonly bool mIsVisible;
    internal readonly byte mMaxPlayers;
    internal readonly List<PhotonRemoteActor> mRemoteActors = new List<PhotonRemoteActor>();
    /// <summary>Actor number of the local client in this room, or 0 while it is not in it.</summary>
    internal int mLocalActorNumber;
    private int mNextActorNumber = 1;

    internal Room(string name, bool isVisible, byte maxPlayers)
    {
        Name = name;
        mIsVisible = isVisible;
        mMaxPlayers = maxPlayers;
    }

    public string Name { get; private set; }

    public int PlayerCount
    {
        get { return mRemoteActors.Count + (mLocalActorNumber != 0 ? 1 : 0); }
    }

    internal bool IsFull
    {
        get { return mMaxPlayers != 0 && PlayerCount >= mMaxPlayers; }
    }

    internal int NextActorNumber()
    {
        return mNextActorNumber++;
    }

    /// <summary>Delivers an event to every actor in the room but its sender.</summary>
    internal void SendToOthers(int senderActorNumber, byte eventCode, object content)
    {
        foreach (PhotonRemoteActor actor in mRemoteActors.ToArray())
        {
            if (actor.ActorNumber != senderActorNumber)
            {
                actor.Receive(eventCode, Copy(content), senderActorNumber);
            }
        }

        if (mLocalActorNumber != 0 && mLocalActorNumber != senderActorNumber)
        {
            PhotonNetwork.ReceiveEvent(eventCode, Copy(content), senderActorNumber);
        }
    }

    /// <summary>
    /// The receiver gets its own copy of a byte array, as it would after the trip through the
    /// network, so neither side sees the other's later writes.
    /// </summary>
    private static object Copy(object content)
    {
        byte[] bytes = content as byte[];
        return bytes != null ? (object)(byte[])bytes.Clone() : content;
    }
}
