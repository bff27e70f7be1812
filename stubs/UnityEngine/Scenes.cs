// Stand-in for Unity's scenes and resources: SceneManager (scenes are builders the host registers), Resources
// (registered assets, and TextAssets read from files under Application.dataPath/Resources/), PlayerPrefs (kept in a
// file under Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>A loaded scene: the objects created while its builder ran belong to it.</summary>
    internal sealed class SceneData
    {
        static readonly List<KeyValuePair<string, Action>> s_Builders = new List<KeyValuePair<string, Action>>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static int s_NextHandle, s_AssetDepth;
        static SceneData s_Loading;
        internal static readonly SceneData DontDestroy = new SceneData("DontDestroyOnLoad", -1);
        internal static SceneData Active;

        internal readonly string name;
        internal readonly int buildIndex, handle;
        internal SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; handle = ++s_NextHandle; }

        internal static void Register(string name, Action build)
        {
            int i = s_Builders.FindIndex(p => p.Key == name);
            if (i >= 0) s_Builders[i] = new KeyValuePair<string, Action>(name, build);
            else s_Builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static int IndexOf(string name) { return s_Builders.FindIndex(p => p.Key == name); }
        internal static string NameOf(int index) { return index >= 0 && index < s_Builders.Count ? s_Builders[index].Key : null; }
        internal static IEnumerable<SceneData> Loaded { get { return s_Loaded; } }

        /// <summary>The scene a GameObject created now belongs to: none for assets, else the loading or active scene.</summary>
        internal static SceneData ForNewObjects()
        {
            if (s_AssetDepth > 0) return null;
            if (s_Loading != null) return s_Loading;
            if (Active == null) { Active = new SceneData("Untitled", -1); s_Loaded.Add(Active); }
            return Active;
        }

        sealed class AssetMode : IDisposable
        {
            bool m_Done;
            public void Dispose() { if (!m_Done) { m_Done = true; s_AssetDepth--; } }
        }
        internal static IDisposable AssetScope() { s_AssetDepth++; return new AssetMode(); }

        internal static void Clear() { s_Loaded.Clear(); Active = null; s_Loading = null; }

        internal static void Load(int index, LoadSceneMode mode)
        {
            string name = NameOf(index);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in GameObject.Snapshot(false))
                    if (!go.m_Destroyed && go.m_Scene != DontDestroy && go.transform.parent == null) Lifecycle.DestroyNow(go);
                s_Loaded.Clear();
                Time.timeSinceLevelLoad = 0f;
            }
            var scene = new SceneData(name, index);
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single) Active = scene;
            s_Loading = scene;
            try
            {
                using (Lifecycle.Defer()) s_Builders[index].Value();
            }
            finally { s_Loading = null; }
        }
    }

    public sealed class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
    }

    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();
        static readonly string[] s_TextExtensions = { ".bytes", ".txt", ".json", ".csv", ".xml" };

        internal static void Register(string path, Object asset)
        {
            if (asset is GameObject go && !go.isAsset) go.SetSceneRecursive(null);
            if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileName(path);
            s_Assets.RemoveAll(p => p.Key == path);
            s_Assets.Add(new KeyValuePair<string, Object>(path, asset));
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            foreach (var p in s_Assets)
                if (string.Equals(p.Key, path, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(p.Value)) return p.Value;
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in s_TextExtensions)
            {
                string file = Path.Combine(Application.dataPath, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            string prefix = path.TrimEnd('/') + "/";
            return s_Assets.Where(p => (p.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || string.Equals(p.Key, path, StringComparison.OrdinalIgnoreCase))
                && type.IsInstanceOfType(p.Value)).Select(p => p.Value).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindAll(typeof(T), true).Cast<T>().ToArray(); }
    }

    /// <summary>PlayerPrefs kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    try { s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : null; }
                    catch (Exception) { s_Values = null; }
                    s_Values = s_Values ?? new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        public static void Save()
        {
            if (s_Values == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values));
        }

        /// <summary>
        /// Each setter writes the whole file at once through Save, unlike Unity, which keeps
        /// changes in memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }
        static string Get(string key, char kind)
        {
            return Values.TryGetValue(key, out var v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue = 0f) { var v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name { get { return m_Data?.name; } }
        public int buildIndex { get { return m_Data?.buildIndex ?? -1; } }
        public int handle { get { return m_Data?.handle ?? 0; } }
        public bool isLoaded { get { return m_Data != null && (m_Data == SceneData.DontDestroy || SceneData.Loaded.Contains(m_Data)); } }
        public bool IsValid() { return m_Data != null; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        sealed class Request { public int Index; public LoadSceneMode Mode; public AsyncOperation Op; }
        static readonly List<Request> s_Requests = new List<Request>();

        public static Scene GetActiveScene() { return new Scene(SceneData.Active); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Queue(sceneBuildIndex, mode, sceneBuildIndex.ToString()); }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Queue(SceneData.IndexOf(sceneName), mode, sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(SceneData.IndexOf(sceneName), mode, sceneName); }

        static AsyncOperation Queue(int index, LoadSceneMode mode, string label)
        {
            if (SceneData.NameOf(index) == null)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            s_Requests.Add(new Request { Index = index, Mode = mode, Op = op });
            return op;
        }

        /// <summary>Loads the scenes requested before this frame (Unity loads them at the next frame).</summary>
        internal static void ProcessLoads()
        {
            var requests = s_Requests.ToArray();
            s_Requests.Clear();
            foreach (var r in requests)
            {
                SceneData.Load(r.Index, r.Mode);
                // The queued load finishes in one step, so progress goes straight to 1 and isDone
                // to true together, unlike Unity, where a scene loaded with LoadSceneAsync raises
                // progress bit by bit while it loads.
                r.Op.progress = 1f;
                r.Op.isDone = true;
            }
        }

        internal static void Clear() { s_Requests.Clear(); }
    }
}
