/*
 * Holds one league slot's membership flags, rank, score, end time and its lists of invites,
 * players and arena scoreboards, and reads and writes them as a binary stream. Save writes the
 * fields in a fixed order and Load reads them back in that same order, so a new field must go into
 * both at the same position. SlotId is not written, so the caller must set it; it drives Duration
 * and, through Duration, DisplayEndDate.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class LeagueSlot
{
	public LeagueSlot()
	{
		LeagueId = string.Empty;
		// Rank and score stay at -1 until they are assigned or loaded.
		LastRank = -1;
		LastScore = -1;

		Invites = new List<LeagueInvite>();
		Players = new List<LeaguePlayer>();
		ArenaScoreboards = new List<LeagueArenaScoreboard>();
	}

	public int SlotId
	{
		get; set;
	}

	public string LeagueId
	{
		get; set;
	}

	public bool IsJoined
	{
		get; set;
	}

	public bool IsStarted
	{
		get; set;
	}

	public int LastRank
	{
		get; set;
	}

	public int LastScore
	{
		get; set;
	}

	public DateTime EndDate
	{
		get; set;
	}

	public List<LeagueInvite> Invites
	{
		get; set;
	}

	public List<LeaguePlayer> Players
	{
		get; set;
	}

	public List<LeagueArenaScoreboard> ArenaScoreboards
	{
		get; set;
	}

	public bool IsComplete
	{
		get
		{
			// Compares with local time, which matches Load converting EndDate back to local time.
			return IsJoined && IsStarted && DateTime.Now > EndDate;
		}
	}

	public DateTime DisplayEndDate
	{
		get
		{
			// An unstarted slot has no real end date yet, so a projected one is returned: for
			// SlotId 1 that is seven days from now.
			if (IsStarted)
			{
				return EndDate;
			}
			else
			{
				return DateTime.Now + Duration;
			}
		}
	}

	public TimeSpan Duration
	{
		get
		{
			switch (SlotId)
			{
				case 0:
					return TimeSpan.FromDays(1.0);
				case 1:
					return TimeSpan.FromDays(7.0);
				case 2:
					return TimeSpan.FromDays(30.0);
				// Any SlotId other than 0, 1 or 2 has zero length, so an unstarted slot's
				// projected end is simply now.
				default:
					return TimeSpan.Zero;
			}
		}
	}

	public void Save(SaveLoadManager.SaveLoadRecord record)
	{
		var saveLoadField = record.GetSaveLoadField("Data", true);

		var stream = saveLoadField.BeginStreamWrite();
		Save(stream);
		saveLoadField.EndStreamWrite(stream);
	}

	public void Save(BinaryWriter writer)
	{
		// A null LeagueId is written as an empty string because BinaryWriter.Write(string) throws
		// on null.
		writer.Write(LeagueId ?? string.Empty);
		writer.Write(IsJoined);
		writer.Write(IsStarted);
		writer.Write(LastRank);
		writer.Write(LastScore);
		// Stored as UTC ticks so the saved moment does not depend on the device's time zone.
		writer.Write(EndDate.ToUniversalTime().Ticks);

		writer.Write(Invites.Count);
		foreach (var invite in Invites)
		{
			invite.Save(writer);
		}

		writer.Write(Players.Count);
		foreach (var player in Players)
		{
			player.Save(writer);
		}

		writer.Write(ArenaScoreboards.Count);
		foreach (var scoreboard in ArenaScoreboards)
		{
			scoreboard.Save(writer);
		}
	}

	public void Load(SaveLoadManager.SaveLoadRecord record)
	{
		// With no saved field, Load returns without touching the slot, so defaults or earlier
		// values remain.
		var saveLoadField = record.GetSaveLoadField("Data", false);
		if (saveLoadField != null)
		{
			using (var stream = saveLoadField.BeginStreamRead())
			{
				Load(stream);
			}
		}
	}

	public void Load(BinaryReader reader)
	{
		LeagueId = reader.ReadString();
		IsJoined = reader.ReadBoolean();
		IsStarted = reader.ReadBoolean();
		LastRank = reader.ReadInt32();
		LastScore = reader.ReadInt32();
		// The ticks build a DateTime of unspecified kind, which ToLocalTime treats as UTC, undoing
		// the conversion in Save.
		EndDate = new DateTime(reader.ReadInt64()).ToLocalTime();

		var count = reader.ReadInt32();
		// Each list is replaced rather than appended to, so loading into a used slot drops its
		// earlier entries.
		Invites = new List<LeagueInvite>(count);
		for (var i = 0; i < count; ++i)
		{
			var invite = new LeagueInvite();
			invite.Load(reader);
			Invites.Add(invite);
		}

		count = reader.ReadInt32();
		Players = new List<LeaguePlayer>(count);
		for (var i = 0; i < count; ++i)
		{
			var player = new LeaguePlayer();
			player.Load(reader);
			Players.Add(player);
		}

		count = reader.ReadInt32();
		ArenaScoreboards = new List<LeagueArenaScoreboard>();
		for (var i = 0; i < count; ++i)
		{
			var scoreboard = new LeagueArenaScoreboard();
			scoreboard.Load(reader);
			ArenaScoreboards.Add(scoreboard);
		}
	}
}
