/*
 * Reads player settings and progress from key-value prefs, writing the default on first read so
 * every later read returns a stored value. Settings such as quality, volumes and toggles use plain
 * PlayerPrefs through the Unsafe getters, while name, XP, weapons and per-weapon attachment flags
 * go through ObscuredPrefs. Booleans are stored as the ints 1 and 0. The Obsolete attribute points
 * callers to PlayerBinaryDataManager.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Obsolete("Use PLayerBinaryDataManager")]
public static class PlayerDataManager {    
	const string LogPrefix = "PlayerDataManager ";

    public static int QualityLevel { get { return GetIntUnsafe("QualityLevel", -1); } }
    public static bool AA { get { return GetBoolUnsafe("AA", false); } }
    public static float MusicLevel { get { return GetFloatUnsafe("MusicVolume", -15f); } }
    public static float SoundLevel { get { return GetFloatUnsafe("SoundLevel", -3f); } }
    public static float SensitivityLevel { get { return GetFloatUnsafe("SensitivityLevel", 0.5f); } }
    public static bool AutoFire { get { return GetBoolUnsafe("AutoFire", true); } }
    public static bool Radar { get { return GetBoolUnsafe("Radar", true); } }
    public static bool Tutorial { get { return GetBoolUnsafe("Tutorial", true); } }

    public static string PlayerName { get { return GetString("PlayerName",string.Empty); } }

    public static int XP { get { return GetInt("XP",0); } }
    public static int Arena { get { return GetInt("Arena", 0); } }
    public static int LastSountrack { get { return GetInt("LastSountrack", -1); } }
    
    public static string LightWeapon { get { return GetString("LightWeapon", "defaultLightWeapon"); } }
    public static string HeavyWeapon { get { return GetString("HeavyWeapon", "defaultHeavyWeapon"); } }

    /// <summary>
    /// Per-weapon keys join the SKU and a suffix, so SKU X reads X_sight; a scope never set reads
    /// as -999.
    /// </summary>
    public static int GetScope(string SKU) { return GetInt(SKU + "_sight",-999); }
    public static bool GetSilencer(string SKU) { return GetBool(SKU + "_silencer", false); }
    public static bool GetLaser(string SKU) { return GetBool(SKU + "_laser", false); }
    public static bool GetGrenadeLaucher(string SKU) { return GetBool(SKU + "_grenade", false); }

    public static bool GetOfflinePurchase(string SKU) { return GetBool("Offline_purchase_" + SKU, false); }

    /// <summary>
    /// A missing key is first written with def, so changing def later does not affect players who
    /// already read the key.
    /// </summary>
    public static int GetInt(string key, int def) {
        if (!ObscuredPrefs.HasKey(key))
            ObscuredPrefs.SetInt(key, def);
        return ObscuredPrefs.GetInt(key);
    }

    public static int GetIntUnsafe(string key, int def) {
        if (!PlayerPrefs.HasKey(key))
            PlayerPrefs.SetInt(key, def);
        return PlayerPrefs.GetInt(key);
    }

    public static float GetFloatUnsafe(string key, float def) {
        if (!PlayerPrefs.HasKey(key))
            PlayerPrefs.SetFloat(key, def);
        return PlayerPrefs.GetFloat(key);
    }

    public static bool GetBool(string key, bool def) {
        if (!ObscuredPrefs.HasKey(key))
            ObscuredPrefs.SetInt(key, BoolToInt(def));
        // Any stored value other than 1 reads as false.
        return ObscuredPrefs.GetInt(key) == 1;
    }

    public static bool GetBoolUnsafe(string key, bool def) {
        if (!PlayerPrefs.HasKey(key))
            PlayerPrefs.SetInt(key, BoolToInt(def));
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static string GetString(string key, string def) {
        if (!ObscuredPrefs.HasKey(key))
            ObscuredPrefs.SetString(key, def);
        return ObscuredPrefs.GetString(key);
    }

    /// <summary>
    /// Calls ObscuredPrefs.DeleteAll; the getters above recreate their defaults on the next read of
    /// any deleted key.
    /// </summary>
    public static void Exterminatus() {
        Singleton<Dispather>.GetInstance().Logger.WriteLog(LogPrefix, "Delete all prefs");
        ObscuredPrefs.DeleteAll();
    }

    public static int BoolToInt(bool input) {
        if (input == true)
            return 1;
        return 0;
    }

}
