// Stands in for the game's own server (the backend DataManager talks to): one league it holds,
// with its members, their totals and their points per arena.
using System;
using System.Collections.Generic;

namespace Backend
{
    /// <summary>
    /// A league of one duration slot (1 = day, 2 = week, 3 = month). It starts when a second member
    /// is active and ends at EndDate (UTC).
    /// </summary>
    public class ServerLeague
    {
        public ServerLeague(string id, int slot)
        {
            Id = id;
            Slot = slot;
            Members = new List<ServerLeagueMember>();
        }

        public string Id { get; private set; }
        public int Slot { get; private set; }
        public bool IsStarted { get; set; }
        public DateTime EndDate { get; set; }
        public List<ServerLeagueMember> Members { get; private set; }

        public ServerLeagueMember FindMember(string userName)
        {
            return Members.Find(m => m.UserName == userName);
        }

        public bool IsActiveMember(string userName)
        {
            ServerLeagueMember member = FindMember(userName);
            return member != null && member.IsActive;
        }

        public int ActiveCount
        {
            get { return Members.FindAll(m => m.IsActive).Count; }
        }
    }

    /// <summary>A member: invited (not active) until they accept; points in total and by arena id.</summary>
    public class ServerLeagueMember
    {
        public ServerLeagueMember(string userName, string invitedBy, bool isActive)
        {
            UserName = userName;
            InvitedBy = invitedBy;
            IsActive = isActive;
            ArenaScores = new Dictionary<int, int>();
        }

        public string UserName { get; private set; }
        public string InvitedBy { get; private set; }
        public bool IsActive { get; set; }
        public int Score { get; set; }
        public Dictionary<int, int> ArenaScores { get; private set; }
    }
}
