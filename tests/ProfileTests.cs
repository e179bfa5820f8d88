/*
 * Drives the running game through its title screen and checks what each screen shows, saves to
 * disk, sends to the server and logs as events. Every test shares one StartedGame through the
 * "game" collection, along with the singleton save data, server and achievement manager, so what
 * one test leaves behind is seen by the next. Open always starts from the title state and waits
 * for the dialog, Back returns to the title, and CompleteAnAchievement feeds deeds until the first
 * uncollected achievement is complete. Each test notes EngineHost.ErrorCount first and requires it
 * unchanged at the end.
 */
using System.Collections;
using System.Linq;
using Backend;
using UnityEngine;
using Xunit;

/// <summary>
/// The profile and name with the server's registration, the achievements with their Beymaster
/// points, the level-up notice with its reward, and the videos, each from the title screen; then the
/// rules they rest on: the name's parts, a reward unlocked once, an achievement collected once.
/// </summary>
[Collection("game")]
public class ProfileTests
{
    /// <summary>
    /// The shared running game, used to change state, pass frames and wait on conditions.
    /// </summary>
    readonly StartedGame mGame;

    public ProfileTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void ProfileNamesAndRegistersThePlayerAndTheHeaderShowsIt()
    {
        // Baseline of engine errors, compared at the end so any error logged during the test fails
        // it.
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        PlayerProfileDialog profile = Open<PlayerProfileDialog>(BaseState.StateType.PLAYER_PROFILE, "PlayerProfileDialog");

        // The player re-rolls a word, picks an icon and a colour, and turns the music off.
        string first = profile.FirstNamePanel.Name;
        profile.FirstNamePanel.GenerateName();
        // Re-rolling must change the word, or the later name check could pass on the old words.
        Assert.NotEqual(first, profile.FirstNamePanel.Name);
        // Captured after the re-roll and before confirming; the saved user name must be these
        // words followed by the server's suffix.
        string words = profile.FirstNamePanel.Name + profile.SecondNamePanel.Name;
        profile.OnSelectIcon(7);
        profile.OnSelectColor(2);
        bool music = save.MusicEnabled;
        profile.OnMusicToggle();
        // The toggle flips the setting, so Mute now equals the old MusicEnabled: music that was on
        // becomes muted.
        Assert.Equal(music, MusicManager.Instance.Mute);
        profile.OnConfirm();
        // Confirming registers the player and returns to the title; this waits for that within the
        // 5f limit.
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 5f);

        // The server gave the suffix, token and transfer code; all is saved on disk.
        Assert.True(save.NameSuffix > 0);
        // For example, words "AB" with suffix 12 must give the user name "AB12".
        Assert.Equal(words + save.NameSuffix, save.UserName);
        ServerUser account = GameServer.Instance.FindUser(save.NetworkUserName);
        Assert.Equal(save.UserToken, account.Token);
        Assert.Equal(save.TransferCode, account.TransferCode);
        // A new SaveLoadManager reads the file afresh, so these asserts check what was written to
        // disk rather than the values in memory.
        SaveLoadManager.SaveLoadRecord stats = new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("PlayerStats", false);
        Assert.Equal(save.NameSuffix, stats.GetSaveLoadField("NameSuffix", false).Integer);
        Assert.Equal(7, stats.GetSaveLoadField("ProfileIcon", false).Integer);
        // The saved colour is the entry at index 2 of IconColors, the one picked above.
        Assert.Equal(profile.IconColors[2], save.ProfileIconColor);
        // On disk the flag is the opposite of the value read before the toggle.
        Assert.Equal(!music, stats.GetSaveLoadField("MusicEnabled", false).Boolean);
        mGame.Until(() => ChatServer.Instance.CurrentState == ChatServer.State.Online, 10f);

        // Back on the profile, the header shows the name, the title and the coins; leaving with the
        // same words keeps the registration.
        profile = Open<PlayerProfileDialog>(BaseState.StateType.PLAYER_PROFILE, "PlayerProfileDialog");
        PlayerPanel header = profile.GetComponentInChildren<PlayerPanel>();
        // The header joins the user name and the translated title of the current Beymaster level
        // with " • "; the next line makes sure the key itself did not show through.
        Assert.Equal(save.UserName + " • " + Translator.Instance.Token("beymaster_level_" + BeymasterManager.Instance.Level), header.UserNameText.text);
        Assert.DoesNotContain("beymaster_level", header.UserNameText.text);
        // Coins use group separators in the current culture, so 12345 shows as "12,345".
        Assert.Equal(save.GetNumPoints().ToString("#,##0"), header.CoinsText.text);
        Assert.Equal(words, profile.FirstNamePanel.Name + profile.SecondNamePanel.Name);
        string networkName = save.NetworkUserName;
        // The second toggle restores the music setting read at the start, checked below.
        profile.OnMusicToggle();
        profile.OnConfirm();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 5f);
        // Confirming with unchanged words must not register again, so the network name stays as it
        // was.
        Assert.Equal(networkName, save.NetworkUserName);
        Assert.Equal(music, save.MusicEnabled);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void CompletedAchievementIsShownAndCollectedOnTheScreen()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        BaseAchievement achievement = CompleteAnAchievement(out int index);
        int points = save.BeymasterPoints;
        Assert.Equal(achievement.Target, achievement.Count);
        Assert.False(achievement.Rewarded);

        AchievementsDialog screen = Open<AchievementsDialog>(BaseState.StateType.ACHIEVEMENTS, "AchievementsDialog");
        // The achievement's index in the manager's list is also its line on the screen.
        string line = screen.AchievementsText.text.Split('\n')[index];
        // Translated text: no key shows.
        Assert.DoesNotContain("achievement", line);
        Assert.EndsWith(string.Format(Translator.Instance.Token("achievements_collect"), achievement.Reward), line.TrimEnd());

        // Events are counted before collecting so only the new ones are searched; Single fails on
        // none or on more than one.
        int events = LocalyticsUnity.Localytics.Events.Count;
        screen.OnCollect(index);
        Assert.Equal(points + achievement.Reward, save.BeymasterPoints);
        Assert.EndsWith(Translator.Instance.Token("achievements_collected"), screen.AchievementsText.text.Split('\n')[index].TrimEnd());
        LocalyticsUnity.Localytics.TaggedEvent tagged = LocalyticsUnity.Localytics.Events.Skip(events).Single(e => e.Name == "AchievementComplete");
        Assert.Equal(achievement.Type.ToString(), tagged.Attributes["Type"]);
        Assert.Equal(achievement.Reward.ToString(), tagged.Attributes["BladerPointReward"]);

        // Collecting may have crossed a level, which leaves a notice and reward open.
        CloseNotices();
        Back(screen);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void LevelUpOnTheAchievementsScreenShowsTheNoticeAndUnlocksItsReward()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        BaseAchievement achievement = CompleteAnAchievement(out int index);
        // Just short of level 5, whose reward is a blade skin (configuration 3).
        save.BeymasterPoints = BeymasterManager.kLevelPoints[4] - achievement.Reward;

        AchievementsDialog screen = Open<AchievementsDialog>(BaseState.StateType.ACHIEVEMENTS, "AchievementsDialog");
        screen.OnCollect(index);
        Assert.Equal(5, BeymasterManager.Instance.Level);
        BeymasterLevelUpDialog notice = (BeymasterLevelUpDialog)DialogManager.Instance.GetDialog("BeymasterLevelUpDialog");
        Assert.Equal(Translator.Instance.Token("beymaster_level_5").ToUpper(), notice.BladerNameText.text);

        // Confirming the notice opens the reward dialog for the level reached.
        notice.OnConfirm();
        RewardUnlockDialog reward = (RewardUnlockDialog)DialogManager.Instance.GetDialog("RewardUnlockDialog");
        Assert.True(reward.BladeSkinPanel.gameObject.activeSelf);
        Assert.False(reward.ArenaPanel.gameObject.activeSelf);
        // One slot holds it, whether it was owned before (bought or scanned) or not.
        Assert.Equal(1, save.mBladeSlots.Count(s => s.mConfigurationIds.Contains(3)));
        reward.OnConfirm();
        // Half a second passes so both dialogs can close; the achievements screen must be the same
        // instance as before.
        mGame.Frames(0.5f);
        Assert.Null(DialogManager.Instance.GetDialog("RewardUnlockDialog"));
        Assert.Null(DialogManager.Instance.GetDialog("BeymasterLevelUpDialog"));
        Assert.Same(screen, DialogManager.Instance.GetDialog("AchievementsDialog"));

        Back(screen);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void VideosAreListedOpenedAndWatched()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        VideosDialog videos = Open<VideosDialog>(BaseState.StateType.VIDEOS, "VideosDialog");
        string[] lines = videos.VideosText.text.Split('\n');
        // Each line starts with the translated title, separated from its status by two spaces.
        Assert.Equal(Translator.Instance.Token("video_" + videos.VideoIds[0]), lines[0].Split("  ")[0]);
        int events = LocalyticsUnity.Localytics.Events.Count;

        // One video closed early is opened but not watched; the other plays to its end.
        videos.OnOpenVideo(1);
        Assert.True(videos.VideoScreen.activeSelf);
        // Two seconds of play and then Back close video 1 before its end.
        mGame.Frames(2f);
        videos.Back();
        videos.OnOpenVideo(0);
        // The video's length plus half a second lets it play through; the screen then closes by
        // itself.
        mGame.Frames(videos.VideoSeconds[0] + 0.5f);
        Assert.False(videos.VideoScreen.activeSelf);

        Assert.True(save.HasPlayerLoadedVideo(videos.VideoIds[1]) && !save.HasPlayerWatchedVideo(videos.VideoIds[1]));
        Assert.True(save.HasPlayerWatchedVideo(videos.VideoIds[0]));
        Assert.False(save.NewVideosAvailable);
        Assert.EndsWith(Translator.Instance.Token("videos_watched"), videos.VideosText.text.Split('\n')[0].TrimEnd());
        // Both opened videos log VideoClicked then VideoWatched, even the one closed early; only
        // names starting with "Video" are compared.
        Assert.Equal(new[] { "VideoClicked", "VideoWatched", "VideoClicked", "VideoWatched" },
                     LocalyticsUnity.Localytics.Events.Skip(events).Select(e => e.Name).Where(n => n.StartsWith("Video")));
        // The last VideoWatched is video 0's, and its SecondsWatched is that video's full length.
        Assert.Equal(videos.VideoSeconds[0].ToString(), LocalyticsUnity.Localytics.Events.Last(e => e.Name == "VideoWatched").Attributes["SecondsWatched"]);

        Back(videos);
        SaveLoadManager.SaveLoadRecord stats = new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("PlayerStats", false);
        // The cleared flag must also be on disk after leaving the screen.
        Assert.False(stats.GetSaveLoadField("NewVideosAvailable", false).Boolean);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void NameIsTheTwoWordsWithTheSuffixTheServerGives()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // The player's name words, suffix, token and code are kept so the end of the test can
        // restore them for later tests.
        int[] words = { save.NameTumbler1, save.NameTumbler2, save.NameSuffix };
        string token = save.UserToken, code = save.TransferCode;

        // Another player registered the same two words first.
        string baseName = (3 | 70 << 16).ToString();
        // Registering this base name straight on the server takes a suffix first, as another
        // player would.
        int taken = GameServer.Instance.RegisterUser(baseName).Suffix;
        save.SetUserName(3, 70);
        // The registration enumerator is stepped to its end at once instead of running as a
        // coroutine.
        IEnumerator register = new DataManager.RegisterUser().Run();
        while (register.MoveNext())
        {
        }

        // The server must hand out a suffix other than the one already taken.
        Assert.NotEqual(taken, save.NameSuffix);
        Assert.Equal(NameGeneratorUtility.GetFirstName(3) + NameGeneratorUtility.GetSecondName(70) + save.NameSuffix, save.UserName);
        // For example, suffix 2 gives the network name "4587523#2".
        Assert.Equal(baseName + "#" + save.NameSuffix, save.NetworkUserName);
        // Chat signs in under the network name.
        Assert.Equal(save.NetworkUserName, save.ChatAuthValues.UserId);
        // Others read the name from the profile the server holds.
        ProfileInfo seen = new ProfileInfo();
        // The server keeps the profile as Base64 data; it is read back the way another player
        // would see it.
        seen.SetBase64Data(GameServer.Instance.FindUser(save.NetworkUserName).Profile);
        Assert.Equal(save.UserName, seen.GetReadableName());
        Assert.Equal(save.NetworkUserName, seen.BuildUserName());

        // Restores the saved player and writes it to disk so later tests find the registered name.
        save.SetUserName(words[0], words[1]);
        save.InitializeUser(token, words[2], code);
        save.SavePlayerData();
    }

    [Fact]
    public void LevelRewardIsUnlockedOnceAndAnAchievementCollectedOnce()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        BaseAchievement achievement = CompleteAnAchievement(out int index);
        // Just short of level 3, whose reward is the icons 4, 25 and 26.
        save.BeymasterPoints = BeymasterManager.kLevelPoints[2] - achievement.Reward;
        AchievementsDialog screen = Open<AchievementsDialog>(BaseState.StateType.ACHIEVEMENTS, "AchievementsDialog");
        int events = LocalyticsUnity.Localytics.Events.Count;
        screen.OnCollect(index);
        ((BeymasterLevelUpDialog)DialogManager.Instance.GetDialog("BeymasterLevelUpDialog")).OnConfirm();
        RewardUnlockDialog reward = (RewardUnlockDialog)DialogManager.Instance.GetDialog("RewardUnlockDialog");
        Assert.True(reward.IconSetPanel.gameObject.activeSelf);
        reward.OnConfirm();

        // Collected again: nothing is paid. Another achievement within the level: no notice.
        int points = save.BeymasterPoints;
        // A second collect of an already rewarded achievement pays nothing.
        screen.OnCollect(index);
        Assert.Equal(points, save.BeymasterPoints);
        // The first achievement is now rewarded, so the helper picks the next uncollected one.
        BaseAchievement next = CompleteAnAchievement(out int nextIndex);
        screen.OnCollect(nextIndex);
        Assert.Equal(points + next.Reward, save.BeymasterPoints);
        // The new points stay within level 3, so no notice opens.
        Assert.Equal(3, BeymasterManager.Instance.Level);
        Assert.Null(DialogManager.Instance.GetDialog("BeymasterLevelUpDialog"));
        // Two events, one per first collect; the repeated collect logs none.
        Assert.Equal(2, LocalyticsUnity.Localytics.Events.Skip(events).Count(e => e.Name == "AchievementComplete"));

        // The icons are saved, each once.
        SaveLoadManager.SaveLoadRecord stats = new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("PlayerStats", false);
        // Reads UnlockedPlayerIconId0, 1 and onward until the first missing field, at most 100
        // entries.
        int[] icons = Enumerable.Range(0, 100).Select(i => stats.GetSaveLoadField("UnlockedPlayerIconId" + i, false)).TakeWhile(f => f != null).Select(f => f.Integer).ToArray();
        // Each of icons 4, 25 and 26 appears exactly once.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { 4, 25, 26 }.Select(id => icons.Count(i => i == id)));
        Back(screen);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// Opens a screen as the title's buttons do.
    /// </summary>
    T Open<T>(BaseState.StateType state, string dialog) where T : DialogController
    {
        // Going to the title first makes every screen open from the same state the title's buttons
        // use.
        mGame.GoTo(BaseState.StateType.INTRO);
        GameStateManager.Instance.GetCurrentState().NextState(state, -1);
        // Waits until both the state has changed and the dialog exists, since either can come
        // first.
        mGame.Until(() => mGame.State == state && DialogManager.Instance.GetDialog(dialog) != null, 5f);
        return (T)DialogManager.Instance.GetDialog(dialog);
    }

    void Back(DialogController screen)
    {
        screen.Back();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 5f);
    }

    /// <summary>
    /// Confirms any level-up notice and reward left open.
    /// </summary>
    static void CloseNotices()
    {
        (DialogManager.Instance.GetDialog("BeymasterLevelUpDialog") as BeymasterLevelUpDialog)?.OnConfirm();
        (DialogManager.Instance.GetDialog("RewardUnlockDialog") as RewardUnlockDialog)?.OnConfirm();
    }

    /// <summary>
    /// Counts deeds, where the game counts them, until an active achievement not yet collected is
    /// complete.
    /// </summary>
    static BaseAchievement CompleteAnAchievement(out int index)
    {
        AchievementManager manager = AchievementManager.Instance;
        manager.SyncAchievements();
        // Syncing first keeps the list current; if every achievement is rewarded, FindIndex
        // returns -1 and the indexing below throws.
        index = System.Array.FindIndex(manager.Achievements, a => !a.Rewarded);
        BaseAchievement achievement = manager.Achievements[index];
        while (!achievement.IsComplete)
        {
            // Each pass records one deed of the achievement's type; the default case counts a
            // digital skin for every other type.
            switch (achievement.Type)
            {
            case AchievementManager.AchievementType.WinBattles: manager.CompleteMatch(null, null, true); break;
            case AchievementManager.AchievementType.CompleteTournaments: manager.CompleteTournament(null); break;
            case AchievementManager.AchievementType.CollectBasicOrbs: manager.CollectBasicOrb(); break;
            case AchievementManager.AchievementType.CollectAvatarAttackOrbs: manager.CollectAvatarAttackOrb(); break;
            case AchievementManager.AchievementType.UnlockDigitalArenas: manager.UnlockDigitalArena(null); break;
            default: manager.UnlockDigitalSkin(null); break;
            }
        }
        return achievement;
    }
}
