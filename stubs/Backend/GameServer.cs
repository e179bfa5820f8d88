// Stands in for the game's own server, which the game's DataManager talks to: an in-memory store
// of users, friends, leagues, scores and save backups for this process. It does what each request
// asks and answers from what it holds; it has no address and nothing leaves the process. A test
// may seed it (add another user, answer a friend request as that user, move a league's end date).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Backend
{
    public enum FriendRequestResult
    {
        NotFound,
        NotAllowed,
        Sent,
        Confirmed
    }

    /// <summary>One simulated battle: the opponent met (one the request offered), its level, the outcome.</summary>
    public class SimulatedBattle
    {
        public int OpponentId;
        public int OpponentLevel;
        public bool Win;
        public bool Draw;
        public bool Burst;
    }

    /// <summary>The server's answer to a run of simulated battles: the battles in the order played.</summary>
    public class SimulationResult
    {
        public List<SimulatedBattle> Battles = new List<SimulatedBattle>();
    }

    /// <summary>The server's answer to a registration: what makes the player's network name and logins.</summary>
    public class Registration
    {
        public string Token;
        public int Suffix;
        public string TransferCode;
    }

    /// <summary>The one server of the process (Instance); every request names its caller by user name.</summary>
    public class GameServer
    {
        /// <summary>How long an unanswered friend request stays.</summary>
        public static readonly TimeSpan FriendRequestLifetime = TimeSpan.FromDays(3);

        private static GameServer s_Instance;

        private Dictionary<string, ServerUser> mUsers = new Dictionary<string, ServerUser>();
        private List<ServerLeague> mLeagues = new List<ServerLeague>();
        private int mNextLeagueId = 1;
        private Random mRandom = new Random();

        public static GameServer Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GameServer();
                }
                return s_Instance;
            }
        }

        // ---------------------------------------------------------------- users

        /// <summary>Adds an account, or updates the profile and setting of the one with this name.</summary>
        public ServerUser PutUser(string userName, string profile, bool acceptsInvites)
        {
            ServerUser user = FindUser(userName);
            if (user == null)
            {
                user = new ServerUser(userName);
                mUsers[userName] = user;
            }
            user.Profile = profile;
            user.AcceptsInvites = acceptsInvites;
            return user;
        }

        /// <summary>
        /// Opens an account for a base name (the two packed name words): the suffix is the lowest
        /// one no account of that base name has, so "base#suffix" is unique; the login token and the
        /// transfer code are new.
        /// </summary>
        public Registration RegisterUser(string baseName)
        {
            int suffix = 1;
            while (FindUser(baseName + "#" + suffix) != null)
            {
                suffix++;
            }
            const string codeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            char[] code = new char[8];
            for (int i = 0; i < code.Length; i++)
            {
                code[i] = codeLetters[mRandom.Next(codeLetters.Length)];
            }

            ServerUser user = PutUser(baseName + "#" + suffix, null, true);
            user.Token = Guid.NewGuid().ToString("N");
            user.TransferCode = new string(code);
            return new Registration { Token = user.Token, Suffix = suffix, TransferCode = user.TransferCode };
        }

        public ServerUser FindUser(string userName)
        {
            ServerUser user;
            return userName != null && mUsers.TryGetValue(userName, out user) ? user : null;
        }

        // ---------------------------------------------------------------- friends

        /// <summary>
        /// userName asks friendName. A request the other side already made is confirmed instead;
        /// a user who takes no requests refuses it.
        /// </summary>
        public FriendRequestResult RequestFriend(string userName, string friendName, string nickname)
        {
            ServerUser user = FindUser(userName);
            ServerUser friend = FindUser(friendName);
            if (user == null || friend == null || user == friend)
            {
                return FriendRequestResult.NotFound;
            }
            DropExpiredRequests(user);
            DropExpiredRequests(friend);

            ServerFriend mine;
            user.Friends.TryGetValue(friendName, out mine);
            if (mine != null && mine.State == ServerFriendState.Confirmed)
            {
                mine.Nickname = nickname;
                return FriendRequestResult.Confirmed;
            }
            if (mine != null && mine.State == ServerFriendState.Incoming)
            {
                Confirm(user, friend, nickname);
                return FriendRequestResult.Confirmed;
            }
            if (!friend.AcceptsInvites)
            {
                return FriendRequestResult.NotAllowed;
            }

            DateTime now = DateTime.UtcNow;
            user.Friends[friendName] = new ServerFriend { UserName = friendName, Nickname = nickname, State = ServerFriendState.Requested, RequestTime = now };
            friend.Friends[userName] = new ServerFriend { UserName = userName, Nickname = string.Empty, State = ServerFriendState.Incoming, RequestTime = now };
            return FriendRequestResult.Sent;
        }

        /// <summary>userName answers yes to the request friendName made. False when there is no such request.</summary>
        public bool AcceptFriend(string userName, string friendName, string nickname)
        {
            ServerUser user = FindUser(userName);
            ServerUser friend = FindUser(friendName);
            if (user == null || friend == null)
            {
                return false;
            }
            DropExpiredRequests(user);

            ServerFriend mine;
            if (!user.Friends.TryGetValue(friendName, out mine) || mine.State != ServerFriendState.Incoming)
            {
                return false;
            }
            Confirm(user, friend, nickname);
            return true;
        }

        /// <summary>The user's side of every friendship and pending request, or null for an unknown user.</summary>
        public List<ServerFriend> GetFriends(string userName)
        {
            ServerUser user = FindUser(userName);
            if (user == null)
            {
                return null;
            }
            DropExpiredRequests(user);
            return user.Friends.Values.ToList();
        }

        private void Confirm(ServerUser user, ServerUser friend, string nickname)
        {
            ServerFriend theirs;
            friend.Friends.TryGetValue(user.UserName, out theirs);

            user.Friends[friend.UserName] = new ServerFriend { UserName = friend.UserName, Nickname = nickname, State = ServerFriendState.Confirmed, RequestTime = DateTime.UtcNow };
            friend.Friends[user.UserName] = new ServerFriend { UserName = user.UserName, Nickname = theirs != null ? theirs.Nickname : string.Empty, State = ServerFriendState.Confirmed, RequestTime = DateTime.UtcNow };
        }

        private void DropExpiredRequests(ServerUser user)
        {
            DateTime oldest = DateTime.UtcNow - FriendRequestLifetime;
            foreach (ServerFriend friend in user.Friends.Values.ToList())
            {
                if (friend.State != ServerFriendState.Confirmed && friend.RequestTime < oldest)
                {
                    user.Friends.Remove(friend.UserName);
                }
            }
        }

        // ---------------------------------------------------------------- leagues

        /// <summary>Days a league of each slot runs once started: 1 = day, 2 = week, 3 = month.</summary>
        public static TimeSpan LeagueDuration(int slot)
        {
            switch (slot)
            {
                case 1:
                    return TimeSpan.FromDays(1.0);
                case 2:
                    return TimeSpan.FromDays(7.0);
                case 3:
                    return TimeSpan.FromDays(30.0);
                default:
                    return TimeSpan.Zero;
            }
        }

        public ServerLeague FindLeague(string leagueId)
        {
            return mLeagues.Find(l => l.Id == leagueId);
        }

        /// <summary>Every league the user is in, active or invited.</summary>
        public List<ServerLeague> GetLeagues(string userName)
        {
            return mLeagues.FindAll(l => l.FindMember(userName) != null);
        }

        /// <summary>
        /// A new league of the slot with the owner active and the named users invited. Null when the
        /// owner is unknown or already plays a league of that slot.
        /// </summary>
        public ServerLeague CreateLeague(string owner, int slot, string[] invitees)
        {
            if (FindUser(owner) == null || LeagueDuration(slot) == TimeSpan.Zero || IsEngaged(owner, slot))
            {
                return null;
            }

            ServerLeague league = new ServerLeague("L" + mNextLeagueId++, slot);
            league.Members.Add(new ServerLeagueMember(owner, owner, true));
            mLeagues.Add(league);
            Invite(league, owner, invitees);
            return league;
        }

        /// <summary>An active member invites more users. False when the league or the member is not there.</summary>
        public bool InviteToLeague(string userName, string leagueId, string[] invitees)
        {
            ServerLeague league = FindLeague(leagueId);
            if (league == null || !league.IsActiveMember(userName))
            {
                return false;
            }
            Invite(league, userName, invitees);
            return true;
        }

        /// <summary>
        /// An invited user joins. The league starts when its second member is active. False when there
        /// is no invite or the user already plays a league of that slot.
        /// </summary>
        public bool AcceptLeague(string userName, string leagueId)
        {
            ServerLeague league = FindLeague(leagueId);
            ServerLeagueMember member = league != null ? league.FindMember(userName) : null;
            if (member == null || member.IsActive || IsEngaged(userName, league.Slot))
            {
                return false;
            }

            member.IsActive = true;
            if (!league.IsStarted && league.ActiveCount >= 2)
            {
                league.IsStarted = true;
                league.EndDate = DateTime.UtcNow + LeagueDuration(league.Slot);
            }
            return true;
        }

        /// <summary>A member leaves, or an invited user declines. A league nobody is left in is removed.</summary>
        public bool LeaveLeague(string userName, string leagueId)
        {
            ServerLeague league = FindLeague(leagueId);
            ServerLeagueMember member = league != null ? league.FindMember(userName) : null;
            if (member == null)
            {
                return false;
            }

            league.Members.Remove(member);
            if (league.Members.Count == 0)
            {
                mLeagues.Remove(league);
            }
            return true;
        }

        /// <summary>Adds points to an active member's total and to their total for the arena.</summary>
        public bool AddScore(string leagueId, string userName, int arenaId, int points)
        {
            ServerLeague league = FindLeague(leagueId);
            ServerLeagueMember member = league != null ? league.FindMember(userName) : null;
            if (member == null || !member.IsActive)
            {
                return false;
            }

            member.Score += points;
            int arenaScore;
            member.ArenaScores.TryGetValue(arenaId, out arenaScore);
            member.ArenaScores[arenaId] = arenaScore + points;
            return true;
        }

        /// <summary>The user's confirmed friends who already play a league of the slot.</summary>
        public HashSet<string> GetEngagedFriends(string userName, int slot)
        {
            HashSet<string> engaged = new HashSet<string>();
            ServerUser user = FindUser(userName);
            if (user != null)
            {
                foreach (ServerFriend friend in user.Friends.Values)
                {
                    if (friend.State == ServerFriendState.Confirmed && IsEngaged(friend.UserName, slot))
                    {
                        engaged.Add(friend.UserName);
                    }
                }
            }
            return engaged;
        }

        private bool IsEngaged(string userName, int slot)
        {
            return mLeagues.Exists(l => l.Slot == slot && l.IsActiveMember(userName));
        }

        private void Invite(ServerLeague league, string invitedBy, string[] invitees)
        {
            foreach (string invitee in invitees)
            {
                if (FindUser(invitee) != null && league.FindMember(invitee) == null)
                {
                    league.Members.Add(new ServerLeagueMember(invitee, invitedBy, false));
                }
            }
        }

        // ---------------------------------------------------------------- battles and backups

        /// <summary>
        /// Plays numBattles battles of a blade whose top part is at topLevel, each against one of the
        /// offered opponents at the same level or one below: each is won with a chance that grows with
        /// the level (40% at level 1, 80% at 5), else drawn one time in ten, else lost; a third of
        /// wins and losses are bursts.
        /// </summary>
        public SimulationResult SimulateBattles(int topLevel, int numBattles, IList<int> opponentIds)
        {
            double winChance = Math.Min(0.9, Math.Max(0.1, 0.3 + 0.1 * topLevel));
            SimulationResult result = new SimulationResult();
            for (int i = 0; i < numBattles; i++)
            {
                SimulatedBattle battle = new SimulatedBattle();
                battle.OpponentId = opponentIds[mRandom.Next(opponentIds.Count)];
                battle.OpponentLevel = Math.Max(1, topLevel - mRandom.Next(2));
                battle.Win = mRandom.NextDouble() < winChance;
                battle.Draw = !battle.Win && mRandom.NextDouble() < 0.1;
                battle.Burst = !battle.Draw && mRandom.NextDouble() < 1.0 / 3.0;
                result.Battles.Add(battle);
            }
            return result;
        }

        /// <summary>Keeps the newest backup of the user's save. False for an unknown user.</summary>
        public bool StoreSaveBackup(string userName, byte[] data)
        {
            ServerUser user = FindUser(userName);
            if (user == null)
            {
                return false;
            }
            user.SaveBackup = (byte[])data.Clone();
            return true;
        }
    }
}
