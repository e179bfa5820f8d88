// A test hook of this stand-in, with no Photon Chat counterpart: a user of another device, simulated
// in this process. A test sets its status and sends private messages as it; the private messages the
// chat delivers to it (echoes of its own included) are kept in PrivateMessages.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
    public class ChatRemoteUser
    {
        /// <summary>One private message as the user received it.</summary>
        public class ReceivedMessage
        {
            public string Sender;
            public object Message;
        }

        private readonly List<ReceivedMessage> mPrivateMessages = new List<ReceivedMessage>();

        /// <summary>Joins the chat as userId; the status stays offline (0) until SetOnlineStatus.</summary>
        public ChatRemoteUser(string userId)
        {
            UserId = userId;
            ChatCloud.Connect(userId, this);
        }

        public string UserId { get; private set; }

        public List<ReceivedMessage> PrivateMessages
        {
            get { return mPrivateMessages; }
        }

        /// <summary>Sets the status the users who added this one see.</summary>
        public void SetOnlineStatus(int status)
        {
            ChatCloud.SetStatus(UserId, status);
        }

        public void SendPrivateMessage(string target, object message)
        {
            ChatCloud.SendPrivateMessage(UserId, target, message);
        }

        internal void Receive(string sender, object message)
        {
            mPrivateMessages.Add(new ReceivedMessage { Sender = sender, Message = message });
        }
    }
}
