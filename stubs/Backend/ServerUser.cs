// Stands in for the game's own server (the backend DataManager talks to): one account it holds,
// with the player's profile, the friend-request setting, the friend list and the last save backup.
using System;
using System.Collections.Generic;

namespace Backend
{
    /// <summary>One account on the server, known by its network user name ("packed#suffix").</summary>
    public class ServerUser
    {
        public ServerUser(string userName)
        {
            UserName = userName;
            Friends = new Dictionary<string, ServerFriend>();
        }

        public string UserName { get; private set; }

        /// <summary>The player's profile record as the client sends it (base64), handed back unchanged to others.</summary>
        public string Profile { get; set; }

        /// <summary>False refuses new friend requests.</summary>
        public bool AcceptsInvites { get; set; }

        /// <summary>This user's side of each friendship, by the other user's name.</summary>
        public Dictionary<string, ServerFriend> Friends { get; private set; }

        /// <summary>The login token and the account transfer code handed out at registration.</summary>
        public string Token { get; set; }
        public string TransferCode { get; set; }

        /// <summary>The last save backup uploaded, or null.</summary>
        public byte[] SaveBackup { get; set; }
    }

    public enum ServerFriendState
    {
        /// <summary>This user asked the other and waits for an answer.</summary>
        Requested,
        /// <summary>The other user asked this one.</summary>
        Incoming,
        Confirmed
    }

    /// <summary>One user's view of a friendship: whom, in what state, and the nickname this user gave.</summary>
    public class ServerFriend
    {
        public string UserName { get; set; }
        public string Nickname { get; set; }
        public ServerFriendState State { get; set; }
        /// <summary>When the request was made (UTC); pending requests lapse after GameServer.FriendRequestLifetime.</summary>
        public DateTime RequestTime { get; set; }
    }
}
