// Stands in for the Photon Chat service itself, in the process: the users it knows, their status,
// who added whom as a friend, and the delivery of private messages (to the target, and echoed back to
// the sender, as the service does). Connected ChatClients get what it sends on their next Service().
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
    internal static class ChatCloud
    {
        private class User
        {
            public int Status;
            public ChatClient Client;
            public ChatRemoteUser Remote;
            /// <summary>The users that added this one as a friend and hear its status changes.</summary>
            public readonly HashSet<string> Watchers = new HashSet<string>();
        }

        /// <summary>The status of a user who is not connected.</summary>
        private const int kOffline = 0;

        private static readonly Dictionary<string, User> s_Users = new Dictionary<string, User>();

        public static void Connect(string userId, ChatClient client)
        {
            Get(userId).Client = client;
        }

        public static void Connect(string userId, ChatRemoteUser remote)
        {
            Get(userId).Remote = remote;
        }

        /// <summary>The user goes offline, and the users who added it hear so.</summary>
        public static void Disconnect(string userId, ChatClient client)
        {
            User user = Get(userId);
            if (user.Client == client)
            {
                user.Client = null;
                SetStatus(userId, kOffline);
            }
        }

        public static void SetStatus(string userId, int status)
        {
            User user = Get(userId);
            user.Status = status;
            foreach (string watcher in user.Watchers)
            {
                User watching = Get(watcher);
                if (watching.Client != null)
                {
                    watching.Client.ReceiveStatusUpdate(userId, status);
                }
            }
        }

        /// <summary>Registers the friends and answers with each one's current status.</summary>
        public static void AddFriends(string userId, string[] friends)
        {
            User user = Get(userId);
            foreach (string friendId in friends)
            {
                User friend = Get(friendId);
                friend.Watchers.Add(userId);
                if (user.Client != null)
                {
                    user.Client.ReceiveStatusUpdate(friendId, friend.Status);
                }
            }
        }

        public static void SendPrivateMessage(string senderId, string targetId, object message)
        {
            string channelName = senderId + ":" + targetId;
            Deliver(Get(targetId), senderId, message, channelName);
            if (targetId != senderId)
            {
                Deliver(Get(senderId), senderId, message, channelName);
            }
        }

        private static void Deliver(User user, string senderId, object message, string channelName)
        {
            if (user.Client != null)
            {
                user.Client.ReceivePrivateMessage(senderId, message, channelName);
            }
            if (user.Remote != null)
            {
                user.Remote.Receive(senderId, message);
            }
        }

        private static User Get(string userId)
        {
            User user;
            if (!s_Users.TryGetValue(userId, out user))
            {
                user = new User();
                user.Status = kOffline;
                s_Users[userId] = user;
            }
            return user;
        }
    }
}
