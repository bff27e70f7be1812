// Stands in for the CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): ObscuredInt and
// ObscuredFloat, which never hold their plain value in memory, and ObscuredPrefs, which stores values
// encoded and checked in PlayerPrefs under "ObscuredPrefs." + key.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// An int held XOR-ed with a random key of its own; default reads 0.
    /// </summary>
    [Serializable]
    public struct ObscuredInt
    {
        private int key;
        private int hidden;

        private ObscuredInt(int value)
        {
            key = System.Random.Shared.Next();
            hidden = value ^ key;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.hidden ^ value.key;
        }

        public override string ToString()
        {
            return ((int)this).ToString();
        }
    }

    /// <summary>
    /// A float whose bits are held XOR-ed with a random key of its own; default reads 0f.
    /// </summary>
    [Serializable]
    public struct ObscuredFloat
    {
        private int key;
        private int hidden;

        private ObscuredFloat(float value)
        {
            key = System.Random.Shared.Next();
            hidden = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return BitConverter.Int32BitsToSingle(value.hidden ^ value.key);
        }

        public override string ToString()
        {
            return ((float)this).ToString();
        }

        public string ToString(string format)
        {
            return ((float)this).ToString(format);
        }
    }

    /// <summary>
    /// Prefs stored through PlayerPrefs as "base64 of the value XOR-ed with a key pad:check hash".
    /// A stored value that fails its check raises onAlterationDetected and reads as the default.
    /// </summary>
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Raised each time a stored value is read that fails its check.
        /// </summary>
        public static Action onAlterationDetected;

        /// <summary>
        /// The PlayerPrefs key of an obscured pref is this prefix plus its own key.
        /// </summary>
        public const string Prefix = "ObscuredPrefs.";

        // PlayerPrefs key listing the obscured keys one a line, so DeleteAll leaves plain prefs alone.
        private const string Index = "ObscuredPrefs";
        private const string Secret = "ObscuredPrefs stand-in";

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(Prefix + key);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string text = Get(key);
            int value;
            return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return Get(key) ?? "";
        }

        /// <summary>
        /// Deletes every obscured pref; plain PlayerPrefs keys stay.
        /// </summary>
        public static void DeleteAll()
        {
            foreach (string key in PlayerPrefs.GetString(Index).Split('\n', StringSplitOptions.RemoveEmptyEntries))
                PlayerPrefs.DeleteKey(Prefix + key);
            PlayerPrefs.DeleteKey(Index);
        }

        private static void Set(string key, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            Pad(key, bytes);
            PlayerPrefs.SetString(Prefix + key, Convert.ToBase64String(bytes) + ":" + Check(key, value));
            string index = PlayerPrefs.GetString(Index);
            if (Array.IndexOf(index.Split('\n'), key) < 0)
                PlayerPrefs.SetString(Index, index + key + "\n");
        }

        // The stored value, or null when there is none or it fails its check.
        private static string Get(string key)
        {
            if (!HasKey(key))
                return null;
            string[] parts = PlayerPrefs.GetString(Prefix + key).Split(':');
            if (parts.Length == 2)
            {
                try
                {
                    byte[] bytes = Convert.FromBase64String(parts[0]);
                    Pad(key, bytes);
                    string value = Encoding.UTF8.GetString(bytes);
                    if (parts[1] == Check(key, value))
                        return value;
                }
                catch (FormatException)
                {
                }
            }
            if (onAlterationDetected != null)
                onAlterationDetected();
            return null;
        }

        private static void Pad(string key, byte[] bytes)
        {
            byte[] pad = SHA256.HashData(Encoding.UTF8.GetBytes(Secret + key));
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] ^= pad[i % pad.Length];
        }

        private static string Check(string key, string value)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key + "\n" + value + "\n" + Secret)), 0, 4);
        }
    }
}
