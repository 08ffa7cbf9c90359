// Stand-in for the Unity engine's Application, Screen, SystemInfo, PlayerPrefs and Debug: the device
// side the scripts read. Paths and the platform are set by the host; PlayerPrefs are kept in a file under
// persistentDataPath; the log goes to a writer the host chooses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        /// <summary>Set by the host.</summary>
        public static string persistentDataPath = "";

        /// <summary>Set by the host.</summary>
        public static string streamingAssetsPath = "";

        /// <summary>Set by the host.</summary>
        public static string dataPath = "";

        /// <summary>Set by the host; a desktop player by default.</summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static string version = "1.0";

        /// <summary>Set by the host; the stand-in device is online (the code's servers are mapped to this machine).</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return Engine.LoadSceneAsync(levelName);
        }

        /// <summary>The device would open the address in its browser; the stand-in logs it.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }

        /// <summary>Quits after the current frame, as a player does.</summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path);
            }
        }
    }

    /// <summary>Key/value store kept in a file under persistentDataPath, written on Save and on quit.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string s;
            int v;
            return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string s;
            float v;
            return Values.TryGetValue(key, out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            if (values == null || string.IsNullOrEmpty(Application.persistentDataPath))
            {
                return;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class Debug
    {
        /// <summary>Set by the host: where the log goes (standard error by default).</summary>
        public static TextWriter LogWriter = Console.Error;

        static void Write(string kind, object message)
        {
            lock (LogWriter)
            {
                LogWriter.WriteLine(kind + message);
                LogWriter.Flush();
            }
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }
    }
}
