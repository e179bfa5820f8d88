// Stands in for Photon Chat's ChatClient: one user's connection to the chat, here the in-process
// ChatCloud. Connecting always succeeds. Everything the chat sends back (the connection, friends'
// statuses, private messages and their echoes) reaches the listener from Service(), which the owner
// calls every frame.
namespace ExitGames.Client.Photon.Chat
{
    public class ChatClient
    {
        private readonly IChatClientListener mListener;
        private readonly PhotonPeer mPeer = new PhotonPeer();
        private string mUserId;

        public ChatClient(IChatClientListener listener)
        {
            mListener = listener;
            State = ChatState.Uninitialized;
        }

        public string ChatRegion { get; set; }

        public ChatState State { get; private set; }

        /// <summary>Dispatches what the chat sent since the last call.</summary>
        public void Service()
        {
            mPeer.Service();
        }

        /// <summary>
        /// Connects as authValues.UserId. The client is connected, and OnChatStateChange and OnConnected
        /// are called, on the next Service.
        /// </summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (State != ChatState.Uninitialized && State != ChatState.Disconnected)
            {
                mListener.DebugReturn(DebugLevel.WARNING, "Connect called while already connected or connecting.");
                return false;
            }

            mUserId = authValues != null ? authValues.UserId : null;
            if (string.IsNullOrEmpty(mUserId))
            {
                mListener.DebugReturn(DebugLevel.ERROR, "Connect failed: the authentication values name no UserId.");
                return false;
            }

            State = ChatState.ConnectingToNameServer;
            mPeer.Receive(delegate
            {
                if (State != ChatState.ConnectingToNameServer)
                {
                    return;
                }

                ChatCloud.Connect(mUserId, this);
                State = ChatState.ConnectedToFrontEnd;
                mListener.OnChatStateChange(State);
                mListener.OnConnected();
            });
            return true;
        }

        /// <summary>Goes offline at once; OnDisconnected follows on the next Service.</summary>
        public void Disconnect()
        {
            if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting)
            {
                return;
            }

            ChatCloud.Disconnect(mUserId, this);
            State = ChatState.Disconnecting;
            mPeer.Receive(delegate
            {
                State = ChatState.Disconnected;
                mListener.OnChatStateChange(State);
                mListener.OnDisconnected();
            });
        }

        /// <summary>Sends a message to one user; it is also echoed back to this client.</summary>
        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanSend("SendPrivateMessage"))
            {
                return false;
            }
            if (string.IsNullOrEmpty(target))
            {
                mListener.DebugReturn(DebugLevel.WARNING, "SendPrivateMessage needs a target user.");
                return false;
            }

            ChatCloud.SendPrivateMessage(mUserId, target, message);
            return true;
        }

        /// <summary>Follows these users' status; the chat answers with each one's current status.</summary>
        public bool AddFriends(string[] friends)
        {
            if (!CanSend("AddFriends"))
            {
                return false;
            }
            if (friends == null || friends.Length == 0)
            {
                mListener.DebugReturn(DebugLevel.WARNING, "AddFriends needs at least one friend.");
                return false;
            }

            ChatCloud.AddFriends(mUserId, friends);
            return true;
        }

        /// <summary>Sets this user's status; the users who added it hear of it.</summary>
        public bool SetOnlineStatus(int status)
        {
            if (!CanSend("SetOnlineStatus"))
            {
                return false;
            }

            ChatCloud.SetStatus(mUserId, status);
            return true;
        }

        internal void ReceiveStatusUpdate(string user, int status)
        {
            mPeer.Receive(delegate
            {
                if (State == ChatState.ConnectedToFrontEnd)
                {
                    mListener.OnStatusUpdate(user, status, false, null);
                }
            });
        }

        internal void ReceivePrivateMessage(string sender, object message, string channelName)
        {
            mPeer.Receive(delegate
            {
                if (State == ChatState.ConnectedToFrontEnd)
                {
                    mListener.OnPrivateMessage(sender, message, channelName);
                }
            });
        }

        private bool CanSend(string operation)
        {
            if (State != ChatState.ConnectedToFrontEnd)
            {
                mListener.DebugReturn(DebugLevel.ERROR, operation + " called while not connected to front end server.");
                return false;
            }
            return true;
        }
    }
}
