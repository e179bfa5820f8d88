using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Backend;

/// <summary>
/// The game's client of its own server: registration, friends, leagues, league scores, simulated
/// avatar-track battles and save backups. Each request is a coroutine the caller runs (yield return or
/// StartCoroutine); the league requests are nested classes with Run() and Error. Friend and league
/// requests are made as the local player (NetworkUserName, with the current profile) and fail (Error,
/// or no change) while the player has no user name; the battle simulation needs no account.
/// </summary>
public class DataManager
{
    private static DataManager s_Instance;

    private BattleResults mLastSimulation;

    public static DataManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new DataManager();
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// The results of the last SimulateBattles, null before the first one.
    /// </summary>
    public BattleResults LastSimulation
    {
        get { return mLastSimulation; }
    }

    /// <summary>
    /// Replaces the saved friend list with the server's: confirmed friends, requests sent and
    /// requests received, each with the friend's current profile.
    /// </summary>
    public IEnumerator UpdateFriendList()
    {
        string me = SignIn();
        if (me == null)
        {
            yield break;
        }

        List<ServerFriend> serverFriends = GameServer.Instance.GetFriends(me);
        List<Friend> friends = PlayerSaveDataManager.Instance.Friends;
        friends.Clear();
        foreach (ServerFriend serverFriend in serverFriends)
        {
            Friend friend = new Friend();
            friend.UserName = serverFriend.UserName;
            friend.PhotonId = serverFriend.UserName;
            friend.Nickname = serverFriend.Nickname;
            friend.Profile = GetProfile(serverFriend.UserName);
            switch (serverFriend.State)
            {
                case ServerFriendState.Requested:
                    friend.State = FriendState.WaitingOnResponse;
                    break;
                case ServerFriendState.Incoming:
                    friend.State = FriendState.IncomingRequest;
                    break;
                default:
                    friend.State = FriendState.Friends;
                    break;
            }
            friends.Add(friend);
        }
        PlayerSaveDataManager.Instance.SavePlayerData(false);

        RegisterFriendsForPresence();
    }

    /// <summary>
    /// Asks the player named by cookie to be friends (accept false), or answers yes to the request
    /// that player sent (accept true).
    /// </summary>
    public FriendRequest RequestFriend(string cookie, string nickname, bool accept)
    {
        return new FriendRequest(cookie, nickname, accept);
    }

    /// <summary>
    /// Plays numBattles battles of the blade in the slot on the server, against the enabled blades
    /// that are neither contest nor remote-control ones, and fills LastSimulation. Each battle is
    /// kept in the slot's record as a track battle (AddSpiritWin, AddSpiritLoss or AddSpiritDraw pay
    /// its coins and part XP) and the save is written.
    /// </summary>
    public IEnumerator SimulateBattles(int slotIndex, int topLevel, int numBattles)
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        List<int> opponentIds = BladeManager.Instance.GetBladeConfigurations()
            .Where(c => c.IsEnabled && !c.IsRC && !c.Layer.ContestPart).Select(c => c.Id).ToList();
        SimulationResult result = GameServer.Instance.SimulateBattles(topLevel, numBattles, opponentIds);

        PlayerSaveDataManager.BladeSlot slot = save.GetBladeSlot(slotIndex);
        int points = save.GetNumPoints();
        int experience = save.GetBladeTopExp(slot.mTop.ObjectName);
        BattleResults results = new BattleResults();
        foreach (SimulatedBattle battle in result.Battles)
        {
            BladeConfiguration opponent = BladeManager.Instance.GetBladeConfiguration(battle.OpponentId);
            BladeDescription description = new BladeDescription(opponent.GetTopPartId(), opponent.GetMiddlePartId(), opponent.GetBottomPartId(),
                                                                battle.OpponentLevel, battle.OpponentLevel, battle.OpponentLevel);
            if (battle.Win)
            {
                save.AddSpiritWin(slotIndex, battle.Burst, description);
                results.wins++;
                results.bursts += battle.Burst ? 1 : 0;
            }
            else if (battle.Draw)
            {
                save.AddSpiritDraw(slotIndex, description);
            }
            else
            {
                save.AddSpiritLoss(slotIndex, battle.Burst, description);
            }
        }
        results.points = save.GetNumPoints() - points;
        results.experience = save.GetBladeTopExp(slot.mTop.ObjectName) - experience;

        AnalyticsManager.Instance.RecordAvatarTrack(results.wins, numBattles - results.wins, results.experience, results.points);
        save.SavePlayerData(false);

        mLastSimulation = results;
        yield break;
    }

    /// <summary>
    /// Keeps the backup of the save on the server, under the player's name. Without a name there is
    /// no account to keep it in, so nothing is sent.
    /// </summary>
    public void UploadSaveBackup(byte[] data)
    {
        string me = SignIn();
        if (me != null)
        {
            GameServer.Instance.StoreSaveBackup(me, data);
        }
    }

    /// <summary>
    /// Tells the server who the player is and what their profile looks like now. Null when the player
    /// has no user name.
    /// </summary>
    private static string SignIn()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        if (!save.HasUserName())
        {
            return null;
        }

        string me = save.NetworkUserName;
        GameServer.Instance.PutUser(me, save.PlayerProfile.GetBase64Data(), save.AcceptsInvites);
        return me;
    }

    private static ProfileInfo GetProfile(string userName)
    {
        ProfileInfo profile = new ProfileInfo();
        ServerUser user = GameServer.Instance.FindUser(userName);
        if (user != null && !string.IsNullOrEmpty(user.Profile))
        {
            profile.SetBase64Data(user.Profile);
        }
        return profile;
    }

    /// <summary>
    /// Chat presence is asked only for players it already knows of, so new friends and league
    /// members are passed on once the chat is up.
    /// </summary>
    private static void RegisterFriendsForPresence()
    {
        if (ChatServer.Instance != null && ChatServer.Instance.CurrentState == ChatServer.State.Online)
        {
            ChatServer.Instance.SyncFriends();
        }
    }

    /// <summary>
    /// The tally of a simulated run of battles.
    /// </summary>
    public class BattleResults
    {
        public int wins;
        public int bursts;
        public int points;
        public int experience;
    }

    /// <summary>
    /// A request to the server. Error is set when the server refused it or could not be asked.
    /// </summary>
    public abstract class Request
    {
        public bool Error { get; protected set; }

        public abstract IEnumerator Run();
    }

    /// <summary>
    /// Registers the player's name words with the server, which answers with the suffix that makes
    /// the network name unique, the login token and the transfer code; all three are saved.
    /// </summary>
    public class RegisterUser : Request
    {
        public override IEnumerator Run()
        {
            PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
            if (!save.HasUserName())
            {
                Error = true;
                yield break;
            }

            Registration registration = GameServer.Instance.RegisterUser(save.BaseName);
            save.InitializeUser(registration.Token, registration.Suffix, registration.TransferCode);
            save.SavePlayerData(false);
            SignIn();
        }
    }

    /// <summary>
    /// A friend request by cookie (the other player's network user name), or the answer to one.
    /// </summary>
    public class FriendRequest : Request
    {
        private string mCookie;
        private string mNickname;
        private bool mAccept;

        public FriendRequest(string cookie, string nickname, bool accept)
        {
            mCookie = cookie;
            mNickname = nickname;
            mAccept = accept;
        }

        /// <summary>
        /// False when no player has that name (or, when accepting, when that player sent no request).
        /// </summary>
        public bool FriendFound { get; private set; }

        /// <summary>
        /// The player takes no friend requests.
        /// </summary>
        public bool InviteNotAllowed { get; private set; }

        public override IEnumerator Run()
        {
            string me = SignIn();
            if (me == null)
            {
                Error = true;
                yield break;
            }

            if (mAccept)
            {
                FriendFound = GameServer.Instance.AcceptFriend(me, mCookie, mNickname);
                yield break;
            }

            FriendRequestResult result = GameServer.Instance.RequestFriend(me, mCookie, mNickname);
            FriendFound = result != FriendRequestResult.NotFound;
            InviteNotAllowed = result == FriendRequestResult.NotAllowed;
        }
    }

    /// <summary>
    /// Fetches the three league slots (day, week, month) and saves each: the league joined, its
    /// members ranked by points with waiting members last, its arena scoreboards and the invites
    /// pending. The rank and score last shown are kept while the league stays the same.
    /// </summary>
    public class SyncLeagues : Request
    {
        public override IEnumerator Run()
        {
            string me = SignIn();
            if (me == null)
            {
                Error = true;
                yield break;
            }

            List<ServerLeague> leagues = GameServer.Instance.GetLeagues(me);
            for (int slotId = 0; slotId < 3; ++slotId)
            {
                int serverSlot = slotId + 1;
                LeagueSlot saved = PlayerSaveDataManager.Instance.LoadLeagueSlot(slotId);
                LeagueSlot slot = new LeagueSlot();
                slot.SlotId = slotId;

                ServerLeague joined = leagues.FirstOrDefault(l => l.Slot == serverSlot && l.IsActiveMember(me));
                if (joined != null)
                {
                    slot.LeagueId = joined.Id;
                    slot.IsJoined = true;
                    slot.IsStarted = joined.IsStarted;
                    if (joined.IsStarted)
                    {
                        slot.EndDate = joined.EndDate.ToLocalTime();
                    }
                    slot.Players = joined.Members
                        .OrderByDescending(m => m.IsActive)
                        .ThenByDescending(m => m.Score)
                        .Select(m => new LeaguePlayer(GetProfile(m.UserName), m.Score) { IsActive = m.IsActive })
                        .ToList();
                    slot.ArenaScoreboards = joined.Members
                        .Where(m => m.IsActive)
                        .SelectMany(m => m.ArenaScores.Keys)
                        .Distinct()
                        .OrderBy(arenaId => arenaId)
                        .Select(arenaId => new LeagueArenaScoreboard
                        {
                            ArenaId = arenaId,
                            Players = joined.Members
                                .Where(m => m.IsActive && m.ArenaScores.ContainsKey(arenaId))
                                .OrderByDescending(m => m.ArenaScores[arenaId])
                                .Select(m => new LeaguePlayer(GetProfile(m.UserName), m.ArenaScores[arenaId]))
                                .ToArray()
                        })
                        .ToList();

                    if (saved.LeagueId == joined.Id)
                    {
                        slot.LastRank = saved.LastRank;
                        slot.LastScore = saved.LastScore;
                    }
                }

                // Invites to a slot already played can't be taken up, so they show only while the
                // slot is free.
                foreach (ServerLeague league in leagues.Where(l => joined == null && l.Slot == serverSlot))
                {
                    LeagueInvite invite = new LeagueInvite();
                    invite.LeagueId = league.Id;
                    invite.Player = GetProfile(league.FindMember(me).InvitedBy);
                    slot.Invites.Add(invite);
                }

                PlayerSaveDataManager.Instance.SaveLeagueSlot(slotId, slot);
            }

            RegisterFriendsForPresence();
        }
    }

    /// <summary>
    /// Starts a league in a server slot (1 day, 2 week, 3 month) with the player as its first member
    /// and the named users invited.
    /// </summary>
    public class CreateLeague : Request
    {
        private string[] mUserNames;
        private int mServerSlotId;

        public CreateLeague(string[] userNames, int serverSlotId)
        {
            mUserNames = userNames;
            mServerSlotId = serverSlotId;
        }

        public override IEnumerator Run()
        {
            string me = SignIn();
            Error = me == null || GameServer.Instance.CreateLeague(me, mServerSlotId, mUserNames) == null;
            yield break;
        }
    }

    /// <summary>
    /// Invites more users into the league the player plays in a local slot (0 day, 1 week, 2 month).
    /// </summary>
    public class InviteFriendsToLeague : Request
    {
        private string[] mUserNames;
        private int mLeagueSlotId;

        public InviteFriendsToLeague(string[] userNames, int leagueSlotId)
        {
            mUserNames = userNames;
            mLeagueSlotId = leagueSlotId;
        }

        public override IEnumerator Run()
        {
            string me = SignIn();
            string leagueId = PlayerSaveDataManager.Instance.LoadLeagueSlot(mLeagueSlotId).LeagueId;
            Error = me == null || !GameServer.Instance.InviteToLeague(me, leagueId, mUserNames);
            yield break;
        }
    }

    /// <summary>
    /// Joins the league of an invite.
    /// </summary>
    public class AcceptLeague : Request
    {
        private string mLeagueId;

        public AcceptLeague(string leagueId)
        {
            mLeagueId = leagueId;
        }

        public override IEnumerator Run()
        {
            string me = SignIn();
            Error = me == null || !GameServer.Instance.AcceptLeague(me, mLeagueId);
            yield break;
        }
    }

    /// <summary>
    /// Leaves a league, or declines the invite to it.
    /// </summary>
    public class LeaveLeague : Request
    {
        private string mLeagueId;

        public LeaveLeague(string leagueId)
        {
            mLeagueId = leagueId;
        }

        public override IEnumerator Run()
        {
            string me = SignIn();
            Error = me == null || !GameServer.Instance.LeaveLeague(me, mLeagueId);
            yield break;
        }
    }

    /// <summary>
    /// Adds points to a member of a league, in total and for the arena they were won in.
    /// </summary>
    public class AddScore : Request
    {
        private string mLeagueId;
        private string mUserName;
        private int mArenaId;
        private int mPoints;

        public AddScore(string leagueId, string userName, int arenaId, int points)
        {
            mLeagueId = leagueId;
            mUserName = userName;
            mArenaId = arenaId;
            mPoints = points;
        }

        public override IEnumerator Run()
        {
            string me = SignIn();
            Error = me == null || !GameServer.Instance.AddScore(mLeagueId, mUserName, mArenaId, mPoints);
            yield break;
        }
    }

    /// <summary>
    /// Finds which of the player's friends already play a league of a local slot (0 day, 1 week,
    /// 2 month); they can't be invited to another one.
    /// </summary>
    public class CheckFriends : Request
    {
        private int mLeagueSlotId;

        public CheckFriends(int leagueSlotId)
        {
            mLeagueSlotId = leagueSlotId;
            OccupiedFriends = new HashSet<string>();
        }

        public HashSet<string> OccupiedFriends { get; private set; }

        public override IEnumerator Run()
        {
            string me = SignIn();
            if (me == null)
            {
                Error = true;
                yield break;
            }

            OccupiedFriends = GameServer.Instance.GetEngagedFriends(me, mLeagueSlotId + 1);
        }
    }
}
