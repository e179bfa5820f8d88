/*
 * A friend record with name, network id, nickname, state and profile, serialized to and from a
 * binary stream. Lists are written as an Int32 count followed by each friend. Save and Load must
 * keep the same field order.
 */
using System.IO;
using System.Collections.Generic;

public class Friend
{
    public string UserName { get; set; }
    public string PhotonId { get; set; }
    public string Nickname { get; set; }
    public FriendState State { get; set; }

    public ProfileInfo Profile { get; set; }

    public static List<Friend> ReadFriends(BinaryReader reader)
    {
        var friends = new List<Friend>();
        // The count prefix written by WriteFriends decides how many records are read.
        var count = reader.ReadInt32();
        for (var i = 0; i < count; ++i)
        {
            var friend = new Friend();
            friend.Load(reader);
            friends.Add(friend);
        }

        return friends;
    }

    public static void WriteFriends(List<Friend> friends, BinaryWriter writer)
    {
        writer.Write(friends.Count);
        for (var i = 0; i < friends.Count; ++i)
        {
            friends[i].Save(writer);
        }
    }

    public string GetReadableName()
    {
        // UserName must hold a number, a '#', and a suffix. The number packs two name codes. For
        // example, 0x00030002 gives firstCode 2 and lastCode 3. If the '#' is missing,
        // afterSplit[1] throws; a non-numeric prefix makes int.Parse throw.
        var afterSplit = UserName.Split('#');
        var nameCodesStr = afterSplit[0];
        var id = int.Parse(nameCodesStr);
        var firstCode = id & 0xffff;
        var lastCode = (id >> 16) & 0xffff;

        var firstName = NameGeneratorUtility.GetFirstName(firstCode);
        var lastName = NameGeneratorUtility.GetSecondName(lastCode);
        return firstName + lastName + afterSplit[1];
    }

    public void Save(BinaryWriter writer)
    {
        // Null strings are written as empty ones, so they come back from Load as "" rather than
        // null.
        writer.Write(UserName ?? string.Empty);
        writer.Write(PhotonId ?? string.Empty);
        writer.Write(Nickname ?? string.Empty);
        // Stored in one byte, so the enum values must fit in 0–255.
        writer.Write((byte)State);

        // A missing profile is written as a default ProfileInfo, so Load always produces a
        // non-null Profile.
        var profile = Profile ?? new ProfileInfo();
        profile.Save(writer);
    }

    public void Load(BinaryReader reader)
    {
        UserName = reader.ReadString();
        PhotonId = reader.ReadString();
        Nickname = reader.ReadString();
        State = (FriendState)reader.ReadByte();

        Profile = new ProfileInfo();
        Profile.Load(reader);
    }
}
