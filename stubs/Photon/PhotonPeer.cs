// Stands in for ExitGames.Client.Photon.PhotonPeer, the Photon client library's link to a server.
// The servers of this stand-in live in the same process, so the link is a queue: what a server sends
// waits in it until the client services the peer, as the real peer keeps incoming commands until they
// are dispatched.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class PhotonPeer
    {
        private readonly Queue<Action> mIncoming = new Queue<Action>();

        /// <summary>Queues what the server sent; it is dispatched by the next Service.</summary>
        internal void Receive(Action dispatch)
        {
            mIncoming.Enqueue(dispatch);
        }

        /// <summary>
        /// Dispatches what had arrived when the call began. What those dispatches send is answered on
        /// a later Service, a round trip later, as with a real server.
        /// </summary>
        internal void Service()
        {
            int count = mIncoming.Count;
            for (int i = 0; i < count && mIncoming.Count > 0; i++)
            {
                mIncoming.Dequeue()();
            }
        }
    }
}
