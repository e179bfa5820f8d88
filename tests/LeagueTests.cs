/*
 * Drives the battle league end to end on the shared started game. Each test names the player and
 * seeds leagues, invitations and scores straight on GameServer. It then walks the dialogs by
 * calling their handlers, and checks both the objects shown and what the server recorded. Other
 * players act through ChatRemoteUser private messages and PhotonRemoteActor events, which the
 * helpers at the end send, relay and wait on while stepping frames. Each test stores
 * EngineHost.ErrorCount first and demands it unchanged at the end. It also clears the leagues it
 * made, so the next test in the collection finds none. Server slots 1, 2 and 3 line up with the
 * dialog's league indexes 0, 1 and 2.
 */
using System;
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
/// The battle league, each job from the title screen through the battle menu's league button, the
/// other players being users of the server and chat stand-ins: entering with the invitation badge,
/// creating a league and inviting, answering invitations, the toy head-to-head and tournament, the
/// digital matches, the scoreboards, the league's end and quitting. Then the rules they rest on:
/// waiting members in the lists, a decline sent, the arena board's own row, a digital result posted
/// once.
/// </summary>
[Collection("game")]
public class LeagueTests
{
    /// <summary>
    /// The started game shared by the "game" collection; every test steps frames and changes state
    /// through it, so tests must leave it at the title with no leagues.
    /// </summary>
    readonly StartedGame mGame;

    public LeagueTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void TheLeagueButtonWithItsInvitationBadgeEntersTheLeagueTiles()
    {
        // Engine errors logged so far; the test fails at the end if any new one was logged while
        // it ran.
        int errors = EngineHost.ErrorCount;
        Named();
        string inviter = Register();
        // Server slot 2 is the week league, so the invitation shows on the week tile below while
        // the day tile stays not started.
        GameServer.Instance.CreateLeague(inviter, 2, new[] { Me });

        mGame.GoTo(BaseState.StateType.INTRO);
        Dialog<IntroDialog>("Intro").OnBattle();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        // A short pause so the battle menu has set its invite badge before it is read; the badge
        // counts the single invitation as "1".
        mGame.Frames(0.1f);
        BattleMenuMain main = Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<BattleMenuMain>();
        Assert.True(main.BattleLeagueInvites.activeSelf);
        Assert.Equal("1", main.BattleLeagueInviteCount.text);

        BattleLeagueDialog league = EnterLeague();
        Assert.True(Shown(league, "Splash"));
        league.ContinueFromSplash();
        Assert.True(Shown(league, "Loading"));
        // The tiles appear only after the loading view, so this waits up to 2 seconds instead of
        // asserting at once.
        mGame.Until(() => Shown(league, "_weekLeagueTile"), 2f);
        Assert.False(Shown(league, "Splash"));
        Assert.True(Tile(league, "_weekLeagueTile", "_invites"));
        Assert.Equal("1", Field<Text>(Field<BattleLeagueHexagon>(league, "_weekLeagueTile"), "_notificationCount").text);
        Assert.True(Tile(league, "_dayLeagueTile", "_notStarted"));

        // Going back must land on the battle menu; the title is then entered so the error count
        // compares a settled game.
        league.GoBack();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ALeagueIsCreatedWithAFriendStartsWhenTheFriendAcceptsAndInvitesMoreLater()
    {
        int errors = EngineHost.ErrorCount;
        Named();
        ChatRemoteUser friend = Friend(FriendStatus.Online), engaged = Friend(FriendStatus.Online);
        // Putting the second friend in a day league of their own is what makes them "engaged" in
        // the day-league picker below.
        ServerLeague other = GameServer.Instance.CreateLeague(engaged.UserId, 1, new string[0]);
        BattleLeagueDialog league = OpenLeague();

        // Friends already playing a day league are listed below a spacer, unselectable.
        league.SelectLeague(0);
        BattleLeagueFriendsList creator = Field<BattleLeagueFriendsList>(league, "_creator");
        mGame.Until(() => !Field<GameObject>(creator, "_loader").activeSelf, 2f);
        Assert.True(Shown(league, "_creator"));
        Assert.Contains(Readable(friend.UserId), Entries(creator));
        // SkipWhile keeps the spacer and everything after it, so this checks the engaged friend is
        // the only entry below the spacer and cannot be picked.
        Assert.Equal(new[] { Token("battle_league_duration_day_engaged"), Readable(engaged.UserId) + " (unavailable)" }, Entries(creator).SkipWhile(e => e != Token("battle_league_duration_day_engaged")));
        Pick(creator, friend.UserId);
        league.CreateLeague();
        mGame.Until(() => Shown(league, "_scoreboard"), 2f);

        // The league waits for the friend, who got the invite.
        Assert.True(Field<GameObject>(league, "_waitingForParticpants").activeSelf);
        // The created league sends the picked friend the private message "i"; Last picks the
        // newest one from this player.
        Assert.Equal("i", friend.PrivateMessages.Last(m => m.Sender == Me).Message);
        // Until the friend joins, the board has this player ranked 1 with 0, then the waiting
        // spacer, then the friend as "- name -" with no rank or score.
        Assert.Equal(new[] { "1 " + MyName + " 0", Token("battle_league_waiting"), "- " + Readable(friend.UserId) + " -" }, Rows(Field<BattleLeagueScoreboard>(league, "_scoreboard")));

        // The friend accepts and answers: the league has started.
        string leagueId = PlayerSaveDataManager.Instance.LoadLeagueSlot(0).LeagueId;
        Assert.True(GameServer.Instance.AcceptLeague(friend.UserId, leagueId));
        // Accepting on the server alone does not refresh this device; the friend's "r" message
        // prompts it, and a second of frames lets the board rebuild to two rows.
        friend.SendPrivateMessage(Me, "r");
        mGame.Frames(1f);
        Assert.False(Field<GameObject>(league, "_waitingForParticpants").activeSelf);
        Assert.Equal(2, Rows(Field<BattleLeagueScoreboard>(league, "_scoreboard")).Length);

        // More players are invited from the league menu; members are below a spacer.
        ChatRemoteUser more = Friend(FriendStatus.Online);
        league.ShowLeagueMenu();
        league.InviteNewPlayers();
        BattleLeagueFriendsList inviter = Field<BattleLeagueFriendsList>(league, "_inviter");
        mGame.Until(() => !Field<GameObject>(inviter, "_loader").activeSelf, 2f);
        // In the inviter list a friend who is already a member shows as unavailable, so only new
        // players can be picked.
        Assert.Contains(Readable(friend.UserId) + " (unavailable)", Entries(inviter));
        Pick(inviter, more.UserId);
        league.SendNewInvites();
        mGame.Until(() => !Field<GameObject>(league, "_genericLoading").activeSelf, 2f);
        Assert.Equal("i", more.PrivateMessages.Last(m => m.Sender == Me).Message);
        // A newly invited player is a member that is not active until they accept, and the board
        // lists them last as a waiting row.
        Assert.False(GameServer.Instance.FindLeague(leagueId).FindMember(more.UserId).IsActive);
        Assert.Equal("- " + Readable(more.UserId) + " -", Rows(Field<BattleLeagueScoreboard>(league, "_scoreboard")).Last());

        // Leave clears only leagues this player is in, so the engaged friend's separate league is
        // left here by hand.
        GameServer.Instance.LeaveLeague(engaged.UserId, other.Id);
        Leave(league);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void InvitationsArePagedShowTheInvitersNicknameAndOneIsDeclinedAndAnotherAccepted()
    {
        int errors = EngineHost.ErrorCount;
        Named();
        ChatRemoteUser friend = Friend(FriendStatus.Online);
        ChatRemoteUser stranger = new ChatRemoteUser(Register());
        // Both invitations go to server slot 3, the month league, so the month tile counts "2" and
        // SelectLeague(2) opens them.
        ServerLeague fromStranger = GameServer.Instance.CreateLeague(stranger.UserId, 3, new[] { Me });
        ServerLeague fromFriend = GameServer.Instance.CreateLeague(friend.UserId, 3, new[] { Me });
        // Friends are synced before opening the league so the inviting friend is known as a friend
        // and its nickname can be shown.
        SyncFriends(mGame);
        BattleLeagueDialog league = OpenLeague();
        Assert.Equal("2", Field<Text>(Field<BattleLeagueHexagon>(league, "_monthLeagueTile"), "_notificationCount").text);

        league.SelectLeague(2);
        BattleLeagueInvitations invitations = Field<BattleLeagueInvitations>(league, "_invitations");
        Assert.True(invitations.gameObject.activeSelf);
        // The slot icons mark which league the invitations are for; only the third, the month
        // league, is lit.
        Assert.Equal(new[] { false, false, true }, invitations._slotIcons.Select(i => i.activeSelf));
        Assert.Equal("1/2", Field<Text>(invitations, "_countText").text);
        // Invitations are shown in the order they were created: the stranger's first as "1/2", the
        // friend's second as "2/2".
        Assert.Equal(Readable(stranger.UserId), Field<Text>(invitations, "_userNameText").text);
        // The nickname line is hidden for a non-friend and shown only for the friend, where it
        // reads "PAL".
        Assert.False(Field<Text>(invitations, "_nickNameText").gameObject.activeSelf);
        invitations.Next();
        Assert.Equal("2/2", Field<Text>(invitations, "_countText").text);
        Assert.Equal(Readable(friend.UserId), Field<Text>(invitations, "_userNameText").text);
        Assert.True(Field<Text>(invitations, "_nickNameText").gameObject.activeSelf);
        Assert.Equal("PAL", Field<Text>(invitations, "_nickNameText").text);

        // The stranger's is declined, the friend's accepted: both are told, and the league starts.
        invitations.Previous();
        league.DeclineInvitation();
        Assert.Equal("1/1", Field<Text>(invitations, "_countText").text);
        Assert.Equal(Readable(friend.UserId), Field<Text>(invitations, "_userNameText").text);
        league.AcceptInvitation();
        mGame.Until(() => Shown(league, "_scoreboard"), 2f);
        Assert.False(invitations.gameObject.activeSelf);
        // Declining removes this player from the stranger's league entirely, while accepting makes
        // them an active member and starts the friend's league.
        Assert.Null(fromStranger.FindMember(Me));
        Assert.True(fromFriend.FindMember(Me).IsActive);
        Assert.True(fromFriend.IsStarted);
        // Both inviters get an "r" message from this player, whether their invitation was declined
        // or accepted.
        Assert.Equal("r", stranger.PrivateMessages.Last(m => m.Sender == Me).Message);
        Assert.Equal("r", friend.PrivateMessages.Last(m => m.Sender == Me).Message);
        Assert.False(Field<GameObject>(league, "_waitingForParticpants").activeSelf);

        // This player is no longer in the stranger's league, so Leave would miss it; it is left
        // here so no league outlives the test.
        GameServer.Instance.LeaveLeague(stranger.UserId, fromStranger.Id);
        Leave(league);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ToyMatchAndTournamentAreScoredByHandPostedAndShowTheScoreRankAndBracket()
    {
        int errors = EngineHost.ErrorCount;
        Named();
        string a = Register(), b = Register();
        // A started day league with two registered members; server slot 1 is opened with
        // SelectLeague(0).
        ServerLeague server = StartedLeague(1, a, b);
        BattleLeagueDialog league = OpenLeague();
        league.SelectLeague(0);
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);
        // Toy results are stored per arena, keyed by the current arena id read here.
        int arena = ArenaManager.Instance.GetCurrentArenaId();

        // Head-to-head: the other player wins a burst and a ring-out against this one.
        BattleLeagueFriendsList picker = ToyPicker(league, false);
        // Picking order matters: this player is picked first and the other second, and
        // PlayToyMatch with false makes the right-hand player win both rounds.
        Pick(picker, Me);
        Pick(picker, a);
        league.ConfirmOpponents();
        BattleLeagueToyBattler toy = Field<BattleLeagueToyBattler>(league, "_toyBattler");
        Assert.True(toy.gameObject.activeSelf);
        PlayToyMatch(toy, false);
        BattleLeagueScoreboard results = Field<BattleLeagueScoreboard>(toy, "_finalScores");
        mGame.Until(() => results.gameObject.activeSelf, 8f);
        mGame.Frames(0.1f);
        // A head-to-head gives the winner +300 and the loser +60, so the other player ends on 300
        // and this one on 60.
        Assert.Equal(new[] { "1 " + Readable(a) + " +300", "2 " + MyName + " +60" }, Rows(results));
        // Points are posted when the results are dismissed, after which the arena select comes
        // back and the server is read.
        toy.ResultsShown();
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);
        Assert.Equal(300, server.FindMember(a).ArenaScores[arena]);
        Assert.Equal(60, server.FindMember(Me).Score);

        // The score popup, then the rank popup (1st to 2nd).
        BattleLeagueScoreChange scoreChange = Field<BattleLeagueScoreChange>(league, "_scoreChange");
        Assert.True(scoreChange.gameObject.activeSelf);
        Assert.Equal("+60", Field<Text>(scoreChange, "_scoreChange").text);
        league.DismissScoreChange();
        BattleLeagueRankChange rankChange = Field<BattleLeagueRankChange>(league, "_rankChange");
        Assert.True(rankChange.gameObject.activeSelf);
        // Before the match all scores were 0 and this player was ranked 1; with 60 against 300 the
        // player falls to 2.
        Assert.Equal(new[] { "1", "2" }, new[] { rankChange._oldRankText.text, rankChange._newRankText.text });
        rankChange.Dismiss();

        // Tournament of three: one bye; this player wins the final.
        picker = ToyPicker(league, true);
        Pick(picker, Me);
        Pick(picker, a);
        Pick(picker, b);
        // The seeds are read in selection order before confirming, since the bracket places
        // players by this order.
        string[] seeds = picker.GetSelectedProfiles().Select(p => p.GetReadableName()).ToArray();
        league.ConfirmOpponents();
        BattleLeagueTournament bracket = Field<BattleLeagueTournament>(toy, "_tournament");
        mGame.Until(() => bracket.gameObject.activeSelf, 2f);
        // The first column lists seeds[0] with a bye ("-") and seeds[1] against seeds[2]; the
        // second column has seeds[0] waiting on "?".
        Assert.Equal(new[] { seeds[0] + "\n-\n" + seeds[1] + "\n" + seeds[2], seeds[0] + "\n?" }, Columns(bracket));
        // The first match is seeds[1] against seeds[2], and the left-hand player, seeds[1], wins
        // and joins seeds[0] in the final.
        PlayToyMatch(toy, true);
        mGame.Until(() => bracket.gameObject.activeSelf, 8f);
        Assert.Equal(new[] { seeds[0] + "\n" + seeds[1], "?" }, Columns(bracket).Skip(1));
        PlayToyMatch(toy, true);
        mGame.Until(() => results.gameObject.activeSelf, 10f);
        mGame.Frames(0.1f);
        // The tournament pays +600, +300 and +150 by final place; the left-hand player, seeds[0],
        // wins the final.
        Assert.Equal(new[] { "1 " + seeds[0] + " +600", "2 " + seeds[1] + " +300", "3 " + seeds[2] + " +150" }, Rows(results));
        toy.ResultsShown();
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);
        // Totals add both matches: this player 60 + 600 = 660, the first other 300 + 300 = 600,
        // the second 0 + 150 = 150; other seedings would give different totals.
        Assert.Equal(new[] { 660, 600, 150 }, new[] { Me, a, b }.Select(u => server.FindMember(u).Score).OrderByDescending(s => s).ToArray());
        Assert.Equal(660, server.FindMember(Me).Score);

        Leave(league);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void DigitalMatchesGoThroughBladeSelectIntoTheBattleAndBackToTheLeagueWithTheirPoints()
    {
        int errors = EngineHost.ErrorCount;
        Named();
        ChatRemoteUser rival = Friend(FriendStatus.Online);
        ServerLeague server = StartedLeague(1, rival.UserId);
        BattleLeagueDialog league = OpenLeague();
        league.SelectLeague(0);
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);

        // An exhibition against the AI, played to its summary.
        league.ConfirmArena();
        // The exhibition is the digital mode against the AI; it goes through blade select like a
        // battle from the battle menu.
        league.SelectDigital();
        league.SelectDigitalExhibition();
        Assert.True(Shown(league, "_exhibitionSelector"));
        league.ConfirmOpponents();
        SelectBlade();
        Assert.Equal(BaseState.StateType.BATTLEINTRO, mGame.Until(() => mGame.State == BaseState.StateType.BATTLEINTRO, 3f).Last());
        // Up to 400 seconds of frames so the AI battle can run to its summary.
        mGame.Until(SummaryIsOpen, 400f);
        int points = DigitalResults(out league);
        // An exhibition posts its points to this player's score for the arena the battle was
        // fought in, LastBattleArena.
        Assert.Equal(points, server.FindMember(Me).ArenaScores[BattleMenuState.LastBattleArena]);
        league.ContinueFromDigitalResults();
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);

        // A challenge to the online member: the request, the lounge hosting it, the battle.
        league.ConfirmArena();
        league.SelectDigital();
        league.SelectDigitalHeadToHead();
        BattleLeagueFriendsList picker = Field<BattleLeagueFriendsList>(league, "_particpantSelector");
        // The digital picker lists only the online member, with no spacer, since no member here is
        // offline or waiting.
        Assert.Equal(new[] { Readable(rival.UserId) }, Entries(picker));
        Pick(picker, rival.UserId);
        league.ConfirmOpponents();
        SelectBlade();
        // The challenge is a private message starting with "l" whose fields are split by "|": the
        // room name first and, in field 3, the value "0" checked below.
        string request = (string)Until(rival, m => m.StartsWith("l")).Message;
        string room = request.Substring(1).Split('|')[0];
        Assert.Equal("0", request.Split('|')[3]);
        // This device creates and hosts the room named in its request; the rival then joins it as
        // a non-host actor.
        mGame.Until(() => PhotonNetwork.room != null && PhotonNetwork.room.Name == room, 3f);
        MultiplayerLounge lounge = Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<MultiplayerLounge>();
        PhotonRemoteActor other = PhotonRemoteActor.Join(room, false);
        // The rival announces itself in slot 1 with this player's own blade parts, which is enough
        // for the lounge to show an opponent name.
        Send(other, (int)NetworkMessageType.PLAYER_INFO, new PlayerInfoMessage(Profile(rival.UserId), 1, MyBlade().Top, MyBlade().Middle, MyBlade().Bottom, 1, 1, 1));
        PlayUntil(other, () => lounge.OpponentNameText.text != "", 2f);
        lounge.OnReady();
        // After this device reports ready, the rival creates its blade in slot 1 so the battle
        // intro can start.
        Send(other, NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(1, MyBlade()));
        PlayUntil(other, () => mGame.State == BaseState.StateType.BATTLEINTRO, 2f);
        // The score before this battle, so the assertion below checks only the points this battle
        // added.
        int before = server.FindMember(Me).Score;
        PlayUntil(other, SummaryIsOpen, 400f);
        other.Leave();
        points = DigitalResults(out league);
        Assert.Equal(before + points, server.FindMember(Me).Score);
        league.ContinueFromDigitalResults();
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);

        // The member's challenge is answered: blade select as the challenged, into the member's room.
        mGame.GoTo(BaseState.StateType.INTRO);
        int arena = ArenaManager.Instance.GetCurrentArenaId();
        // The rival's challenge uses the same layout as this device's request: the room name, here
        // the rival's id with "#5", then the arena id, the rival's profile data and a final "0".
        rival.SendPrivateMessage(Me, "l" + rival.UserId + "#5|" + arena + "|" + Profile(rival.UserId).GetBase64Data() + "|0");
        mGame.Until(() => DialogManager.Instance.GetDialog("BattleRequestDialog") != null, 2f);
        Dialog<BattleRequestDialog>("BattleRequestDialog").Accept();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        // Accepting puts the battle menu in the challenged mode and selects league slot 0, the day
        // league the rival shares.
        Assert.Equal(BattleMenuModel.BattleMode.LEAGUE_CHALLENGED, BattleMenuModel.Instance.Mode);
        Assert.Equal(0, BattleLeagueDialog.CurrentLeagueSlotId);
        PhotonRemoteActor host = PhotonRemoteActor.Join(rival.UserId + "#5", false);
        SelectBlade();
        // The rival's actor joins first as host, so after blade select this device joins the same
        // room as a client; the server flag makes PlayUntil echo this device's events back.
        PlayUntil(host, () => NetworkConnectionManager.Instance.IsClient(), 3f, true);
        Assert.Equal(arena, ArenaManager.Instance.GetCurrentArenaId());
        Assert.Equal(rival.UserId + "#5", PhotonNetwork.room.Name);
        // The member's device hosts: it syncs, shows itself, sends its blade 0 and starts the battle.
        lounge = Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<MultiplayerLounge>();
        // The host's sync message and its player info in slot 0 come before the lounge can show
        // the opponent.
        Send(host, -1000, new SyncPlayersMessage(10));
        Send(host, (int)NetworkMessageType.PLAYER_INFO, new PlayerInfoMessage(Profile(rival.UserId), 0, MyBlade().Top, MyBlade().Middle, MyBlade().Bottom, 1, 1, 1));
        PlayUntil(host, () => lounge.OpponentNameText.text != "", 2f, true);
        // Events counted before OnReady so that only what this device sends after it is relayed by
        // the loop below.
        int sent = host.ReceivedEvents.Count;
        lounge.OnReady();
        // The host relays the blade this device sent, as the game's server does.
        foreach (PhotonRemoteActor.ReceivedEvent e in host.ReceivedEvents.Skip(sent).Where(e => e.Code == 1).ToArray())
        {
            host.RaiseEvent(1, e.Content);
        }
        PlayUntil(host, () => BladeManager.Instance.GetLocalBlade() != null, 2f, true);
        Send(host, NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(0, MyBlade()));
        Send(host, (int)NetworkMessageType.STATECHANGE, new StateChangeMessage((int)BaseState.StateType.BATTLEINTRO, arena));
        PlayUntil(host, () => mGame.State == BaseState.StateType.BATTLEINTRO, 2f, true);
        // The challenged device plays blade 1, since the host took blade 0.
        Assert.Equal(1, BladeManager.Instance.GetLocalBlade().Id);
        before = server.FindMember(Me).Score;
        // The host's device launches each round (after the intro and after each round's results)
        // and ends each lock-up, the parts the game leaves to the server.
        BaseState.StateType seen = mGame.State;
        float since = 0, clash = 0;
        PlayUntil(host, () =>
        {
            // since counts the seconds spent in the current state and is reset to 0 whenever the
            // state changes.
            since = seen == mGame.State ? since + GameScene.FrameTime : 0;
            seen = mGame.State;
            // clash counts the seconds the timing multiplier has been 0, the stall a lock-up
            // causes, and resets once it is nonzero again.
            clash = TimingManager.Instance.GetMultiplier() == 0 ? clash + GameScene.FrameTime : 0;
            // && binds tighter than ||, so this fires after 5 seconds in the intro, or after 5
            // seconds in results while the match is not over.
            if (since > 5f && (seen == BaseState.StateType.BATTLEINTRO || seen == BaseState.StateType.RESULTS && !MatchManager.Instance.MatchIsOver()))
            {
                // From results the launch carries 0 and from the intro -1; setting since to -60
                // stops a repeat until the state changes and resets it.
                Send(host, (int)NetworkMessageType.STATECHANGE, new StateChangeMessage((int)BaseState.StateType.LAUNCH, seen == BaseState.StateType.RESULTS ? 0 : -1));
                since = -60f;
            }
            if (clash > 5f)
            {
                // The clash is ended after 5 stalled seconds, and clash set to -60 keeps it from
                // being sent again during the same stall.
                Send(host, (int)NetworkMessageType.CLASH_OVER, new ClashOverMessage(0));
                clash = -60f;
            }
            return SummaryIsOpen();
        }, 400f, true);
        // The host leaves once the summary is open, before the results are read, so the room does
        // not outlive the battle.
        host.Leave();
        points = DigitalResults(out league);
        Assert.Equal(before + points, server.FindMember(Me).Score);
        league.ContinueFromDigitalResults();
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);
        Leave(league);

        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheLeagueBoardRanksItsMembersAndEachArenaBoardShowsItsTopThreeAndTheOwnRow()
    {
        int errors = EngineHost.ErrorCount;
        Named();
        string[] others = { Register(), Register(), Register() };
        // Server slot 2 is the week league, opened below with SelectLeague(1).
        ServerLeague server = StartedLeague(2, others);
        int arena = ArenaManager.Instance.GetArenaDescs()[0].Id;
        int[] scores = { 900, 800, 700 };
        for (int i = 0; i < 3; i++)
        {
            // All four scores go to the same arena, the first one listed, which is then made
            // current so the arena board shows it.
            GameServer.Instance.AddScore(server.Id, others[i], arena, scores[i]);
        }
        GameServer.Instance.AddScore(server.Id, Me, arena, 660);
        PlayerSaveDataManager.Instance.CurrentArena = arena;

        BattleLeagueDialog league = OpenLeague();
        league.SelectLeague(1);
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);
        // The league board orders the members by score: 900, 800, 700, and this player 4th with
        // 660.
        Assert.Equal(new[] { "1 " + Readable(others[0]) + " 900", "2 " + Readable(others[1]) + " 800", "3 " + Readable(others[2]) + " 700", "4 " + MyName + " 660" },
            Rows(Field<BattleLeagueScoreboard>(league, "_scoreboard")));
        BattleLeagueArenaScoreboard arenaBoard = Field<BattleLeagueArenaScoreboard>(league, "_arenaScoreboard");
        Assert.Equal(ArenaManager.Instance.GetCurrentArenaName(), Field<Text>(arenaBoard, "_arenaName").text);
        // The arena board shows the top three, an empty spacer row, then this player's own row
        // even though it is outside the top three.
        Assert.Equal(new[] { "1 " + Readable(others[0]) + " 900", "2 " + Readable(others[1]) + " 800", "3 " + Readable(others[2]) + " 700", "", "4 " + MyName + " 660" },
            Rows(Field<BattleLeagueScoreboard>(arenaBoard, "_scoreboard")));

        Leave(league);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void AFinishedLeagueShowsItsPodiumAndOwnPlaceAndQuittingLeavesIt()
    {
        int errors = EngineHost.ErrorCount;
        Named();
        string a = Register(), b = Register();
        ServerLeague server = StartedLeague(3, a, b);
        int arena = ArenaManager.Instance.GetCurrentArenaId();
        GameServer.Instance.AddScore(server.Id, a, arena, 500);
        GameServer.Instance.AddScore(server.Id, Me, arena, 300);
        // An end date a minute in the past makes the month league finished, so its tile shows
        // complete and opening it shows the podium.
        server.EndDate = DateTime.UtcNow.AddMinutes(-1);

        BattleLeagueDialog league = OpenLeague();
        Assert.True(Tile(league, "_monthLeagueTile", "_complete"));
        league.SelectLeague(2);
        Assert.True(Shown(league, "_finalResults"));
        BattleLeagueFinalResults podium = Field<BattleLeagueFinalResults>(league, "_finalResults");
        // The podium orders by score: the first other with 500, this player with 300, the second
        // other with 0 as third.
        Assert.Equal(new[] { Readable(a), MyName, Readable(b) }, new[] { "_first", "_second", "_third" }.Select(f => Name(Field<ProfileDisplay>(podium, f))));
        Assert.Equal(new[] { "500", "300", "0" }, new[] { "_firstScore", "_secondScore", "_thirdScore" }.Select(f => Field<Text>(podium, f).text));
        // This player's place is given as "2 of 3": their rank, then the number of members.
        Assert.Equal("2 of 3", Field<Text>(podium, "_ownPlace").text);
        league.ContinueFromFinalResults();
        // Continuing from the podium leaves the arena scoreboard in view and hides the final
        // results.
        Assert.True(Shown(league, "_arenaScoreboard"));
        Assert.False(Shown(league, "_finalResults"));

        league.ShowLeagueMenu();
        league.ShowQuitConfirm();
        Assert.True(Field<GameObject>(league, "_quitConfirmPrompt").activeSelf);
        league.QuitLeague();
        mGame.Until(() => Shown(league, "_monthLeagueTile"), 2f);
        // Quitting removes this player from the server's league, and the month tile goes back to
        // not started.
        Assert.Null(server.FindMember(Me));
        Assert.True(Tile(league, "_monthLeagueTile", "_notStarted"));
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    // ------------------------------------------------------------------ rules

    [Fact]
    public void WaitingMembersAreListedBelowASpacerAndNeverPickedForPoints()
    {
        int errors = EngineHost.ErrorCount;
        Named();
        // One friend online and one offline, both joined; the extra registered player is only
        // invited, so stays a waiting member.
        ChatRemoteUser online = Friend(FriendStatus.Online), offline = Friend(FriendStatus.Offline);
        string waiting = Register();
        ServerLeague server = StartedLeague(1, online.UserId, offline.UserId);
        // The invitation is sent after the league has started, so the waiting player is added
        // without changing the three active members.
        GameServer.Instance.InviteToLeague(Me, server.Id, new[] { waiting });
        BattleLeagueDialog league = OpenLeague();
        league.SelectLeague(0);
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);

        // The board: the waiting member below "waiting", with no rank or score.
        Assert.Equal(new[] { Token("battle_league_waiting"), "- " + Readable(waiting) + " -" }, Rows(Field<BattleLeagueScoreboard>(league, "_scoreboard")).Skip(3));
        // The toy picker: joined members only.
        BattleLeagueFriendsList picker = ToyPicker(league, false);
        Assert.DoesNotContain(Readable(waiting), Entries(picker));
        // Three entries are this player and the two joined friends; the waiting member is left out
        // of toy matches.
        Assert.Equal(3, Entries(picker).Length);
        // The digital picker: the offline member below a spacer, unselectable.
        league.GoBack();
        league.GoBack();
        league.SelectDigital();
        league.SelectDigitalHeadToHead();
        mGame.Frames(0.1f);
        // The picker object read for the toy match is the same _particpantSelector, now refilled:
        // online members first, then an offline spacer and offline members as unavailable.
        Assert.Equal(new[] { Readable(online.UserId), Token("common_offline"), Readable(offline.UserId) + " (unavailable)" }, Entries(picker));

        Leave(league);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ADeclineIsSentWhenTheLastIsDeclinedWhenTheOverlayIsClosedAndWhenAnotherIsAccepted()
    {
        int errors = EngineHost.ErrorCount;
        Named();
        // One dialog is used for all three ways; each round makes two fresh invitations and goes
        // through the splash again to see them.
        BattleLeagueDialog league = OpenLeague();
        foreach (string way in new[] { "last", "close", "accept" })
        {
            ChatRemoteUser first = new ChatRemoteUser(Register()), second = new ChatRemoteUser(Register());
            ServerLeague declined = GameServer.Instance.CreateLeague(first.UserId, 1, new[] { Me });
            ServerLeague kept = GameServer.Instance.CreateLeague(second.UserId, 1, new[] { Me });
            Splash(league);
            league.SelectLeague(0);
            // The first invitation shown is the first created, so this decline always hits the
            // declined league.
            league.DeclineInvitation();
            if (way == "last")
            {
                league.DeclineInvitation();
            }
            else if (way == "close")
            {
                // Hiding the invitations after one decline must still send the decline, while the
                // second invitation stays pending.
                league.HideInvites();
            }
            else
            {
                league.AcceptInvitation();
            }
            mGame.Frames(1f);
            Assert.Null(declined.FindMember(Me));
            Assert.Equal("r", first.PrivateMessages.Last(m => m.Sender == Me).Message);
            // Only closing leaves the kept invitation pending, that is, a member that is not
            // active; declining the last removes it too.
            Assert.Equal(way == "close", kept.FindMember(Me) != null && !kept.FindMember(Me).IsActive);
            // Only accepting makes this player an active member of the kept league, which opens
            // its arena select.
            Assert.Equal(way == "accept", kept.FindMember(Me) != null && kept.FindMember(Me).IsActive);
            if (way == "accept")
            {
                Assert.True(Shown(league, "_arenaSelect"));
            }
            else
            {
                // Closing keeps the day tile showing invitations with a count of 1; declining both
                // leaves it not started.
                Assert.True(Tile(league, "_dayLeagueTile", way == "close" ? "_invites" : "_notStarted"));
                Assert.True(way == "last" || Field<Text>(Field<BattleLeagueHexagon>(league, "_dayLeagueTile"), "_notificationCount").text == "1");
            }
            // Both leagues and this player's membership are cleared so the next round starts with
            // no invitations.
            GameServer.Instance.LeaveLeague(first.UserId, declined.Id);
            GameServer.Instance.LeaveLeague(Me, kept.Id);
            GameServer.Instance.LeaveLeague(second.UserId, kept.Id);
        }
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheArenaBoardShowsTheOwnRowAfterTheTopThreeWhereverThePlayerIs()
    {
        int errors = EngineHost.ErrorCount;
        Named();
        LeagueArenaScoreboard scores = new LeagueArenaScoreboard();
        ProfileInfo me = PlayerSaveDataManager.Instance.PlayerProfile;
        // The arena board is driven directly through LoadArenaScores, so no league needs to exist
        // on the server.
        BattleLeagueScoreboard board = Field<BattleLeagueScoreboard>(Field<BattleLeagueArenaScoreboard>(OpenLeague(), "_arenaScoreboard"), "_scoreboard");
        ProfileInfo[] others = Enumerable.Range(0, 5).Select(i => Profile(Register())).ToArray();
        // The positions at which this player is placed: 1 and 3 inside the top three, 4 and 6
        // below it, and 0 meaning not in the list at all.
        foreach (int place in new[] { 1, 3, 4, 6, 0 })
        {
            // The other five players score 1000, 900, 800, 700 and 600 in that order.
            List<LeaguePlayer> players = others.Select((p, i) => new LeaguePlayer(p, 1000 - 100 * i)).ToList();
            if (place > 0)
            {
                // Insert at place - 1, so place 6 puts this player after all five others; the
                // board ranks by list order, not by the 660.
                players.Insert(place - 1, new LeaguePlayer(me, 660));
            }
            scores.Players = players.ToArray();
            board.LoadArenaScores(scores);
            mGame.Frames(0.05f);
            string[] rows = Rows(board);
            // Inside the top three only three rows are shown; otherwise three rows, a spacer and
            // the player's own row make five.
            Assert.Equal(place >= 1 && place <= 3 ? 3 : 5, rows.Length);
            // When absent, the own row is still shown, ranked after all five others as 6 with a
            // score of 0.
            Assert.Equal(place == 0 ? "6 " + MyName + " 0" : place + " " + MyName + " 660", rows.Single(r => r.Contains(MyName)));
        }
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ADigitalResultIsPostedOnceAndABackedOutChallengerCanBeChallengedAgain()
    {
        int errors = EngineHost.ErrorCount;
        Named();
        ChatRemoteUser rival = Friend(FriendStatus.Online);
        ServerLeague server = StartedLeague(1, rival.UserId);
        BattleLeagueDialog league = OpenLeague();
        league.SelectLeague(0);
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);

        // The challenger backs out of blade select: the league's digital menu again, and online.
        league.ConfirmArena();
        league.SelectDigital();
        league.SelectDigitalHeadToHead();
        Pick(Field<BattleLeagueFriendsList>(league, "_particpantSelector"), rival.UserId);
        league.ConfirmOpponents();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        // During blade select for a league challenge the player's chat status is InMultiplayer;
        // backing out must return it to Online.
        Assert.Equal(FriendStatus.InMultiplayer, ChatServer.Instance.GetFriendStatus(Me));
        ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).GoBack();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_LEAGUE, 2f);
        mGame.Frames(0.5f);
        league = Dialog<BattleLeagueDialog>("BattleLeagueDialog");
        // Backing out of blade select returns to the league's digital menu, not to the battle
        // menu.
        Assert.True(Shown(league, "DigitalGame"));
        Assert.Equal(FriendStatus.Online, ChatServer.Instance.GetFriendStatus(Me));
        // A new challenge arriving after the back-out still opens a request dialog, so this device
        // can be challenged again; it is declined.
        rival.SendPrivateMessage(Me, "lroom|" + ArenaManager.Instance.GetCurrentArenaId() + "|" + Profile(rival.UserId).GetBase64Data() + "|0");
        mGame.Until(() => DialogManager.Instance.GetDialog("BattleRequestDialog") != null, 2f);
        Dialog<BattleRequestDialog>("BattleRequestDialog").Decline();
        mGame.Frames(0.1f);

        // A result is posted as the results show, and not again on continuing.
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.LEAGUE_EXHIBITION;
        mGame.GoTo(BaseState.StateType.RESULTS);
        ((BattleResultsState)GameStateManager.Instance.GetCurrentState()).Continue();
        int points = DigitalResults(out league);
        league.ContinueFromDigitalResults();
        mGame.Until(() => Shown(league, "_arenaSelect"), 2f);
        // The league is new, so its score equals the points exactly once; posting on the results
        // and again on continuing would double it.
        Assert.Equal(points, server.FindMember(Me).Score);

        Leave(league);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    // ------------------------------------------------------------------ screens

    BattleLeagueDialog EnterLeague()
    {
        // The league button opens both the league state and its dialog; the wait covers the two,
        // and a short pause lets the dialog lay out.
        Click(Dialog<BattleMenuDialog>("BattleMenuDialog"), "battle_league");
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_LEAGUE && DialogManager.Instance.GetDialog("BattleLeagueDialog") != null, 2f);
        mGame.Frames(0.1f);
        return Dialog<BattleLeagueDialog>("BattleLeagueDialog");
    }

    /// <summary>
    /// From the title through the battle menu's league button and the splash to the tiles.
    /// </summary>
    BattleLeagueDialog OpenLeague()
    {
        mGame.GoTo(BaseState.StateType.INTRO);
        Dialog<IntroDialog>("Intro").OnBattle();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        BattleLeagueDialog league = EnterLeague();
        Splash(league);
        return league;
    }

    void Splash(BattleLeagueDialog league)
    {
        // The day tile is the first to show once the splash is continued, so seeing it means the
        // tiles are ready.
        league.ContinueFromSplash();
        mGame.Until(() => Shown(league, "_dayLeagueTile"), 2f);
    }

    /// <summary>
    /// Leaves every league on the server and goes to the title.
    /// </summary>
    void Leave(BattleLeagueDialog league)
    {
        // Every member of each league is removed, so the league is gone for all players and not
        // just left by this one.
        foreach (ServerLeague l in GameServer.Instance.GetLeagues(Me))
        {
            // A copy of the members is enumerated, as each LeaveLeague changes the league's
            // members.
            foreach (ServerLeagueMember m in l.Members.ToList())
            {
                GameServer.Instance.LeaveLeague(m.UserName, l.Id);
            }
        }
        mGame.GoTo(BaseState.StateType.INTRO);
    }

    BattleLeagueFriendsList ToyPicker(BattleLeagueDialog league, bool tournament)
    {
        // The arena is confirmed and the toy mode chosen before a toy picker is filled, and a
        // tenth of a second lets the list build.
        league.ConfirmArena();
        league.SelectToy();
        if (tournament)
        {
            league.SelectToyTournament();
        }
        else
        {
            league.SelectToyHeadToHead();
        }
        mGame.Frames(0.1f);
        return Field<BattleLeagueFriendsList>(league, "_particpantSelector");
    }

    /// <summary>
    /// Two rounds scored by hand: a burst and a ring-out for the left or the right player.
    /// </summary>
    void PlayToyMatch(BattleLeagueToyBattler toy, bool leftWins)
    {
        GameObject controls = Field<GameObject>(toy, "_battleControls");
        // Each toy match is two rounds, one ending in a burst and one in a ring-out, and one side
        // wins both.
        foreach (string finish in new[] { "Burst", "RingOut" })
        {
            // The round controls are hidden between rounds, so each round waits up to 8 seconds
            // for them to be shown again.
            mGame.Until(() => controls.activeInHierarchy, 8f);
            if (leftWins)
            {
                toy.LeftSelectFinsh();
                toy.LeftWin(finish);
            }
            else
            {
                toy.RightSelectFinish();
                toy.RightWin(finish);
            }
        }
    }

    void SelectBlade()
    {
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        // Half a second lets the blade select dialog come up before a blade is chosen.
        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
    }

    /// <summary>
    /// From the summary to the league's results of the match; the points shown.
    /// </summary>
    int DigitalResults(out BattleLeagueDialog league)
    {
        // The summary is continued only if it is still open; a caller that continued it already
        // goes straight to waiting for the league.
        if (mGame.State == BaseState.StateType.RESULTS && SummaryIsOpen())
        {
            ((BattleResultsState)GameStateManager.Instance.GetCurrentState()).Continue();
        }
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_LEAGUE, 2f);
        mGame.Frames(0.5f);
        league = Dialog<BattleLeagueDialog>("BattleLeagueDialog");
        // The results screen must be showing, and its points text must be the same total prefixed
        // with "+".
        Assert.True(Shown(league, "_digitalResults"));
        BattleLeagueDigitalResults results = Field<BattleLeagueDigitalResults>(league, "_digitalResults");
        Assert.Equal("+" + results.TotalPoints, Field<Text>(results, "_pointsText").text);
        return results.TotalPoints;
    }

    static bool Shown(BattleLeagueDialog league, string child)
    {
        // A child that is missing makes the gameObject read throw, failing the test instead of
        // returning false.
        return league.transform.Find(child).gameObject.activeSelf;
    }

    static bool Tile(BattleLeagueDialog league, string tile, string look)
    {
        // A tile shows one of several looks, such as _invites, _notStarted or _complete; this
        // reads whether the given one is active.
        return Field<GameObject>(Field<BattleLeagueHexagon>(league, tile), look).activeSelf;
    }

    static string Name(ProfileDisplay display)
    {
        return Field<Text>(display, "_userNameText").text;
    }

    /// <summary>
    /// A picker's entries as shown: spacer texts and names, "(unavailable)" for those not selectable.
    /// </summary>
    static string[] Entries(BattleLeagueFriendsList list)
    {
        List<string> entries = new List<string>();
        foreach (Transform t in Field<Transform>(list, "_friendsListRoot"))
        {
            BattleLeagueSpacerPanel spacer = t.GetComponent<BattleLeagueSpacerPanel>();
            BattleLeagueFriendPanel panel = t.GetComponent<BattleLeagueFriendPanel>();
            if (spacer != null)
            {
                entries.Add(Field<Text>(spacer, "_text").text);
            }
            else if (panel != null)
            {
                // A friend panel becomes its name, with " (unavailable)" added when its
                // unavailable marker is active.
                entries.Add(Name(Field<ProfileDisplay>(panel, "_profile")) + (Field<GameObject>(panel, "_unavailable").activeSelf ? " (unavailable)" : ""));
            }
        }
        return entries.ToArray();
    }

    static void Pick(BattleLeagueFriendsList list, string user)
    {
        // Exactly one panel must carry the user's name; none or several make Single throw and fail
        // the test.
        Field<Transform>(list, "_friendsListRoot").GetComponentsInChildren<BattleLeagueFriendPanel>().Single(p => p.UserName == user).OnClick();
    }

    /// <summary>
    /// A board's rows as shown: "rank name score" (rank 1 by its trophy), spacers by their text.
    /// </summary>
    static string[] Rows(BattleLeagueScoreboard board)
    {
        List<string> rows = new List<string>();
        foreach (Transform t in Field<Transform>(board, "_listRoot"))
        {
            BattleLeagueSpacerPanel spacer = t.GetComponent<BattleLeagueSpacerPanel>();
            BattleLeagueScoreboardPanel panel = t.GetComponent<BattleLeagueScoreboardPanel>();
            if (spacer != null)
            {
                // A spacer with no text becomes an empty row, which is how the arena board's gap
                // before the own row reads as "".
                rows.Add(Field<Text>(spacer, "_text").text ?? "");
            }
            else if (panel != null)
            {
                // The first place shows a trophy in place of rank text, so an active trophy counts
                // as rank "1".
                string rank = Field<GameObject>(panel, "_trophy").activeSelf ? "1" : Field<Text>(panel, "_rankText").text;
                // Each row reads "rank name score", for example "2 " + MyName + " +60" on a
                // results board.
                rows.Add(rank + " " + Name(Field<ProfileDisplay>(panel, "_profile")) + " " + Field<Text>(panel, "_scoreText").text);
            }
        }
        return rows.ToArray();
    }

    static string[] Columns(BattleLeagueTournament bracket)
    {
        // One entry per bracket column, in child order, each the column's full text with its lines
        // joined by "\n".
        return Field<Transform>(bracket, "_bracketRoot").Cast<Transform>().Select(t => t.GetComponent<Text>().text).ToArray();
    }

    // ------------------------------------------------------------------ the other players

    string MyName
    {
        // The same readable name the boards show for this player, so rows can be compared as text.
        get { return Profile(Me).GetReadableName(); }
    }

    static string Token(string key)
    {
        return Translator.Instance.Token(key);
    }

    /// <summary>
    /// The player named and the chat online (OtherPlayers.Named), and no league a test left behind.
    /// </summary>
    void Named()
    {
        // Earlier tests in the shared game may have left this player in leagues; leaving them all
        // makes the tiles start empty.
        OtherPlayers.Named(mGame);
        foreach (ServerLeague l in GameServer.Instance.GetLeagues(Me))
        {
            GameServer.Instance.LeaveLeague(Me, l.Id);
        }
    }

    /// <summary>
    /// A started league of the server slot that this player owns and the others have joined.
    /// </summary>
    ServerLeague StartedLeague(int slot, params string[] others)
    {
        // Accepting is asserted for each member so a failed join shows here and not later as a
        // wrong board.
        ServerLeague league = GameServer.Instance.CreateLeague(Me, slot, others);
        foreach (string other in others)
        {
            Assert.True(GameServer.Instance.AcceptLeague(other, league.Id));
        }
        return league;
    }

    ChatRemoteUser.ReceivedMessage Until(ChatRemoteUser user, Func<string, bool> message)
    {
        // Waits up to 3 seconds for a message from this player that matches, then returns the
        // newest such message.
        mGame.Until(() => user.PrivateMessages.Any(m => m.Sender == Me && message((string)m.Message)), 3f);
        return user.PrivateMessages.Last(m => m.Sender == Me && message((string)m.Message));
    }

    /// <summary>
    /// The other device as client of this one's room: its messages stamped for frame 0, its
    /// heartbeat every 40 frames.
    /// </summary>
    static void Send(PhotonRemoteActor other, int id, NetworkMessageBase message)
    {
        int size = 0;
        // The message is encoded for frame 0 and its length comes back in size; only the first
        // size bytes are the message.
        byte[] data = NetworkMessageManager.Instance.CreateMessageData(message, id, 0, ref size);
        // Event code 1 carries game messages; the PlayUntil relay also sends only events of this
        // code.
        other.RaiseEvent(1, data.Take(size).ToArray());
    }

    /// <summary>
    /// Steps frames with the other device as client (heartbeats) or as server (relaying back what
    /// this one sends, as the game's server does).
    /// </summary>
    void PlayUntil(PhotonRemoteActor other, Func<bool> done, float limit, bool server = false)
    {
        // relayed marks how many events the other device has already seen, so each event sent by
        // this device is echoed only once.
        int frames = 0, relayed = other.ReceivedEvents.Count;
        // done is checked before each step, so no frame is stepped if it already holds; limit is
        // in seconds of game time.
        for (float time = 0; time < limit && !done(); time += GameScene.FrameTime)
        {
            EngineHost.Step(GameScene.FrameTime);
            if (server)
            {
                foreach (PhotonRemoteActor.ReceivedEvent e in other.ReceivedEvents.Skip(relayed).Where(e => e.Code == 1).ToArray())
                {
                    // Relaying raises each new code 1 event back with its content unchanged, as
                    // the host would.
                    other.RaiseEvent(1, e.Content);
                }
                relayed = other.ReceivedEvents.Count;
            }
            else if (++frames % 40 == 0)
            {
                Send(other, -2000, new GenericIntMessage(0));
            }
        }
        // The test fails if the limit ran out first, with the current state as the message.
        Assert.True(done(), mGame.State.ToString());
    }
}
