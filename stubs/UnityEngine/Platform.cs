// Stand-in for Unity's platform services: Application, Debug, Input (set by the host), Screen, SystemInfo (this
// machine where it can be read).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32,
        Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static string s_PersistentDataPath, s_DataPath;

        /// <summary>Where saves go; the host or a test may point it elsewhere (StandIn.SetPersistentDataPath).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    s_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "Player");
                    Directory.CreateDirectory(s_PersistentDataPath);
                }
                return s_PersistentDataPath;
            }
        }

        /// <summary>The game's Assets folder: src/ of the checkout, found upward from the program, unless set.</summary>
        public static string dataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null && s_DataPath == null; dir = dir.Parent)
                        if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources"))) s_DataPath = Path.Combine(dir.FullName, "src");
                    s_DataPath = s_DataPath ?? AppContext.BaseDirectory;
                }
                return s_DataPath;
            }
        }

        /// <summary>The stand-in cannot confirm the build's integrity, so it never reports genuine.</summary>
        public static bool genuine { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>True when the host runs the player as a phone (StandIn.MobilePlatform).</summary>
        public static bool isMobilePlatform { get { return StandIn.MobilePlatform; } }
        public static NetworkReachability internetReachability { get { return StandIn.Reachability; } }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // An unrecognised culture name gives English in this stub, unlike Unity, which
                // gives Unknown; only the first word of the name is matched, so a Chinese culture
                // gives Chinese, never ChineseSimplified or ChineseTraditional.
                string n = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
                return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.English;
            }
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened in this stub: the address is only recorded and logged, unlike
            // Unity, which hands it to the system browser or handler.
            StandIn.LastOpenedUrl = url;
            Debug.Log("OpenURL " + url);
        }

        /// <summary>
        /// Only a flag is set in this stub; the player keeps running, unlike Unity, where Quit ends
        /// the player.
        /// </summary>
        public static void Quit() { StandIn.QuitRequested = true; }

        /// <summary>Writes a blank PNG of the screen's size (nothing is rendered here).</summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int scale = Mathf.Max(1, superSize);
            Png.WriteBlank(filename, Screen.width * scale, Screen.height * scale);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (Thread.CurrentThread.ManagedThreadId != StandIn.s_MainThread) return;
            var handler = logMessageReceived;
            if (handler == null) return;
            try { handler(condition, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine("logMessageReceived handler failed: " + e); }
        }
    }

    static class Png
    {
        internal static void WriteBlank(string path, int width, int height)
        {
            var raw = new MemoryStream();
            var row = new byte[1 + width * 3];
            for (int y = 0; y < height; y++) raw.Write(row, 0, row.Length);
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Fastest, true)) raw.WriteTo(z);
            using (var f = File.Create(path))
            {
                f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var ihdr = new byte[13];
                Put(ihdr, 0, width); Put(ihdr, 4, height);
                ihdr[8] = 8; ihdr[9] = 2;
                Chunk(f, "IHDR", ihdr);
                Chunk(f, "IDAT", data.ToArray());
                Chunk(f, "IEND", new byte[0]);
            }
        }

        static void Put(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, data.Length);
            var name = System.Text.Encoding.ASCII.GetBytes(type);
            Array.Copy(name, 0, head, 4, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in name.Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            Put(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        /// <summary>
        /// The context argument is ignored and Log, LogWarning and LogError pass an empty stack
        /// trace to logMessageReceived in this stub, unlike Unity, which supplies the caller's
        /// stack trace.
        /// </summary>
        public static void Log(object message) { Write(message, LogType.Log, ""); }
        public static void Log(object message, Object context) { Write(message, LogType.Log, ""); }
        public static void LogWarning(object message) { Write(message, LogType.Warning, ""); }
        public static void LogWarning(object message, Object context) { Write(message, LogType.Warning, ""); }
        public static void LogError(object message) { Write(message, LogType.Error, ""); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error, ""); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
        }
        /// <summary>
        /// Empty bodies in this stub: nothing is drawn, unlike Unity, which shows the line in the
        /// Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }

        static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (StandIn.LogToConsole)
                lock (s_Lock)
                {
                    string prefix = type == LogType.Log ? "" : type + ": ";
                    Console.Out.WriteLine(prefix + text + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
                }
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    /// <summary>Input as the host sets it: a pressed key is down for one frame; axes hold their value.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        internal static void Press(KeyCode key) { s_Pressed.Add(key); }
        internal static void NewFrame()
        {
            s_Down.Clear();
            s_Down.UnionWith(s_Pressed);
            s_Pressed.Clear();
        }
        internal static void Clear() { s_Pressed.Clear(); s_Down.Clear(); s_Axes.Clear(); }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out var v) ? v : 0f; }
    }

    public static class Screen
    {
        /// <summary>
        /// Both sizes have public setters in this stub, unlike Unity, where Screen.width and
        /// Screen.height are read-only.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        /// <summary>
        /// The machine's network name is returned in this stub, unlike Unity, which reports the
        /// hardware model here.
        /// </summary>
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        /// <summary>No graphics device here: no video memory and no multithreaded rendering.</summary>
        public static int graphicsMemorySize { get { return 0; } }
        public static bool graphicsMultiThreaded { get { return false; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }
}
