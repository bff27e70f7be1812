/*
 * Saves any serializable object to a file with BinaryFormatter and loads it back, either as plain
 * bytes or DES-encrypted with the fixed key and IV below. The public methods only pick a location
 * and open a stream: the project Resources folder, the persistent user data folder, or an explicit
 * path. Serialize and Deserialize do the formatting and the crypto. A file must be read with the
 * same inSecure flag it was written with. Reading builds only the types listed in DataBinder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class BinarySerializer
{
    /// <summary>
    /// DES takes an 8-byte key and an 8-byte IV, so both arrays must stay exactly 8 bytes long;
    /// changing either one makes every existing encrypted file unreadable.
    /// </summary>
    private static byte[] _key = Encoding.ASCII.GetBytes("CHANGEME");
    private static byte[] _iv = Encoding.ASCII.GetBytes("CHANGEME");

    public static void SerializeToResources(object data, string filename, bool inSecure = false)
    {
        // Writes under the Assets/Resources/BinaryData folder with a .bytes extension, so Unity
        // imports the file as a TextAsset that DeserializeResources can later load by name.
        string Path = Application.dataPath + "/Resources/BinaryData/" + filename + ".bytes";
        // FileMode.Create replaces any existing file of the same name.
        Stream NewStream = new FileStream(Path, FileMode.Create);
        using (NewStream)
            Serialize(ref NewStream, data, inSecure);
    }

    public static void SerializeToUserData(object data, string filename, bool inSecure = false)
    {
        // DeserializeUserData builds this same path, so the filename passed to both must match
        // exactly.
        string Path = Application.persistentDataPath + "/" + filename + ".bytes";
        Stream NewStream = new FileStream(Path, FileMode.Create);
        using (NewStream)
            Serialize(ref NewStream, data, inSecure);
    }

    public static void SerializeToPath(object data, string path, bool inSecure = false)
    {
        Stream NewStream = new FileStream(path, FileMode.Create);
        using (NewStream)
            Serialize(ref  NewStream, data, inSecure);
    }

    /// <summary>
    /// Returns null for a missing asset; otherwise decodes the asset's bytes from memory, and the
    /// caller casts the result to the type it expects.
    /// </summary>
    public static object DeserializeAsset(TextAsset asset, bool inSecure = false)
    {
        if (asset == null)
        {
            return null;
        }

        Stream stream = new MemoryStream(asset.bytes);
        return Deserialize(ref stream, inSecure);
    }

    public static object DeserializeResources(string filename, bool inSecure = false)
    {
        // Resources.Load takes the path without the .bytes extension, matching the file
        // SerializeToResources writes; a missing asset gives null here rather than an exception.
        if (Resources.Load<TextAsset>("BinaryData/" + filename) == null)
        {
            return null;
        }

        return DeserializeAsset(Resources.Load<TextAsset>("BinaryData/" + filename), inSecure);
    }

    public static object DeserializeUserData(string filename, bool inSecure = false)
    {
        string Path = Application.persistentDataPath + "/" + filename + ".bytes";
        // A missing file gives null instead of an exception, so the caller can tell a first run
        // with no save apart from a loaded one.
        if (!File.Exists(Path))
        {
            return null;
        }

        Stream NewStream = new FileStream(Path, FileMode.Open);
        using (NewStream)
            return Deserialize(ref NewStream, inSecure);
    }

    public static object DeserializePath(string path, bool inSecure = false)
    {
        if (!File.Exists(path))
        {
            return null;
        }

        Stream NewStream = new FileStream(path, FileMode.Open);
        using (NewStream)
            return Deserialize(ref NewStream, inSecure);
    }

    static void Serialize(ref Stream stream, object data, bool inSecure)
    {
        // With inSecure true the object is written as plain formatter bytes; otherwise it passes
        // through a DES-encrypting CryptoStream.
        BinaryFormatter BinaryF = new BinaryFormatter();

        if (inSecure)
        {
            BinaryF.Serialize(stream, data);
            stream.Close();
            stream.Dispose();
        }
        else
        {
            DESCryptoServiceProvider Crypto = new DESCryptoServiceProvider { Key = _key, IV = _iv };
            CryptoStream CryptoS = new CryptoStream(stream, Crypto.CreateEncryptor(), CryptoStreamMode.Write);

            BinaryF.Serialize(CryptoS, data);
            // Closing the CryptoStream flushes the final padded block; without that step the file
            // would end short and fail to decrypt.
            CryptoS.Close();

            stream.Close();
            CryptoS.Dispose();
            stream.Dispose();
        }
    }

    static object Deserialize(ref Stream stream, bool inSecure)
    {
        object Outdata = null;
        // The binder limits which types the formatter may create, so a file that names any other
        // type throws SerializationException out of this method.
        BinaryFormatter BinaryF = new BinaryFormatter { Binder = new DataBinder() };

        if (inSecure)
        {
            Outdata = BinaryF.Deserialize(stream);
            stream.Close();
            stream.Dispose();
        }
        else
        {
            DESCryptoServiceProvider Crypto = new DESCryptoServiceProvider { Key = _key, IV = _iv };
            // Decryption needs the same key and IV that Serialize used; a file written with
            // inSecure true fails here because its bytes are not DES output.
            CryptoStream CryptoS = new CryptoStream(stream, Crypto.CreateDecryptor(), CryptoStreamMode.Read);

            Outdata = BinaryF.Deserialize(CryptoS);
            CryptoS.Close();

            stream.Close();
            CryptoS.Dispose();
            stream.Dispose();
        }
        return Outdata;
    }

    /// <summary>
    /// Lets the formatter build only the game's own data types and the collections they are made
    /// of; any other type in a file stops the read.
    /// </summary>
    sealed class DataBinder : SerializationBinder
    {
        /// <summary>
        /// GenericEqualityComparer is named by a string because it is not public; it appears in the
        /// streams of Dictionary&lt;string, object&gt;. Any new saved type, or any collection of
        /// one, has to be added to this set, or reading it will fail.
        /// </summary>
        static readonly HashSet<Type> Allowed = new HashSet<Type>
        {
            typeof(BinaryPlayerPrefs), typeof(Dictionary<string, object>), typeof(KeyValuePair<string, object>),
            Type.GetType("System.Collections.Generic.GenericEqualityComparer`1[System.String]"),
            typeof(LevelData), typeof(List<LevelData.Checkpoint>), typeof(LevelData.Checkpoint), typeof(IAPid), typeof(List<string>),
            typeof(BinaryLocalization), typeof(List<SystemLanguage>), typeof(SystemLanguage),
            typeof(List<BinaryLocalization.LocalizationEntry>), typeof(BinaryLocalization.LocalizationEntry),
            typeof(List<BinaryWeaponItem>), typeof(BinaryWeaponItem), typeof(Weapon.WeaponClassType),
            typeof(BinaryGameScript), typeof(List<ScriptEditor.Script>), typeof(ScriptEditor.Script),
            typeof(ScriptEditor.Methods), typeof(List<ScriptEditor.DialogueEntry>), typeof(ScriptEditor.DialogueEntry),
            typeof(Dialogue.Actors), typeof(BinaryLightProbes)
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // The stream supplies both names, and joining them gives an assembly-qualified name
            // for Type.GetType; an unresolvable name and a type outside Allowed both end the read
            // with an exception.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !Allowed.Contains(type))
            {
                throw new SerializationException("Not a game data type: " + typeName);
            }
            return type;
        }
    }
}
