using System;
using UnityEngine;

/// <summary>
/// Progress and settings, kept as one BinaryPlayerPrefs under the keys and defaults of the old
/// PlayerDataManager and saved as user data through BinarySerializer on every change.
/// </summary>
public static class PlayerBinaryDataManager
{
    const string FileName = "PlayerPrefs";

    static BinaryPlayerPrefs prefs;
    static string prefsPath;

    /// <summary>
    /// Invoked by gameplay when ammo, medkits or grenades change, so the HUD redraws.
    /// </summary>
    public static Action UpdateUI = delegate { };
    /// <summary>
    /// Raised after any setting changes, so a running level picks it up.
    /// </summary>
    public static Action UpdateData = delegate { };

    public static readonly PlayerValues PlayerData = new PlayerValues();
    public static readonly SettingsValues SettingsData = new SettingsValues();
    public static readonly WeaponsValues WeaponsData = new WeaponsValues();

    /// <summary>
    /// The story level that "Continue" loads.
    /// </summary>
    public static string LastLevelID
    {
        get { return Get("LastLevelID", string.Empty); }
        set { Set("LastLevelID", value); }
    }

    /// <summary>
    /// The saved data of a level; a level never saved gets fresh data.
    /// </summary>
    public static LevelData GetLevelData(string levelId)
    {
        return Get<LevelData>("Level_" + levelId, null) ?? new LevelData();
    }

    public static void SetLevelData(string levelId, LevelData data)
    {
        Set("Level_" + levelId, data);
    }

    /// <summary>
    /// Wipes all progress and settings back to the defaults and saves that.
    /// </summary>
    public static void ClearAllData()
    {
        prefs = new BinaryPlayerPrefs();
        prefsPath = Application.persistentDataPath;
        BinarySerializer.SerializeToUserData(prefs, FileName);
    }

    /// <summary>
    /// Loaded on first use, and again when persistentDataPath changes; a missing or unreadable
    /// file gives the defaults.
    /// </summary>
    static BinaryPlayerPrefs Prefs
    {
        get
        {
            if (prefs == null || prefsPath != Application.persistentDataPath)
            {
                prefsPath = Application.persistentDataPath;
                try
                {
                    prefs = BinarySerializer.DeserializeUserData(FileName) as BinaryPlayerPrefs;
                }
                catch (Exception)
                {
                    prefs = null;
                }
                prefs = prefs ?? new BinaryPlayerPrefs();
            }
            return prefs;
        }
    }

    static T Get<T>(string key, T def)
    {
        object value;
        return Prefs.PrefsDictionary.TryGetValue(key, out value) ? (T)value : def;
    }

    static void Set(string key, object value)
    {
        Prefs.PrefsDictionary[key] = value;
        BinarySerializer.SerializeToUserData(prefs, FileName);
    }

    public class PlayerValues
    {
        public int XP { get { return Get("XP", 0); } set { Set("XP", value); } }
        public int Arena { get { return Get("Arena", 0); } set { Set("Arena", value); } }
        public string PlayerName { get { return Get("PlayerName", string.Empty); } set { Set("PlayerName", value); } }
        /// <summary>
        /// Three digits per channel, 0-255 each; white leaves the gloves untinted.
        /// </summary>
        public string GlovesColor { get { return Get("GlovesColor", "255255255"); } set { Set("GlovesColor", value); } }
    }

    /// <summary>
    /// Every setter raises UpdateData.
    /// </summary>
    public class SettingsValues
    {
        /// <summary>
        /// A GraphicsOptimizer.Performance; -1 is Auto.
        /// </summary>
        public int QualityLevel { get { return Get("QualityLevel", -1); } set { SetSetting("QualityLevel", value); } }
        public bool AA { get { return Get("AA", false); } set { SetSetting("AA", value); } }
        /// <summary>
        /// Mixer levels in dB.
        /// </summary>
        public float MusicLevel { get { return Get("MusicVolume", -15f); } set { SetSetting("MusicVolume", value); } }
        public float SoundLevel { get { return Get("SoundLevel", -3f); } set { SetSetting("SoundLevel", value); } }
        public float SensitivityLevel { get { return Get("SensitivityLevel", 0.5f); } set { SetSetting("SensitivityLevel", value); } }
        public bool AutoFire { get { return Get("AutoFire", true); } set { SetSetting("AutoFire", value); } }
        public bool Radar { get { return Get("Radar", true); } set { SetSetting("Radar", value); } }
        /// <summary>
        /// Whether tips are shown.
        /// </summary>
        public bool Tutorial { get { return Get("Tutorial", true); } set { SetSetting("Tutorial", value); } }

        static void SetSetting(string key, object value)
        {
            Set(key, value);
            UpdateData();
        }
    }

    /// <summary>
    /// Equipped weapons by SKU, and each weapon's attachments under SKU plus a suffix.
    /// </summary>
    public class WeaponsValues
    {
        public string LightWeapon { get { return Get("LightWeapon", "defaultLightWeapon"); } set { Set("LightWeapon", value); } }
        public string HeavyWeapon { get { return Get("HeavyWeapon", "defaultHeavyWeapon"); } set { Set("HeavyWeapon", value); } }

        /// <summary>
        /// A Weapon.SightType, or -999 when none was chosen.
        /// </summary>
        public int GetSight(string SKU) { return Get(SKU + "_sight", -999); }
        public void SetSight(string SKU, int value) { Set(SKU + "_sight", value); }
        public bool GetSilencer(string SKU) { return Get(SKU + "_silencer", false); }
        public void SetSilencer(string SKU, bool value) { Set(SKU + "_silencer", value); }
        public bool GetLaser(string SKU) { return Get(SKU + "_laser", false); }
        public void SetLaser(string SKU, bool value) { Set(SKU + "_laser", value); }
        public bool GetGrenadeLaucher(string SKU) { return Get(SKU + "_grenade", false); }
        public void SetGrenadeLaucher(string SKU, bool value) { Set(SKU + "_grenade", value); }
    }
}
