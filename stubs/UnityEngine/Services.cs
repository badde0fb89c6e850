// Stands in for the engine's Time, Debug, Input, Application, SystemInfo, Screen and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        // Counted by the frames the host runs, as the game's clock is.
        public static float realtimeSinceStartup { get; private set; }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            realtimeSinceStartup += dt;
            deltaTime = dt;
            time += dt;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Log(message?.ToString() ?? "Null");
        }

        public static void LogWarning(object message)
        {
            EngineHost.Log("Warning: " + message);
        }

        public static void LogError(object message)
        {
            EngineHost.Log("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            EngineHost.Log("Exception: " + exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                LogError("Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                LogError("Assertion failed: " + message);
            }
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        internal static void Press(KeyCode key)
        {
            pressed.Add(key);
        }

        internal static void BeginFrame()
        {
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void Reset()
        {
            pressed.Clear();
            down.Clear();
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WSAPlayerARM = 20,
        tvOS = 31
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        internal static string persistentDataPathValue = Path.Combine(Path.GetTempPath(), "EngineHost");

        public static string persistentDataPath => persistentDataPathValue;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string version => EngineHost.AppVersion;

        public static NetworkReachability internetReachability =>
            EngineHost.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        public static void Quit()
        {
            EngineHost.Quit();
        }

        public static void OpenURL(string url)
        {
            // The link is only logged here, while the engine hands it to the system to open.
            Debug.Log("OpenURL: " + url);
        }
    }

    public enum DeviceType
    {
        Desktop
    }

    public static class SystemInfo
    {
        // Stable for one persistent data folder, as a device's id is for one device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(Application.persistentDataPath)));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static string deviceModel => "Stand-in " + RuntimeInformation.OSArchitecture;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Read from /proc/cpuinfo, so this is 0 on a host without that file, while the engine asks
        /// the system for it on each platform.
        /// </summary>
        public static int processorFrequency => int.TryParse(CpuInfo("cpu MHz", "0").Split('.')[0], out int mhz) ? mhz : 0;
        public static string processorType => CpuInfo("model name", RuntimeInformation.ProcessArchitecture.ToString());
        /// <summary>
        /// The memory the .NET garbage collector may use, in megabytes, which can be less than the
        /// machine's physical memory that the engine reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        static string CpuInfo(string field, string fallback)
        {
            if (!File.Exists("/proc/cpuinfo"))
            {
                return fallback;
            }
            string line = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith(field));
            return line == null ? fallback : line.Substring(line.IndexOf(':') + 1).Trim();
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    // A phone held upright; nothing is drawn.
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }

    // Kept in playerprefs.json under the persistent data folder, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> prefs;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, JToken> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, JToken>()
                        : new Dictionary<string, JToken>();
                }
                return prefs;
            }
        }

        internal static void Reset()
        {
            prefs = null;
        }

        static void Set(string key, JToken value)
        {
            Prefs[key] = value;
            Save();
        }

        static T Get<T>(string key, JTokenType type, T defaultValue)
        {
            return Prefs.TryGetValue(key, out JToken v) && v.Type == type ? v.ToObject<T>() : defaultValue;
        }

        public static void SetString(string key, string value) => Set(key, new JValue(value));
        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static string GetString(string key, string defaultValue = "") => Get(key, JTokenType.String, defaultValue);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, JTokenType.Integer, defaultValue);
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));
        }
    }
}
