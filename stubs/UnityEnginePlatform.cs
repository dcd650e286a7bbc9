// Stand-in for the device and service side of Unity (UnityEngine): Debug (standard output),
// PlayerPrefs (a JSON file), Resources (text files beside the program), Application, Screen,
// SystemInfo, scenes, WWW (files under a folder, or no network), Analytics (logged), Social
// (sign-in fails) and the Android Java bridge (no Java here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Errors are written to standard output like any other message, with no error marking,
        /// whereas Unity logs them as errors.
        /// </summary>
        public static void LogError(object message)
        {
            Console.WriteLine(message);
        }
    }

    // Kept in the file named by UNITY_PLAYERPREFS (default playerprefs.json in the working folder),
    // written on every change and read again by Player.Reset.
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static Store store;
        static string path;

        static PlayerPrefs()
        {
            Load();
        }

        internal static void Load()
        {
            path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
            if (string.IsNullOrEmpty(path))
            {
                path = "playerprefs.json";
            }
            store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) : new Store();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return store.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            store.strings.Remove(key);
            store.ints[key] = value;
            Save();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return store.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            store.ints.Remove(key);
            store.strings[key] = value;
            Save();
        }

        public static bool HasKey(string key)
        {
            return store.ints.ContainsKey(key) || store.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            store.ints.Remove(key);
            store.strings.Remove(key);
            Save();
        }

        /// <summary>
        /// Every Set and DeleteKey call ends here. Unity instead waits for an explicit Save or for
        /// quitting.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(path, JsonSerializer.Serialize(store, options));
        }
    }

    public class TextAsset : Object
    {
        internal TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Resources
    {
        // A text file from the program's Resources folder; null if there is none.
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10
    }

    public static class Application
    {
        /// <summary>
        /// This value is fixed whatever the machine, while Unity reports the platform it actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static NetworkReachability internetReachability
        {
            get { return webRoot == null ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        // The network is the folder that UNITY_WWW_ROOT names; without it there is none.
        internal static string webRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_WWW_ROOT");
                return string.IsNullOrEmpty(root) || !Directory.Exists(root) ? null : root;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static string bundleIdentifier
        {
            get { return "com.example.game"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // The loop ends after the current frame (at once between frames), once OnApplicationQuit is sent.
        public static void Quit()
        {
            Engine.quitRequested = true;
            if (Engine.phase == 0)
            {
                Player.Quit();
            }
        }

        /// <summary>
        /// This only logs the address, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 640 by 960, where Unity reports the real resolution. fullScreen
        /// and sleepTimeout below are only stored.
        /// </summary>
        public static int width
        {
            get { return 640; }
        }

        public static int height
        {
            get { return 960; }
        }

        public static bool fullScreen { get; set; }

        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        /// <summary>
        /// This is a fixed value, not one read from a graphics device as in Unity.
        /// </summary>
        public static int maxTextureSize
        {
            get { return 4096; }
        }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// This is only stored, and nothing here waits for the display.
        /// </summary>
        public static int vSyncCount { get; set; } = 1;
    }

    // Reads scheme://host/path from $UNITY_WWW_ROOT/host/path at once; done from the next frame on.
    public class WWW
    {
        readonly int frame = Engine.frame;

        public WWW(string url)
        {
            string root = Application.webRoot;
            text = string.Empty;
            if (root == null)
            {
                error = "No network";
                return;
            }
            Uri uri = new Uri(url);
            string file = Path.Combine(root, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
            if (File.Exists(file))
            {
                text = File.ReadAllText(file);
            }
            else
            {
                error = "404 Not Found";
            }
        }

        public string text { get; private set; }

        public string error { get; private set; }

        public bool isDone
        {
            get { return Engine.frame > frame; }
        }
    }

    public static class Social
    {
        sealed class LocalUser : SocialPlatforms.ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                callback(false);
            }
        }

        public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();
    }

    public class AndroidJavaObject
    {
        internal AndroidJavaObject()
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw NoJava();
        }

        public T GetStatic<T>(string fieldName)
        {
            throw NoJava();
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw NoJava();
        }

        internal static Exception NoJava()
        {
            return new PlatformNotSupportedException("No Java here.");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw NoJava();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }

        // Loads at the start of the next frame.
        public static void LoadSceneAsync(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}
