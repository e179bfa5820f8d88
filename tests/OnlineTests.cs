/*
 * Plays this device against a second player made of two parts: a ChatRemoteUser for private
 * messages and presence on the chat service, and a RemoteDevice wrapping a PhotonRemoteActor in
 * the same Photon room. Tests open screens through their handlers and wait with mGame.Until, or
 * with PlayUntil when the remote device must keep running between engine steps. They then assert
 * on dialogs, PhotonNetwork.room, the chat friend status and GameServer's friend records. The
 * remote device relays and sends heartbeats only when Pump is called, and only PlayUntil calls it.
 * Each test ends on the title and compares EngineHost.ErrorCount with its starting value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Backend;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScreens;
using static OtherPlayers;

/// <summary>
/// Online play, each from the title screen with the other player driven through the stand-ins (a
/// chat user and a remote actor of the Photon room): the friend list with presence, the friends list
/// dialog, challenging a friend, answering a request, the random match, the lounge, a whole match to
/// its summary, and the remote actor leaving. Then the rules they rest on: a request accepted and
/// declined, the prompts of add friend, the same round on both devices, the session ended after a
/// match and on a lost connection.
/// </summary>
[Collection("game")]
public class OnlineTests
{
    /// <summary>
    /// The started game shared with MenuTests through the "game" collection.
    /// </summary>
    readonly StartedGame mGame;

    public OnlineTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void HeadToHeadListsFriendsWithTheirPresenceAndOnlyOnlineOnesCanBeChallenged()
    {
        int errors = EngineHost.ErrorCount;
        Named(mGame);
        // Three friends, one for each presence, so one friends list shows every kind of row.
        ChatRemoteUser online = Friend(FriendStatus.Online), busy = Friend(FriendStatus.InMultiplayer), offline = Friend(FriendStatus.Offline);
        BattleFriendMenu menu = OpenHeadToHead();
        BattleFriendPanel[] rows = Rows(menu);
        // Matches a row by its private "userName" field; Single throws when zero or several rows
        // match, so a missing or duplicated friend fails the test.
        BattleFriendPanel Row(ChatRemoteUser user) => rows.Single(r => Field<string>(r, "userName") == user.UserId);

        Assert.True(Row(online).BattleButtonPanel.activeSelf);
        Assert.True(Row(busy).BusyPanel.activeSelf);
        Assert.False(Row(busy).BattleButtonPanel.activeSelf);
        Assert.True(Row(offline).OfflinePanel.activeSelf);
        // The row shows the readable form of the user id, not the raw id.
        Assert.Equal(Readable(online.UserId), Row(online).UserNameText.text);

        // Presence follows live; a click on a busy row does nothing.
        busy.SetOnlineStatus((int)FriendStatus.Online);
        offline.SetOnlineStatus((int)FriendStatus.InBattle);
        mGame.Frames(0.1f);
        Assert.True(Row(busy).BattleButtonPanel.activeSelf);
        Assert.True(Row(offline).BusyPanel.activeSelf);
        // The former offline friend is now in battle, so its row is busy; clicking it must leave
        // the game on the battle menu.
        Row(offline).OnClick();
        mGame.Frames(0.5f);
        Assert.Equal(BaseState.StateType.BATTLE_MENU, mGame.State);

        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void FriendsListDialogAddsAFriendTogglesRequestsAndAcceptsAnIncomingOne()
    {
        int errors = EngineHost.ErrorCount;
        FriendsListDialog dialog = OpenFriendsList();
        AddFriendPanel panel = dialog.AddFriendPanel;

        // A request to a registered player is sent.
        string other = Register(true);
        dialog.OnAddFriend();
        Confirm(panel, other);
        Assert.True(panel.InviteSent.gameObject.activeSelf);
        // The request is checked on the target's own server record, where this player's entry must
        // be Incoming.
        Assert.Equal(ServerFriendState.Incoming, GameServer.Instance.FindUser(other).Friends[Me].State);
        panel.InviteSent.Close();
        Assert.False(panel.gameObject.activeSelf);

        // An incoming request is listed and accepted.
        string asker = Register(true);
        // The request is made directly on the server, as from the asker, so the dialog is closed
        // and reopened before its lists are read.
        Assert.Equal(FriendRequestResult.Sent, GameServer.Instance.RequestFriend(asker, Me, ""));
        dialog.Back();
        dialog = OpenFriendsList();
        Assert.Contains(Readable(asker), dialog.RequestsText.text.Split('\n'));
        // Only analytics events raised after this count are inspected, so exactly one
        // "FriendRequestAccepted" must follow the accept.
        int events = LocalyticsUnity.Localytics.Events.Count;
        // OnAcceptRequest takes the line index of the request in the requests text; the name was
        // just asserted present there, so IndexOf cannot return -1.
        dialog.OnAcceptRequest(Array.IndexOf(dialog.RequestsText.text.Split('\n'), Readable(asker)));
        mGame.Frames(0.1f);
        Assert.Single(LocalyticsUnity.Localytics.Events.Skip(events), e => e.Name == "FriendRequestAccepted");
        Assert.Equal(ServerFriendState.Confirmed, GameServer.Instance.FindUser(asker).Friends[Me].State);
        Assert.Contains(Readable(asker), dialog.FriendsText.text.Split('\n'));
        Assert.DoesNotContain(Readable(asker), dialog.RequestsText.text.Split('\n'));

        // Refusing requests is saved and the server refuses them; allowing them again lets them in.
        dialog.AllowFriendRequestsToggle.OnClick();
        Assert.False(PlayerSaveDataManager.Instance.AcceptsInvites);
        dialog.Back();
        dialog = OpenFriendsList();
        Assert.Equal(FriendRequestResult.NotAllowed, GameServer.Instance.RequestFriend(Register(true), Me, ""));
        dialog.AllowFriendRequestsToggle.OnClick();
        dialog.Back();
        mGame.Frames(0.1f);
        Assert.True(PlayerSaveDataManager.Instance.AcceptsInvites);
        // A new SaveLoadManager reads the stored "PlayerStats" record, so the check covers the
        // persisted value and not only the in-memory flag.
        Assert.True(new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("PlayerStats", false).GetSaveLoadField("AcceptsInvites", false).Boolean);
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ChallengingAFriendGoesThroughBladeAndArenaSelectToTheLoungeWhichHostsTheAcceptedBattle()
    {
        int errors = EngineHost.ErrorCount;
        Named(mGame);
        ChatRemoteUser friend = Friend(FriendStatus.Online);
        BattleFriendMenu menu = OpenHeadToHead();
        // Clicking an online friend's row starts the host path: blade select, then arena select,
        // then the lounge.
        Rows(menu).Single(r => Field<string>(r, "userName") == friend.UserId).OnClick();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_ARENA, 2f);
        Dialog<ArenaSelectDialog>("ArenaSelectDialog").Menu.OnConfirmClick();
        MultiplayerLounge lounge = Lounge();

        // The friend got "b<room>|<arena>" and the host is alone in that hidden room.
        string room = Request(friend, out int arena);
        Assert.Equal(ArenaManager.Instance.GetCurrentArenaId(), arena);
        Assert.Equal(room, PhotonNetwork.room.Name);
        // While the challenge is open, this player's own chat status reads InMultiplayer.
        Assert.Equal(FriendStatus.InMultiplayer, ChatServer.Instance.GetFriendStatus(Me));

        // The friend accepts: joins the room as client; both are shown and the battle starts.
        RemoteDevice other = RemoteDevice.Join(room, false);
        // Waits until the host has sent the friend both the -1000 message (the id SendSync uses)
        // and its player info.
        PlayUntil(other, () => other.Received(-1000) && other.Received((int)NetworkMessageType.PLAYER_INFO), 2f);
        // As a client, the remote device announces itself in slot 1.
        other.SendInfo(Profile(friend.UserId));
        PlayUntil(other, () => lounge.OpponentNameText.text != "", 2f);
        Assert.Equal(Readable(friend.UserId), lounge.OpponentNameText.text);
        lounge.OnReady();
        // The friend's blade is created as blade 1, matching the ids checked below: the host's
        // local blade is 0 and the remote one is 1.
        other.Send(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(1, MyBlade()));
        PlayUntil(other, () => mGame.State == BaseState.StateType.BATTLEINTRO, 2f);
        Assert.True(NetworkConnectionManager.Instance.IsServer());
        Assert.Equal(0, BladeManager.Instance.GetLocalBlade().Id);
        Assert.Equal(1, BladeManager.Instance.GetRemoteBlade().Id);

        LeaveAndGoToTitle(other);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ABattleRequestFromAFriendIsAnsweredAndAcceptJoinsItsRoomAsGuest()
    {
        int errors = EngineHost.ErrorCount;
        Named(mGame);
        ChatRemoteUser friend = Friend(FriendStatus.Online);
        SyncFriends(mGame);
        mGame.GoTo(BaseState.StateType.INTRO);
        // The arena is the last id that differs from the current one, so the guest's switch to the
        // request's arena is observable. Last throws if there is only one arena.
        int arena = ArenaManager.Instance.GetArenaDescs().Select(a => a.Id).Last(id => id != ArenaManager.Instance.GetCurrentArenaId());
        string room = friend.UserId + "#77";
        RemoteDevice host = RemoteDevice.Join(room, false);
        // Marked as server so that Pump relays back what this device sends, as the host's side
        // does.
        host.IsServer = true;
        // The request text is "b", the room, "|" and the arena id, e.g. "b" + friend id + "#77|" +
        // arena.
        friend.SendPrivateMessage(Me, "b" + room + "|" + arena);
        mGame.Until(() => DialogManager.Instance.GetDialog("BattleRequestDialog") != null, 2f);
        BattleRequestDialog request = Dialog<BattleRequestDialog>("BattleRequestDialog");
        // The request dialog names the friend in readable form followed by " 'PAL'".
        Assert.Equal(Readable(friend.UserId) + " 'PAL'", request.UsernameText.text);

        request.Accept();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        Assert.Equal(BattleMenuModel.BattleMode.MULTIPLAYER_GUEST, BattleMenuModel.Instance.Mode);
        // A request refused meanwhile (from no friend) leaves the accepted one's room.
        ChatRemoteUser stranger = new ChatRemoteUser(Register());
        // A second request arrives while blade select is open; the rest of the test checks that
        // the accepted room and arena still hold.
        stranger.SendPrivateMessage(Me, "b" + stranger.UserId + "#5|" + ArenaManager.Instance.GetCurrentArenaId());
        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        MultiplayerLounge lounge = Lounge();
        PlayUntil(host, () => NetworkConnectionManager.Instance.IsClient(), 2f);
        Assert.Equal(arena, ArenaManager.Instance.GetCurrentArenaId());

        // The host syncs and shows itself; the guest answers, is ready and sends blade 1.
        host.SendSync();
        host.SendInfo(Profile(friend.UserId));
        PlayUntil(host, () => lounge.OpponentNameText.text != "" && host.Received((int)NetworkMessageType.PLAYER_INFO), 2f);
        lounge.OnReady();
        // The host waits for the guest's blade before sending its own as blade 0, then switches
        // the guest to BATTLEINTRO with the arena.
        PlayUntil(host, () => host.Received(NetworkMessageIDs.ID.CREATE_BLADE), 2f);
        host.Send(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(0, MyBlade()));
        host.Send(NetworkMessageIDs.ID.STATE_CHANGE, new StateChangeMessage((int)BaseState.StateType.BATTLEINTRO, arena));
        PlayUntil(host, () => mGame.State == BaseState.StateType.BATTLEINTRO, 2f);
        // On the guest the ids are swapped: local blade 1, remote blade 0.
        Assert.Equal(1, BladeManager.Instance.GetLocalBlade().Id);
        Assert.Equal(0, BladeManager.Instance.GetRemoteBlade().Id);
        Assert.Equal(arena, ArenaManager.Instance.GetCurrentArenaId());

        LeaveAndGoToTitle(host);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void RandomMatchGoesThroughBladeSelectToTheLoungeWhichJoinsAnOpenRoomOrCreatesOne()
    {
        int errors = EngineHost.ErrorCount;
        Named(mGame);
        // An open room is joined, as client.
        RemoteDevice waiting = RemoteDevice.Join("open room", true);
        waiting.IsServer = true;
        MultiplayerLounge lounge = OpenRandomLounge();
        PlayUntil(waiting, () => NetworkConnectionManager.Instance.IsClient(), 2f);
        Assert.Equal("open room", PhotonNetwork.room.Name);
        // Joining the open room must leave the connection marked random and the mode
        // MULTIPLAYER_RANDOM.
        Assert.True(NetworkConnectionManager.Instance.IsRandom());
        Assert.Equal(BattleMenuModel.BattleMode.MULTIPLAYER_RANDOM, BattleMenuModel.Instance.Mode);
        BackFromLounge(lounge);
        // The waiting device leaves only after this player has left the lounge, so the next search
        // starts with no open room.
        waiting.Actor.Leave();

        // With none open (a friend's hidden room does not count), the lounge makes one and waits as
        // its server.
        RemoteDevice friendRoom = RemoteDevice.Join("friend room", false);
        lounge = OpenRandomLounge();
        mGame.Until(() => PhotonNetwork.room != null, 2f);
        Assert.NotEqual("friend room", PhotonNetwork.room.Name);
        // A visible joiner enters the room the lounge created; once it hears this device's player
        // info, this device must be the server.
        RemoteDevice joiner = RemoteDevice.Join(PhotonNetwork.room.Name, true);
        PlayUntil(joiner, () => joiner.Received((int)NetworkMessageType.PLAYER_INFO), 2f);
        Assert.True(NetworkConnectionManager.Instance.IsServer());
        friendRoom.Actor.Leave();
        LeaveAndGoToTitle(joiner);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void AMatchBetweenTwoPlayersIsPlayedToItsSummaryAndEndsTheSession()
    {
        int errors = EngineHost.ErrorCount;
        // HostedBattle leaves the match at BATTLEINTRO; the match is then played out for up to 400
        // seconds with the remote device pumping.
        RemoteDevice other = HostedBattle(out ChatRemoteUser friend);
        int events = LocalyticsUnity.Localytics.Events.Count;
        PlayUntil(other, () => MatchResultModel.Instance.results != null && MatchResultModel.Instance.results.IsOpen, 400f);

        Assert.True(MatchManager.Instance.MatchIsOver());
        // Among the analytics events raised since the match began, the last one with a
        // "Multiplayer" attribute must carry "True".
        Assert.Equal("True", LocalyticsUnity.Localytics.Events.Skip(events).Last(e => e.Attributes != null && e.Attributes.ContainsKey("Multiplayer")).Attributes["Multiplayer"]);
        // Neither player stays in the room, and friends see this one online again.
        Assert.Null(PhotonNetwork.room);
        // The remote actor is still in its copy of the room, alone, which shows that this device
        // left it.
        Assert.Equal(1, other.Actor.Room.PlayerCount);
        mGame.Frames(0.2f);
        Assert.Equal(FriendStatus.Online, ChatServer.Instance.GetFriendStatus(Me));
        Assert.Equal(BaseState.StateType.RESULTS, mGame.State);

        // The summary's continue is this device's own.
        int sent = other.Actor.ReceivedEvents.Count;
        State<BattleResultsState>().Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        Assert.Equal(sent, other.Actor.ReceivedEvents.Count);
        other.Actor.Leave();
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ARequestDeclinedEitherWayIsToldToTheOtherAndALeagueChallengeNamesItsChallenger()
    {
        int errors = EngineHost.ErrorCount;
        Named(mGame);
        // The friend declines this player's challenge: the lounge says so and the session ends.
        ChatRemoteUser friend = Friend(FriendStatus.Online);
        MultiplayerLounge lounge = OpenHostLounge(friend);
        // Waits for the challenge to be sent before the friend answers it.
        Request(friend, out int arena);
        mGame.Until(() => PhotonNetwork.room != null, 2f);
        // The friend's reply "0" declines the challenge; within 0.2 seconds the lounge must show
        // the translated declined text, the room must be left and the player must be online again.
        friend.SendPrivateMessage(Me, "0");
        mGame.Frames(0.2f);
        Assert.Equal(Translator.Instance.Token("multiplayer_lounge_declined"), lounge.StatusText.text);
        Assert.Null(PhotonNetwork.room);
        Assert.Equal(FriendStatus.Online, ChatServer.Instance.GetFriendStatus(Me));
        BackFromLounge(lounge);
        Assert.Equal(BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD, BattleMenuModel.Instance.Menu);

        // This player declines a friend's request: the friend gets "0".
        SyncFriends(mGame);
        mGame.GoTo(BaseState.StateType.INTRO);
        friend.SendPrivateMessage(Me, "bsome room|" + arena);
        mGame.Until(() => DialogManager.Instance.GetDialog("BattleRequestDialog") != null, 2f);
        // Messages already heard are skipped, so exactly one new message from this player must
        // follow the decline.
        int heard = friend.PrivateMessages.Count;
        Dialog<BattleRequestDialog>("BattleRequestDialog").Decline();
        mGame.Frames(0.1f);
        Assert.Equal("0", friend.PrivateMessages.Skip(heard).Single(m => m.Sender == Me).Message);
        Assert.Null(DialogManager.Instance.GetDialog("BattleRequestDialog"));

        // A league challenge names the challenger, with no empty nickname.
        ProfileInfo challenger = new ProfileInfo();
        // A profile with chosen name parts; the challenger's user id is built from it so that the
        // dialog's readable name can be predicted.
        challenger.Tumbler1 = 2;
        challenger.Tumbler2 = 3;
        challenger.Suffix = 9;
        ChatRemoteUser leaguer = new ChatRemoteUser(challenger.BuildUserName());
        // A league request starts with "l" and carries the room, the arena, the challenger's
        // profile as Base64 data and a final field, all separated by "|".
        leaguer.SendPrivateMessage(Me, "lleague room|" + arena + "|" + challenger.GetBase64Data() + "|1");
        mGame.Until(() => DialogManager.Instance.GetDialog("BattleRequestDialog") != null, 2f);
        Assert.Equal(challenger.GetReadableName(), Dialog<BattleRequestDialog>("BattleRequestDialog").UsernameText.text);
        Dialog<BattleRequestDialog>("BattleRequestDialog").Decline();
        mGame.Frames(0.1f);
        // A declined league request is answered with "0", like a friend's request.
        Assert.Equal("0", leaguer.PrivateMessages.Last(m => m.Sender == Me).Message);
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void AddFriendGivesEachPromptWithItsNameAndMarksAnEmptyId()
    {
        int errors = EngineHost.ErrorCount;
        FriendsListDialog dialog = OpenFriendsList();
        AddFriendPanel panel = dialog.AddFriendPanel;
        dialog.OnAddFriend();

        // Confirming with no id entered must mark the id placeholder red and keep the panel open.
        panel.Confirm();
        Assert.Equal(Color.red, panel.PlayerIdInput.placeholder.color);
        Assert.True(panel.Panel.activeSelf);

        string refusing = Register(false), friend = Register(true);
        // The friendship is made directly on the server: the friend asks and this player accepts,
        // so the "already on your friends list" case can be tested.
        Assert.Equal(FriendRequestResult.Sent, GameServer.Instance.RequestFriend(friend, Me, ""));
        Assert.True(GameServer.Instance.AcceptFriend(Me, friend, ""));
        dialog.Back();
        dialog = OpenFriendsList();
        panel = dialog.AddFriendPanel;
        dialog.OnAddFriend();
        // Each case gives the id typed, the prompt expected and its exact paragraph. A null text
        // stands for the sent message, which is built from the user's readable name.
        var prompts = new (string user, PromptController prompt, string text)[]
        {
            (Me, panel.IdNotFound, Translator.Instance.Token("add_friend_yourself_error_paragraph")),
            (friend, panel.IdNotFound, "'" + Readable(friend) + "' is already on your friends list."),
            (BaseName(0, 0) + "#999999", panel.IdNotFound, "No player named '" + Readable(BaseName(0, 0) + "#999999") + "' was found."),
            (refusing, panel.IdNotFound, "'" + Readable(refusing) + "' does not accept friend requests."),
            (Register(true), panel.InviteSent, null),
        };
        foreach (var p in prompts)
        {
            Confirm(panel, p.user);
            Assert.True(p.prompt.gameObject.activeSelf);
            Assert.False(panel.Panel.activeSelf);
            // The paragraph is read through the prompt's private "paragraph" field.
            string text = Field<Text>(p.prompt, "paragraph").text;
            Assert.Equal(p.text ?? "Your friend request to '" + Readable(p.user) + "' has been sent. It expires in 3 days.", text);
            // Each prompt is closed before the next confirm; after the last one, the whole add
            // friend panel must be inactive.
            p.prompt.Close();
        }
        Assert.False(panel.gameObject.activeSelf);
        dialog.Back();
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void BothDevicesStartTheRoundFromTheSamePlacesAndPowers()
    {
        int errors = EngineHost.ErrorCount;
        // As host: the remote client's blade is the same blade as this player's.
        RemoteDevice other = HostedBattle(out ChatRemoteUser friend);
        // The room name is kept so the guest half can replay the match in a room of the same name.
        string room = PhotonNetwork.room.Name;
        (Vector3, Vector3, float)[] asHost = Launch(other);
        LeaveAndGoToTitle(other);

        // As guest in a room of the same name, the host's blade 0 being the same blade.
        RemoteDevice host = RemoteDevice.Join(room, false);
        host.IsServer = true;
        friend.SendPrivateMessage(Me, "b" + room + "|" + ArenaManager.Instance.GetCurrentArenaId());
        mGame.Until(() => DialogManager.Instance.GetDialog("BattleRequestDialog") != null, 2f);
        Dialog<BattleRequestDialog>("BattleRequestDialog").Accept();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        MultiplayerLounge lounge = Lounge();
        PlayUntil(host, () => NetworkConnectionManager.Instance.IsClient(), 2f);
        host.SendSync();
        host.SendInfo(Profile(friend.UserId));
        PlayUntil(host, () => lounge.OpponentNameText.text != "", 2f);
        lounge.OnReady();
        host.Send(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(0, MyBlade()));
        host.Send(NetworkMessageIDs.ID.STATE_CHANGE, new StateChangeMessage((int)BaseState.StateType.BATTLEINTRO, ArenaManager.Instance.GetCurrentArenaId()));
        PlayUntil(host, () => mGame.State == BaseState.StateType.BATTLEINTRO, 2f);
        // The guest's launch is driven by the host's STATE_CHANGE to LAUNCH, sent with -1 in the
        // second field.
        host.Send(NetworkMessageIDs.ID.STATE_CHANGE, new StateChangeMessage((int)BaseState.StateType.LAUNCH, -1));
        (Vector3, Vector3, float)[] asGuest = Launch(host);

        // Formats the launch data as positions, velocities and spins, so a failure message shows
        // both runs side by side.
        Func<(Vector3, Vector3, float)[], string> show = l => string.Join(" ", l.Select(v => $"{v.Item1.x},{v.Item1.y},{v.Item1.z} {v.Item2.x},{v.Item2.y},{v.Item2.z} {v.Item3}"));
        // Launching as host and launching as guest must give identical data, element by element,
        // for blade 0 and blade 1.
        Assert.True(asHost.SequenceEqual(asGuest), show(asHost) + " / " + show(asGuest));
        // The two blades must start at different places and with different spins, so the equality
        // above is not met by two identical blades.
        Assert.NotEqual(asHost[0].Item1, asHost[1].Item1);
        Assert.NotEqual(asHost[0].Item3, asHost[1].Item3);
        LeaveAndGoToTitle(host);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheSessionEndsOnAnEarlyBackAndALostConnectionReturnsToTheFriendList()
    {
        int errors = EngineHost.ErrorCount;
        Named(mGame);
        // Back before the lobby has answered: nobody stays in a room.
        MultiplayerLounge lounge = OpenRandomLounge(false);
        Assert.Null(PhotonNetwork.room);
        BackFromLounge(lounge);
        mGame.Frames(0.5f);
        Assert.Null(PhotonNetwork.room);
        Assert.Equal(FriendStatus.Online, ChatServer.Instance.GetFriendStatus(Me));

        // In a match, an opponent whose heartbeats stop is lost after the limit (150 steps).
        RemoteDevice other = HostedBattle(out ChatRemoteUser friend);
        // Silent keeps the frame count running but stops relaying, so this device hears nothing
        // more from its opponent.
        other.Silent = true;
        // After 2.5 seconds the room must still be held, showing the limit is not reached early;
        // the loss must then come within the next 3 seconds.
        mGame.Frames(2.5f);
        Assert.NotNull(PhotonNetwork.room);
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 3f);
        mGame.Frames(0.5f);
        Assert.Equal(BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD, BattleMenuModel.Instance.Menu);
        Assert.Null(PhotonNetwork.room);
        // A lost connection lands on the head-to-head menu with the friend list shown.
        Assert.NotNull(Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<BattleFriendMenu>());
        other.Actor.Leave();
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void QuittingAnOnlineBattleEndsTheSessionAndLaterScreensStayThisDevicesOwn()
    {
        int errors = EngineHost.ErrorCount;
        RemoteDevice other = HostedBattle(out ChatRemoteUser friend);
        PlayUntil(other, () => mGame.State == BaseState.StateType.BATTLE, 10f);
        int sent = other.Actor.ReceivedEvents.Count;
        // Quits by invoking the quit button's click listeners during BATTLE.
        Dialog<BattleDialog>("BattleDialog").quitButton.onClick.Invoke();
        PlayUntil(other, () => mGame.State == BaseState.StateType.INTRO, 2f);

        // This device left the room without switching the other's screen, which is left alone and
        // learns of it as of any lost opponent.
        Assert.Null(PhotonNetwork.room);
        Assert.Equal(1, other.Actor.Room.PlayerCount);
        // Among events the remote actor received after the quit, none may carry the STATECHANGE
        // type in its first four bytes.
        Assert.DoesNotContain(other.Actor.ReceivedEvents.Skip(sent), e => BitConverter.ToInt32((byte[])e.Content, 0) == (int)NetworkMessageType.STATECHANGE);
        mGame.Frames(0.2f);
        Assert.Equal(FriendStatus.Online, ChatServer.Instance.GetFriendStatus(Me));

        // The next screen stays on the main menu when the other device goes.
        Dialog<IntroDialog>("Intro").OnBattle();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        // The remote device leaves only after this player has opened a fresh battle menu; the menu
        // must stay on MENU_MAIN and not jump to head-to-head.
        other.Actor.Leave();
        mGame.Frames(1f);
        Assert.Equal(BattleMenuModel.MenuType.MENU_MAIN, BattleMenuModel.Instance.Menu);
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    // ------------------------------------------------------------------ the other device

    /// <summary>
    /// The other player's device in the Photon room. As client it sends heartbeats; as server it
    /// relays what this device sends back to it, as the game's server does.
    /// </summary>
    class RemoteDevice
    {
        /// <summary>
        /// The remote player's actor in the Photon room; tests call Leave on it when they finish
        /// with it.
        /// </summary>
        public PhotonRemoteActor Actor;
        /// <summary>
        /// Set by tests after Join when the remote side plays host; it changes the stamp on sent
        /// messages, the slot in player info and what Pump does.
        /// </summary>
        public bool IsServer;
        /// <summary>
        /// When true, Pump only counts the frame, with no relay and no heartbeat.
        /// </summary>
        public bool Silent;
        /// <summary>
        /// How many received events have already been relayed, so each event is echoed once.
        /// </summary>
        int mRelayed;
        /// <summary>
        /// Counts Pump calls; as server it feeds the stamp on sent messages, as client it times the
        /// heartbeats.
        /// </summary>
        int mFrames;

        /// <summary>
        /// visible is passed to PhotonRemoteActor.Join; tests use true for rooms the random match
        /// may find and false for hidden rooms.
        /// </summary>
        public static RemoteDevice Join(string room, bool visible)
        {
            return new RemoteDevice { Actor = PhotonRemoteActor.Join(room, visible) };
        }

        /// <summary>
        /// As server, stamped for its own frame plus the ping, as the game's server does; as client
        /// for frame 0, which the server has reached.
        /// </summary>
        public void Send(int id, NetworkMessageBase message)
        {
            int size = 0;
            // CreateMessageData writes the message's length into size; only that many bytes are
            // raised, as event code 1.
            byte[] data = NetworkMessageManager.Instance.CreateMessageData(message, id, IsServer ? mFrames + 3 : 0, ref size);
            Actor.RaiseEvent(1, data.Take(size).ToArray());
        }

        /// <summary>
        /// The server's sync: its frames restart at 0.
        /// </summary>
        public void SendSync()
        {
            // -3 plus the 3 that Send adds stamps the sync itself at frame 0; Pump then raises the
            // count by one per step.
            mFrames = -3;
            Send(-1000, new SyncPlayersMessage(10));
        }

        public void SendInfo(ProfileInfo profile)
        {
            BladeDescription blade = MyBlade();
            // Slot 0 as server and 1 as client; the blade is always the same one as this player's.
            Send((int)NetworkMessageType.PLAYER_INFO, new PlayerInfoMessage(profile, IsServer ? 0 : 1, blade.Top, blade.Middle, blade.Bottom, blade.TopLevel, blade.MiddleLevel, blade.BottomLevel));
        }

        public bool Received(int id)
        {
            // Reads the first four bytes of each event as the message id. It searches every event
            // ever received, so once a message has arrived, the check stays true for the rest of
            // the device's life.
            return Actor.ReceivedEvents.Any(e => BitConverter.ToInt32((byte[])e.Content, 0) == id);
        }

        public void Pump()
        {
            // Counted before the Silent check, so frames keep advancing during silence.
            mFrames++;
            if (Silent)
            {
                return;
            }
            if (IsServer)
            {
                // Events not yet relayed are copied to an array before any are raised again, and
                // only code 1 events are echoed back.
                foreach (PhotonRemoteActor.ReceivedEvent e in Actor.ReceivedEvents.Skip(mRelayed).ToArray())
                {
                    if (e.Code == 1)
                    {
                        Actor.RaiseEvent(1, e.Content);
                    }
                }
                // The cursor moves to the current count, so nothing is relayed twice.
                mRelayed = Actor.ReceivedEvents.Count;
            }
            else if (mFrames % 40 == 0)
            {
                Send(-2000, new GenericIntMessage(0));
            }
        }
    }

    void PlayUntil(RemoteDevice other, Func<bool> done, float limit)
    {
        // Advances the engine one GameScene.FrameTime at a time and pumps the remote device after
        // each step. The limit is in summed engine time, not wall time.
        for (float time = 0; time < limit && !done(); time += GameScene.FrameTime)
        {
            EngineHost.Step(GameScene.FrameTime);
            other.Pump();
        }
        // The final assertion reports the game's state, so a stalled wait shows which screen it
        // stopped on.
        Assert.True(done(), mGame.State.ToString());
    }

    /// <summary>
    /// Hosts a battle with a friend through the lounge up to the battle intro; the friend's blade is
    /// the same blade as this player's.
    /// </summary>
    RemoteDevice HostedBattle(out ChatRemoteUser friend)
    {
        // Uses OpenHostLounge instead of the friend row. The remote device joins only once this
        // device's room exists and answers as client with slot 1 and blade 1. The caller receives
        // a device still in the room and must make it leave.
        Named(mGame);
        friend = Friend(FriendStatus.Online);
        MultiplayerLounge lounge = OpenHostLounge(friend);
        string room = Request(friend, out int arena);
        mGame.Until(() => PhotonNetwork.room != null, 2f);
        RemoteDevice other = RemoteDevice.Join(room, false);
        PlayUntil(other, () => other.Received((int)NetworkMessageType.PLAYER_INFO), 2f);
        other.SendInfo(Profile(friend.UserId));
        PlayUntil(other, () => lounge.OpponentNameText.text != "", 2f);
        lounge.OnReady();
        other.Send(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(1, MyBlade()));
        PlayUntil(other, () => mGame.State == BaseState.StateType.BATTLEINTRO, 2f);
        return other;
    }

    /// <summary>
    /// Blade 0's and blade 1's place, direction of travel and spin as the round is launched.
    /// </summary>
    (Vector3, Vector3, float)[] Launch(RemoteDevice other)
    {
        // First waits for LAUNCH, then for the local blade to become active, and checks that the
        // state is still LAUNCH before reading.
        PlayUntil(other, () => mGame.State == BaseState.StateType.LAUNCH, 5f);
        BeyBlade local = BladeManager.Instance.GetLocalBlade(), remote = BladeManager.Instance.GetRemoteBlade();
        PlayUntil(other, () => local.gameObject.activeSelf, 5f);
        Assert.Equal(BaseState.StateType.LAUNCH, mGame.State);
        bool client = NetworkConnectionManager.Instance.IsClient();
        // Always ordered as blade 0, then blade 1: on a client, the local blade is 1, so the
        // remote blade comes first.
        return (client ? new[] { remote, local } : new[] { local, remote })
            .Select(b => (b.MoveComponent.Position, b.MoveComponent.Velocity, b.Attributes.GetSpin())).ToArray();
    }

    void LeaveAndGoToTitle(RemoteDevice other)
    {
        // When the remote device leaves, this device must fall back to the head-to-head menu
        // within 3 seconds and hold no room; it then waits half a second before going to the
        // title.
        other.Actor.Leave();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU && BattleMenuModel.Instance.Menu == BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD, 3f);
        Assert.Null(PhotonNetwork.room);
        mGame.Frames(0.5f);
        mGame.GoTo(BaseState.StateType.INTRO);
    }

    // ------------------------------------------------------------------ screens

    BattleFriendMenu OpenHeadToHead()
    {
        mGame.GoTo(BaseState.StateType.INTRO);
        Dialog<IntroDialog>("Intro").OnBattle();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        BattleMenuDialog menu = Dialog<BattleMenuDialog>("BattleMenuDialog");
        // The head-to-head id is clicked on the menu dialog itself, and the headline must show the
        // translated head-to-head token.
        Click(menu, "headToHead");
        Assert.Equal(Translator.Instance.Token("battle_menu_headline_head_to_head"), menu.HeadlineText.text);
        return menu.GetComponentInChildren<BattleFriendMenu>();
    }

    BattleFriendPanel[] Rows(BattleFriendMenu menu)
    {
        // After 0.2 seconds, neither the no-internet panel nor the loading wheel may be showing,
        // so the rows read are the loaded list.
        mGame.Frames(0.2f);
        Assert.False(menu.NoInternet.activeSelf);
        Assert.False(menu.LoadingWheel.activeSelf);
        return menu.FriendsContainer.GetComponentsInChildren<BattleFriendPanel>();
    }

    /// <summary>
    /// Passing false skips the extra lobby wait in Lounge, so the caller can act before any room
    /// exists.
    /// </summary>
    MultiplayerLounge OpenRandomLounge(bool waitForLobby = true)
    {
        BattleFriendMenu menu = OpenHeadToHead();
        mGame.Frames(0.2f);
        menu.OnRandomMatch();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        MultiplayerLounge lounge = Lounge(waitForLobby);
        return lounge;
    }

    /// <summary>
    /// The lounge for hosting the friend, as the friend row leads there (the row's path is played in
    /// the challenge test).
    /// </summary>
    MultiplayerLounge OpenHostLounge(ChatRemoteUser friend)
    {
        // Skips the friend row by setting the model's friend, host mode and blade directly, then
        // passes through SELECT_BLADE to reach the lounge sub-menu. The blade select dialog is
        // hidden explicitly afterwards.
        mGame.GoTo(BaseState.StateType.INTRO);
        BattleMenuModel.Instance.FriendUsername = friend.UserId;
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_HOST;
        BattleMenuModel.Instance.PlayerBladeDescription = MyBlade();
        mGame.GoTo(BaseState.StateType.SELECT_BLADE);
        mGame.GoTo(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE);
        DialogManager.Instance.Hide("BladeSelectDialog");
        return Lounge();
    }

    MultiplayerLounge Lounge(bool waitForLobby = true)
    {
        // Waits up to 3 seconds for the lounge sub-menu, then by default gives it a tenth of a
        // second more before returning its component.
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU && BattleMenuModel.Instance.Menu == BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE, 3f);
        if (waitForLobby)
        {
            mGame.Frames(0.1f);
        }
        return Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<MultiplayerLounge>();
    }

    void BackFromLounge(MultiplayerLounge lounge)
    {
        Dialog<BattleMenuDialog>("BattleMenuDialog").Back();
        // Back from the lounge is synchronous: the model is on head-to-head at once, and 0.2
        // seconds are then given for the session to end.
        Assert.Equal(BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD, BattleMenuModel.Instance.Menu);
        mGame.Frames(0.2f);
    }

    FriendsListDialog OpenFriendsList()
    {
        Named(mGame);
        // If the game is already on the league screen it is reused; otherwise the screen is
        // reached from the title through the battle menu's "battle_league" choice.
        if (mGame.State != BaseState.StateType.BATTLE_LEAGUE)
        {
            mGame.GoTo(BaseState.StateType.INTRO);
            Dialog<IntroDialog>("Intro").OnBattle();
            mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
            Click(Dialog<BattleMenuDialog>("BattleMenuDialog"), "battle_league");
            mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_LEAGUE && DialogManager.Instance.GetDialog("BattleLeagueDialog") != null, 2f);
        }
        mGame.Frames(0.1f);
        Dialog<BattleLeagueDialog>("BattleLeagueDialog").ShowFriends();
        mGame.Frames(0.1f);
        return Dialog<FriendsListDialog>("FriendsListDialog");
    }

    /// <summary>
    /// Picks the words of the name on the rolladex, types the ID and confirms.
    /// </summary>
    void Confirm(AddFriendPanel panel, string user)
    {
        // The part of the id before '#' packs both name indices; BaseName(2, 3) gives 2 | 3 << 16
        // = 196610, and here 196610 & 0xffff = 2 and 196610 >> 16 = 3. The id must contain '#' and
        // a numeric first part, otherwise Split or int.Parse fails.
        int packed = int.Parse(user.Split('#')[0]);
        panel.OnFirstNameClick();
        panel.NameRolladex.SelectName(packed & 0xffff);
        panel.OnSecondNameClick();
        panel.NameRolladex.SelectName(packed >> 16);
        // The number after '#' is typed into the id field, and its edit-complete handler runs
        // before confirm.
        panel.PlayerIdInput.text = user.Split('#')[1];
        panel.OnIDEditComplete();
        panel.Confirm();
        mGame.Frames(0.1f);
    }

    // ------------------------------------------------------------------ players

    static string BaseName(int first, int second)
    {
        // Packs the first index in the low 16 bits and the second above them, the layout Confirm
        // unpacks. Because >> on an int keeps the sign, the round trip holds only while second
        // stays below 32768.
        return (first | (second << 16)).ToString();
    }

    string Request(ChatRemoteUser friend, out int arena)
    {
        // Only messages this player sent that begin with "b" count as challenges.
        Func<ChatRemoteUser.ReceivedMessage, bool> request = m => m.Sender == Me && ((string)m.Message).StartsWith("b");
        mGame.Until(() => friend.PrivateMessages.Any(request), 2f);
        // The last challenge is split after its "b"; for "babc#77|4", the room is "abc#77" and the
        // arena is 4.
        string[] parts = ((string)friend.PrivateMessages.Last(request).Message).Substring(1).Split('|');
        arena = int.Parse(parts[1]);
        return parts[0];
    }
}
