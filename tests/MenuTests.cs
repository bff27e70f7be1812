/*
 * Drives the main menu from a fresh boot and checks each service through what it leaves behind: UI
 * objects shown or hidden, the printed screen, captured log lines, analytics events in Sent.Sent,
 * Log.csv and saved data. Several tests change saved data and then call Boot again, so the menu is
 * built from the changed data. Tests that read Log.csv do so last, because LogCsv ends the game.
 * Timed behaviour (intro, music fade, loader timeout, demo sign-in) is checked by waiting to just
 * before and just after each expected moment.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Sent = UnityEngine.Analytics.Analytics;

/// <summary>
/// The main menu's jobs (services, intro, texts, quality, music, the loader, the log, analytics, the level list, XP,
/// sign-in, achievements, leaderboards, ads, links and exit, screenshots), played from the host's start.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Joins the sent event keys with "|" so a whole sequence can be compared in one string. The
    /// base constructor clears Sent.Sent, so the sequence starts with this test's boot.
    /// </summary>
    static string Views() { return string.Join("|", Sent.Sent.Select(e => e.Key)); }
    static Levels_Manager Levels { get { return Levels_Manager.GetInstance(); } }

    [Fact]
    public void M1_BootRunsTheServicesAndShowsOnlyTheMenuLayers()
    {
        Boot();
        Assert.Contains(Log, l => l.StartsWith("Respawner - OK"));
        Assert.Contains(Log, l => l.StartsWith("Signals - OK"));
        // The first event after boot is the Main Menu view.
        Assert.Equal("Main Menu", Sent.Sent[0].Key);
        Assert.True(Shown("Canvas/MainUI/MenuButtons"));
        Assert.False(Shown("Canvas/MainUI/LevelSelect") || Shown("Canvas/StoreUI") || Shown("Canvas/MainUI/GPG_Info"));
        // The print command dumps the UI as lines of the form path = "text".
        Assert.Contains("Canvas/MainUI/MenuButtons/NewGame/Text = \"New game\"", Run("print"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void M2_IntroFadesOutOncePerRunAndTheGenuineCheckReports()
    {
        // The base constructor marks the intro as shown; clearing the flag lets this boot play the
        // logo.
        Intro.shown = false;
        Boot();
        Assert.True(Find("Canvas/LogoBack/Logo").activeSelf);
        Wait(2f);
        // The genuine-check message appears between 2 and 3 seconds after boot, and it also sends
        // a view whose key contains Genuine.
        Assert.DoesNotContain(Log, l => l.StartsWith("Show Message Not genuine"));
        Wait(1f);
        Assert.Contains(Log, l => l.StartsWith("Show Message Not genuine"));
        Assert.Contains("Genuine", Views());
        Wait(4f);
        Assert.False(Find("Canvas/LogoBack").activeSelf);
        // A second boot in the same run finds Intro.shown still set, so the logo stays off.
        Boot();
        Wait(0.2f);
        Assert.False(Find("Canvas/LogoBack").activeSelf);
    }

    [Fact]
    public void M3_TextsAreLocalizedAndUnknownIdsSayNotLocalized()
    {
        Boot();
        var loc = LocalizationManager.GetInstance();
        Assert.Equal("Levels", Find("Canvas/MainUI/MenuButtons/Levels/Text").GetComponent<Text>().text);
        // An unknown ID returns the fixed text Not Localized.
        Assert.Equal("Not Localized", loc.Localize("<NoSuchText>"));
        var entry = loc.LocalizationData.LocalizationDictionary[0];
        // Inserting a language at index 0 with no matching text leaves the entry one text short,
        // and Localize reports Language Error.
        loc.LocalizationData.Languages.Insert(0, SystemLanguage.German);
        Assert.Equal("Language Error", loc.Localize(entry.ID));
        // Adding a text at index 0 lines the two lists up again. The expected text is
        // Localized[1], the one paired with the language that moved to index 1.
        entry.Localized.Insert(0, "Deutsch");
        Assert.Equal(entry.Localized[1], loc.Localize(entry.ID));
    }

    [Fact]
    public void M4_AutomaticQualityIsDetectedLoggedAndWrittenBack()
    {
        Boot();
        // Quality level 0 is the automatic setting. Detection here picks Low, which shows as a
        // masterTextureLimit of 2 and a GraphisOptimizer Low line in Log.csv.
        Assert.Equal(0, PlayerBinaryDataManager.SettingsData.QualityLevel);
        Assert.Equal(2, QualitySettings.masterTextureLimit);
        Assert.Contains(LogCsv(), l => l.Contains("GraphisOptimizer Low"));
    }

    [Fact]
    public void M5_MenuMusicLoopsOnTheMusicGroupAndFadesIn()
    {
        Boot();
        Wait(0.1f);
        var music = Find("BackgroundMusicPlayer").GetComponent<AudioSource>();
        // One frame after boot the music is already playing and looping on the Music mixer group
        // at volume 0; four seconds later it has faded up to 1, within two decimals.
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal("Music", music.outputAudioMixerGroup.name);
        Assert.Equal(0f, music.volume);
        Wait(4f);
        Assert.Equal(1f, music.volume, 2);
    }

    [Fact]
    public void M5_APlaylistOfShortSamplesPlaysOnWithoutGaps()
    {
        Boot();
        var player = new GameObject("Music").AddComponent<MusicPlayer>();
        // A sample of 2537 frames at 10000 Hz lasts about 0.25 s, and it is repeated twice.
        player.Roll = new[] { new MusicPlayer.Sequencer { Sample = AudioClip.Create("Beat", 2537, 1, 10000, false), RepeatCount = 2 } };
        Wait(0.6f);
        var sources = player.GetComponents<AudioSource>();
        // Over ten seconds, checked every 0.1 s, some AudioSource must always be playing past its
        // start, which would fail on any gap between samples.
        for (int i = 0; i < 100; i++)
        {
            Wait(0.1f);
            Assert.Contains(sources, s => s.isPlaying && s.time > 0f);
        }
    }

    [Fact]
    public void M6_LoaderShowsMessageOrProgressAndTimesOutAfter20Seconds()
    {
        Boot();
        PlayServices.GetInstance().ShowLoader();
        // With no value the loader shows only its message text; with a progress value it also
        // shows the slider and tips.
        Assert.True(Shown("PlayServices/Loader/Overlay/Text") && !Shown("PlayServices/Loader/Overlay/Slider"));
        PlayServices.GetInstance().ShowLoader(0.5f);
        Assert.True(Shown("PlayServices/Loader/Overlay/Slider") && Shown("PlayServices/Loader/Overlay/Tips"));
        // The overlay is still up at 19 s and gone by 20.5 s.
        Wait(19f);
        Assert.True(Shown("PlayServices/Loader/Overlay"));
        Wait(1.5f);
        Assert.False(Shown("PlayServices/Loader/Overlay"));
        // Each progress update starts the 20 s over.
        PlayServices.GetInstance().ShowLoader(0.2f);
        // The update at 15 s restarts the count. The overlay is still up at 25 s and closes by
        // 35.5 s, 20.5 s after that update.
        Wait(15f);
        PlayServices.GetInstance().ShowLoader(0.6f);
        Wait(10f);
        Assert.True(Shown("PlayServices/Loader/Overlay"));
        Wait(10.5f);
        Assert.False(Shown("PlayServices/Loader/Overlay"));
        Assert.Contains(LogCsv(), l => l.Contains("PlayServices Loader Timeout"));
    }

    [Fact]
    public void M7_LogFileKeepsWritingAfterTheFirstErrorIsReported()
    {
        Boot();
        Debug.LogError("boom");
        // A log write made after the error has to reach the file as well.
        Dispather.GetInstance().Logger.WriteLog("after the error");
        // Single requires exactly one Error Message event, which holds the error text under its
        // own key.
        var report = Sent.Sent.Single(e => e.Key == "Error Message").Value["Error Message"].ToString();
        Assert.Contains("boom", report);
        var lines = LogCsv();
        // The first line of Log.csv names the Standalone platform, and each entry is a pair of
        // quoted CSV fields, type and message.
        Assert.Contains("Standalone", lines[0]);
        Assert.Contains(lines, l => l.Contains("\"Error\",\"boom\""));
        Assert.Contains(lines, l => l.Contains("after the error"));
    }

    [Fact]
    public void M8_AnalyticsSendsViewsAndEventsWithTheirLabel()
    {
        Boot();
        var analytics = Dispather.GetInstance().Analytics;
        analytics.SendEvent("Player", "Complete");
        analytics.SendEvent("Crash", "Error Message", "text");
        // Each event is keyed by its second argument, so the keys read Main Menu, Complete, Error
        // Message. The optional third argument is stored under that key.
        Assert.Equal("Main Menu|Complete|Error Message", Views());
        Assert.Equal("text", Sent.Sent[2].Value["Error Message"]);
    }

    [Fact]
    public void M9_LevelListShowsStarsAndLocksAndArenasApart()
    {
        Boot();
        // Two stars on L1 are saved before the second boot, so the list is built with them.
        var l1 = PlayerBinaryDataManager.GetLevelData("L1");
        l1.Stars = 2;
        PlayerBinaryDataManager.SetLevelData("L1", l1);
        Boot();
        Run("click Canvas/MainUI/MenuButtons/Levels");
        const string list = "Canvas/MainUI/LevelSelect/Levels/Level(Clone)";
        // The Levels list shows entries 0, 1 and 3 and hides entry 2, which belongs to the Arenas
        // list.
        Assert.True(Shown(list + "[0]") && Shown(list + "[1]") && Shown(list + "[3]") && !Shown(list + "[2]"));
        Assert.True(Shown(list + "[0]/Stars/Star2") && !Shown(list + "[0]/Stars/Star3"));
        Assert.False(Shown(list + "[0]/Lock"));
        // Entry 1 shows a lock with its text; entry 3 shows a lock without text.
        Assert.True(Shown(list + "[1]/Lock/Text"));
        Assert.True(Shown(list + "[3]/Lock") && !Shown(list + "[3]/Lock/Text"));
        // The lock takes the press: neither locked entry starts.
        Run("click " + list + "[1]");
        Run("click " + list + "[3]");
        // currentLevel stays null and the list stays open, so neither click chose a level.
        Assert.Null(Levels.currentLevel);
        Assert.True(Shown("Canvas/MainUI/LevelSelect"));
        Run("click Canvas/MainUI/MenuButtons/Arenas");
        Assert.True(Shown(list + "[2]") && !Shown(list + "[0]"));
        Run("click Canvas/MainUI/LevelSelect/Back");
        Assert.False(Shown("Canvas/MainUI/LevelSelect"));
    }

    [Fact]
    public void M9_CompletingALevelUnlocksTheOneThatNeedsIt()
    {
        Boot();
        // CompleteLevel acts on currentLevel, so that is set first; the reboot then builds the
        // list from the saved result.
        Levels.currentLevel = Levels.GetLevelByID("L1");
        Levels.CompleteLevel();
        Boot();
        Run("click Canvas/MainUI/MenuButtons/Levels");
        Assert.False(Shown("Canvas/MainUI/LevelSelect/Levels/Level(Clone)[1]/Lock"));
        Run("click Canvas/MainUI/LevelSelect/Levels/Level(Clone)[1]");
        Assert.Equal("L2", Levels.currentLevel.ID);
    }

    [Fact]
    public void M10_ChoosingALevelStartsItFromItsBeginning()
    {
        Boot();
        // The level's checkpoints are cleared and one with ID 1 is saved. Choosing the level
        // leaves exactly one checkpoint, with ID -1.
        Levels.ClearCheckpoint("L1");
        var data = PlayerBinaryDataManager.GetLevelData("L1");
        data.Checkpoints.Add(new LevelData.Checkpoint { CheckpointID = 1 });
        PlayerBinaryDataManager.SetLevelData("L1", data);
        Run("click Canvas/MainUI/MenuButtons/Levels");
        Run("click Canvas/MainUI/LevelSelect/Levels/Level(Clone)[0]");
        Assert.Equal("L1", Levels.currentLevel.ID);
        // The choice is also saved as the last level, which Continue uses.
        Assert.Equal("L1", PlayerBinaryDataManager.LastLevelID);
        Assert.Equal(-1, PlayerBinaryDataManager.GetLevelData("L1").Checkpoints.Single().CheckpointID);
        Assert.Contains("<Lab>", Views());
        // Right after the choice the Sounds mixer parameter reads -80.
        Assets.Mixer.GetFloat("Sounds", out float sounds);
        Assert.Equal(-80f, sounds);
    }

    [Fact]
    public void M11_NewGameRestartsTheFirstLevel()
    {
        Boot();
        var data = PlayerBinaryDataManager.GetLevelData("L1");
        data.Checkpoints.Add(new LevelData.Checkpoint { CheckpointID = 2 });
        PlayerBinaryDataManager.SetLevelData("L1", data);
        Run("click Canvas/MainUI/MenuButtons/NewGame");
        Assert.Equal("L1", Levels.currentLevel.ID);
        // New game does the same to the first level's saved checkpoint, whatever ID it had.
        Assert.Equal(-1, PlayerBinaryDataManager.GetLevelData("L1").Checkpoints.Single().CheckpointID);
    }

    [Fact]
    public void M12_ContinueIsHiddenWithoutASavedLevelAndAnUnknownOneReloadsTheMenu()
    {
        Boot();
        // With no last level saved, Continue is hidden.
        Assert.False(Shown("Canvas/MainUI/MenuButtons/Continue"));
        // An ID that no level has still makes Continue visible after the reboot.
        PlayerBinaryDataManager.LastLevelID = "gone";
        Boot();
        Sent.Sent.Clear();
        var menu = Find("UI_Control");
        Run("click Canvas/MainUI/MenuButtons/Continue");
        Wait(0.1f);
        // Destroyed Unity objects compare equal to null. The old UI_Control being null while a new
        // one is found means the menu scene was loaded again, and it sent only a fresh Main Menu
        // view.
        Assert.True(menu == null && Find("UI_Control") != null);
        Assert.Equal("Main Menu", Views());
    }

    [Fact]
    public void M16_XpThresholdsDoubleAndLevelMilestonesUnlockAchievements()
    {
        Boot();
        var stats = StatisticsManager.GetInstance();
        // Worked cases: under 1000 XP is level 1; 1000, 2000 and 4000 start levels 2, 3 and 4;
        // 100500 gives level 8 and int.MaxValue gives 22.
        Assert.Equal(new[] { 1, 1, 2, 3, 4, 8, 22 }, new[] { 0, 999, 1000, 2000, 4000, 100500, int.MaxValue }.Select(stats.GetLevelByXP));
        // Setting the level to 10 and then to 23 logs two achievement unlocks.
        stats.PlayerLevel = 10;
        stats.PlayerLevel = 23;
        var lines = LogCsv();
        Assert.Contains(lines, l => l.Contains("Unlock achievement_man_of_steel"));
        Assert.Contains(lines, l => l.Contains("Unlock achievement_break_the_system"));
    }

    [Fact]
    public void M16_XpEarnedInALevelRaisesTheLevelWithItsMessage()
    {
        StartLevel();
        // 100 kills are worth 1000 XP, exactly the level-2 threshold, so the HUD shows 2 and a
        // Level up! message is queued.
        StatisticsManager.GetInstance().Kills = 100;
        Assert.Equal(1000, StatisticsManager.GetInstance().XP);
        Assert.Equal("2", Find("GameUI/InGameUI/Level").GetComponent<Text>().text);
        // Ui.Get reads the MessageBox's Messages field by name.
        Assert.Contains(Ui.Get<System.Collections.Generic.List<MessageBox.Message>>(MessageBox.GetInstance(), "Messages"), m => m.MessageText == "Level up!");
    }

    [Fact]
    public void M35_SigningInWipesAnotherPlayersDataAndTakesTheHigherOnlineScore()
    {
        Boot();
        PlayerBinaryDataManager.LastLevelID = "L1";
        Run("click Canvas/MainUI/GPG_Buttons/Login");
        // Signing in shows the loader, and after about 2 s the player is signed in as the demo
        // player.
        Assert.True(Shown("PlayServices/Loader/Overlay"));
        Wait(2.1f);
        Assert.Equal("DemoPlayer", Find("Canvas/MainUI/UserInfo/PlayerName").GetComponent<Text>().text);
        // The saved name becomes the demo ID, which differs from the local one, so the earlier
        // player's last level is wiped to an empty string.
        Assert.Equal("DEMO_0101001", PlayerBinaryDataManager.PlayerData.PlayerName);
        Assert.Equal("", PlayerBinaryDataManager.LastLevelID);
        Wait(2.1f);
        // After two more seconds the online XP of 100500, higher than the local XP, is taken. That
        // gives rank 8, the same value GetLevelByXP gives, with icon 3 shown and icon 4 hidden.
        Assert.Equal(100500, PlayerBinaryDataManager.PlayerData.XP);
        Assert.Equal(8, Find("Canvas/MainUI/UserInfo/Rank").GetComponent<RankIcon>().Value);
        Assert.True(Shown("Canvas/MainUI/UserInfo/Rank/Icon3") && !Shown("Canvas/MainUI/UserInfo/Rank/Icon4"));
        // A second click signs the player out, hiding the user info and showing the login tip.
        Run("click Canvas/MainUI/GPG_Buttons/Login");
        Wait(2.1f);
        Assert.False(Shown("Canvas/MainUI/UserInfo"));
        Assert.True(Shown("Canvas/MainUI/GPG_Buttons/Login/LoginTip"));
    }

    [Fact]
    public void M35_AHigherLocalScoreIsKeptAndPosted()
    {
        Boot();
        // The local name already matches the demo ID, so nothing is wiped. The local 300000 XP
        // beats the online 100500 and is kept, which gives rank 10.
        PlayerBinaryDataManager.PlayerData.PlayerName = "DEMO_0101001";
        PlayerBinaryDataManager.PlayerData.XP = 300000;
        Run("click Canvas/MainUI/GPG_Buttons/Login");
        Wait(4.2f);
        Assert.Equal(300000, PlayerBinaryDataManager.PlayerData.XP);
        Assert.Equal(10, Find("Canvas/MainUI/UserInfo/Rank").GetComponent<RankIcon>().Value);
    }

    [Fact]
    public void M36_M37_AchievementsAndTheSignInInfoPanel()
    {
        Boot();
        Run("click Canvas/MainUI/GPG_Buttons/Info");
        Assert.True(Shown("Canvas/MainUI/GPG_Info"));
        Run("click Canvas/MainUI/GPG_Info/Close");
        Assert.False(Shown("Canvas/MainUI/GPG_Info"));
        Run("click Canvas/MainUI/GPG_Buttons/Login");
        Wait(2.1f);
        // The achievements button is used after sign-in, and it logs Achievement UI.
        Run("click Canvas/MainUI/GPG_Buttons/Achievements");
        Assert.Contains(LogCsv(), l => l.Contains("Achievement UI"));
    }

    [Fact]
    public void M38_LeaderboardsFillTheTableFromTheChosenList()
    {
        Boot();
        Run("click Canvas/MainUI/GPG_Buttons/Login");
        Wait(4.2f);
        // Players top fills the rows from the demo list: row 0 is DemoPlayer, row 4 scores 10000,
        // and row 0 gets the first rank icon.
        Run("click Canvas/MainUI/GPG_Buttons/PlayersTop");
        Wait(2.1f);
        var screen = Run("print");
        Assert.Contains("Leaderboard/Table/Row[0]/Name = \"DemoPlayer\"", screen);
        Assert.Contains("Leaderboard/Table/Row[4]/Score = \"10000\"", screen);
        Assert.True(Shown("Canvas/MainUI/Leaderboard/Table/Row[0]/Rank/Icon1"));
        Run("click Canvas/MainUI/GPG_Buttons/ArenaTop");
        // Switching to the arena list clears the table at once. After the load the arena title
        // shows, and row 0 has no first-rank icon.
        Assert.DoesNotContain("Row[0]/Name = \"DemoPlayer\"", Run("print"));
        Wait(2.1f);
        Assert.True(Shown("Canvas/MainUI/Leaderboard/TopArenaTitle") && !Shown("Canvas/MainUI/Leaderboard/Table/Row[0]/Rank/Icon1"));
        Run("click Canvas/MainUI/Leaderboard/Close");
        Assert.False(Shown("Canvas/MainUI/Leaderboard"));
    }

    [Fact]
    public void M39_M40_AchievementsAndAdsReachTheirServices()
    {
        Boot();
        var d = Dispather.GetInstance();
        d.Achievements.UnlockAchievement(AchievementListZD1.achievement_god);
        d.Ad.LoadAD();
        // Loading finishes before LoadAD returns, and both callbacks run before their Show calls
        // return, leaving the time scale at 1.
        Assert.False(d.Ad.isAdLoading);
        bool rewarded = false;
        d.Ad.ShowRewardedAD(null, () => rewarded = true);
        Assert.True(rewarded);
        Assert.Equal(1f, Time.timeScale);
        bool closed = false;
        UnityAdProvider.GetInstance().ShowAD(() => closed = true);
        Assert.True(closed);
        Assert.Contains(LogCsv(), l => l.Contains("Unlock achievement_god"));
    }

    [Fact]
    public void M41_M42_M43_LinksOpenAndExitQuits()
    {
        Boot();
        Run("click Canvas/MainUI/MenuButtons/OtherGames");
        Assert.StartsWith("https://play.google.com/store/apps/developer", StandIn.LastOpenedUrl);
        Run("click Canvas/MainUI/MenuButtons/Website");
        Assert.Equal("https://studio.example/", StandIn.LastOpenedUrl);
        // Each link button records the URL it opens, and neither one quits.
        Assert.False(StandIn.QuitRequested);
        Run("click Canvas/MainUI/MenuButtons/Exit");
        // Exit requests a quit and shows the loader overlay.
        Assert.True(StandIn.QuitRequested && Shown("PlayServices/Loader/Overlay"));
    }

    [Fact]
    public void M47_ScreenshotWritesAnImageOfTheScreenTimesTheSupersize()
    {
        Boot();
        string before = Directory.GetCurrentDirectory();
        // Screenshots are written under the current directory. That setting is process-wide, so it
        // is pointed at this test's folder and restored in finally.
        Directory.CreateDirectory(Dir);
        Directory.SetCurrentDirectory(Dir);
        try
        {
            // The call command runs CaptureGameScreen.SetQuality(true) on Main Camera; after it,
            // antiAliasing reads 0.
            Run("call Main Camera CaptureGameScreen.SetQuality true");
            Assert.Equal(0, QualitySettings.antiAliasing);
            Find("Main Camera").GetComponent<CaptureGameScreen>().CaptureScreenshot();
            // Single expects exactly one Screenshot_*.png in the Screenshots folder.
            var png = File.ReadAllBytes(Directory.GetFiles(Path.Combine(Dir, "Screenshots"), "Screenshot_*.png").Single());
            // A PNG's width is the big-endian integer at bytes 16 to 19, inside the IHDR chunk;
            // here it must be four times the screen width.
            Assert.Equal(Screen.width * 4, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
        }
        finally { Directory.SetCurrentDirectory(before); }
    }
}
