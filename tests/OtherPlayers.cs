using Backend;
using ExitGames.Client.Photon.Chat;
using Xunit;
using static GameScreens;

/// <summary>
/// The player's network name and the other players the online and league tests meet: accounts on
/// the server stand-in, confirmed friends on the chat stand-in.
/// </summary>
public static class OtherPlayers
{
    static int sNextWord = 1;

    public static string Me
    {
        get { return PlayerSaveDataManager.Instance.NetworkUserName; }
    }

    /// <summary>
    /// Names and registers the player on the profile screen, if no test did yet, and waits for the
    /// chat, reconnected if it went online under a name another test has since changed.
    /// </summary>
    public static void Named(StartedGame game)
    {
        if (!PlayerSaveDataManager.Instance.IsRegistered())
        {
            game.GoTo(BaseState.StateType.INTRO);
            Dialog<IntroDialog>("Intro").OnProfile();
            game.Until(() => DialogManager.Instance.GetDialog("PlayerProfileDialog") != null, 2f);
            Dialog<PlayerProfileDialog>("PlayerProfileDialog").OnConfirm();
            game.Until(() => game.State == BaseState.StateType.INTRO, 5f);
        }
        game.Until(() => ChatServer.Instance.CurrentState == ChatServer.State.Online, 10f);
        if (Field<string>(ChatServer.Instance, "_myName") != Me)
        {
            ChatServer.Instance.Disconnect();
            game.Until(() => Field<string>(ChatServer.Instance, "_myName") == Me && ChatServer.Instance.CurrentState == ChatServer.State.Online, 10f);
        }
    }

    /// <summary>
    /// Another player with an account on the server.
    /// </summary>
    public static string Register(bool acceptsInvites = true)
    {
        int word = sNextWord++;
        string baseName = (word | ((word + 1) << 16)).ToString();
        string user = baseName + "#" + GameServer.Instance.RegisterUser(baseName).Suffix;
        GameServer.Instance.PutUser(user, Profile(user).GetBase64Data(), acceptsInvites);
        return user;
    }

    public static ProfileInfo Profile(string user)
    {
        int packed = int.Parse(user.Split('#')[0]);
        ProfileInfo profile = new ProfileInfo();
        profile.Tumbler1 = (short)(packed & 0xffff);
        profile.Tumbler2 = (short)(packed >> 16);
        profile.Suffix = int.Parse(user.Split('#')[1]);
        return profile;
    }

    public static string Readable(string user)
    {
        return Profile(user).GetReadableName();
    }

    /// <summary>
    /// A confirmed friend (nickname PAL) on the chat with this status.
    /// </summary>
    public static ChatRemoteUser Friend(FriendStatus status)
    {
        string user = Register();
        Assert.Equal(FriendRequestResult.Sent, GameServer.Instance.RequestFriend(user, Me, ""));
        Assert.True(GameServer.Instance.AcceptFriend(Me, user, "PAL"));
        ChatRemoteUser chat = new ChatRemoteUser(user);
        chat.SetOnlineStatus((int)status);
        return chat;
    }

    /// <summary>
    /// The saved friend list brought up to date, as any friend screen does.
    /// </summary>
    public static void SyncFriends(StartedGame game)
    {
        System.Collections.IEnumerator sync = DataManager.Instance.UpdateFriendList();
        while (sync.MoveNext())
        {
        }
        game.Frames(0.1f);
    }
}
