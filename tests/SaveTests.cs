/*
 * Checks the save store by writing values through PlayerBinaryDataManager and then calling
 * Restart. Restart clears the static prefs cache by reflection and boots again, so every read
 * after it comes from the file in the test's folder. Other tests damage that store with a forged
 * obscured pref or a junk file and check that the progress is reset.
 */
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>Saved progress and settings (PlayerBinaryDataManager): kept over a restart, wiped if tampered.</summary>
public class SaveTests : GameTest
{
    static PlayerBinaryDataManager.SettingsValues Settings { get { return PlayerBinaryDataManager.SettingsData; } }

    [Fact]
    public void M44_ProgressSettingsAndWeaponsSurviveARestart()
    {
        Boot();
        // XP, stars, checkpoint, last level, music level and a heavy weapon with its sight index
        // are all set before a single restart.
        PlayerBinaryDataManager.PlayerData.XP = 4321;
        var levels = Levels_Manager.GetInstance();
        levels.currentLevel = levels.GetLevelByID("L1");
        levels.SetStars(3);
        levels.ClearCheckpoint("L1");
        PlayerBinaryDataManager.LastLevelID = "L1";
        Settings.MusicLevel = -7f;
        PlayerBinaryDataManager.WeaponsData.HeavyWeapon = "weapon_mg_l86a1";
        PlayerBinaryDataManager.WeaponsData.SetSight("weapon_mg_l86a1", 2);
        Restart();
        Assert.Equal(4321, PlayerBinaryDataManager.PlayerData.XP);
        Assert.Equal(-7f, Settings.MusicLevel);
        Assert.Equal("weapon_mg_l86a1", PlayerBinaryDataManager.WeaponsData.HeavyWeapon);
        Assert.Equal(2, PlayerBinaryDataManager.WeaponsData.GetSight("weapon_mg_l86a1"));
        // ClearCheckpoint leaves the level with one checkpoint of ID -1, and that also survives
        // the restart.
        Assert.Equal(-1, PlayerBinaryDataManager.GetLevelData("L1").Checkpoints.Single().CheckpointID);
        // The saved last level makes Continue visible, and the third star shows in the list.
        Assert.True(Find("Canvas/MainUI/MenuButtons/Continue").activeSelf);
        Run("click Canvas/MainUI/MenuButtons/Levels");
        Assert.True(Find("Canvas/MainUI/LevelSelect/Levels/Level(Clone)[0]/Stars/Star3").activeSelf);
    }

    [Fact]
    public void M45_ATamperedPrefIsReportedAndWipesTheProgress()
    {
        Boot();
        PlayerBinaryDataManager.PlayerData.XP = 5000;
        // PlayerDataManager is a separate store from PlayerBinaryDataManager; its XP and Arena
        // read 0 even with 5000 XP set here.
        Assert.Equal((0, 0), (PlayerDataManager.XP, PlayerDataManager.Arena));
        // A raw string under the obscured key is not a value ObscuredPrefs wrote. Reading Arena
        // then gives 0, logs the cheating message, sends a Cheating event and wipes the binary
        // progress.
        PlayerPrefs.SetString(ObscuredPrefs.Prefix + "Arena", "forged");
        Assert.Equal(0, PlayerDataManager.Arena);
        Assert.Contains(Log, l => l == "Show Message Cheating Cheating detected! Have fun!");
        Assert.Contains(UnityEngine.Analytics.Analytics.Sent, e => e.Key == "Cheating");
        Assert.Equal(0, PlayerBinaryDataManager.PlayerData.XP);
    }

    [Fact]
    public void ASettingChangeRaisesUpdateDataAndClearAllDataLeavesFreshDefaults()
    {
        Boot();
        int raised = 0;
        System.Action count = () => raised++;
        PlayerBinaryDataManager.UpdateData += count;
        Settings.AutoFire = false;
        PlayerBinaryDataManager.PlayerData.XP = 10;
        PlayerBinaryDataManager.UpdateData -= count;
        // Only one UpdateData call is expected for the two writes.
        Assert.Equal(1, raised);
        PlayerBinaryDataManager.ClearAllData();
        // ClearAllData restores the defaults, AutoFire true and XP 0, and the store stays usable:
        // a name written after it survives a restart.
        PlayerBinaryDataManager.PlayerData.PlayerName = "id";
        Assert.True(Settings.AutoFire);
        Assert.Equal(0, PlayerBinaryDataManager.PlayerData.XP);
        Restart();
        Assert.Equal("id", PlayerBinaryDataManager.PlayerData.PlayerName);
    }

    [Fact]
    public void ACorruptSaveFileStartsFresh()
    {
        Boot();
        PlayerBinaryDataManager.PlayerData.XP = 77;
        // Nine junk bytes replace the save file. After the restart XP is back to 0, and the next
        // value saved survives another restart.
        File.WriteAllBytes(Path.Combine(Dir, "PlayerPrefs.bytes"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
        Restart();
        Assert.Equal(0, PlayerBinaryDataManager.PlayerData.XP);
        PlayerBinaryDataManager.PlayerData.XP = 78;
        Restart();
        Assert.Equal(78, PlayerBinaryDataManager.PlayerData.XP);
        // A file holding any other type than the game's own data is refused, not built.
        BinarySerializer.SerializeToUserData(new System.Collections.ArrayList { 1 }, "Other");
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => BinarySerializer.DeserializeUserData("Other"));
    }
}
