// Stand-in for the Unity engine's runtime services (UnityEngine, UnityEngine.SceneManagement) and
// for the platform leaderboard behind Social: only the members that the game's scripts call.
// Settings that a device or a build would give (isDebugBuild, internetReachability) are set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => Engine.frameCount * Engine.FrameTime;
        public static float deltaTime => Engine.FrameTime;
    }

    public static class Debug
    {
        /// <summary>False, as in a release build, unless the host sets it.</summary>
        public static bool isDebugBuild { get; set; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            GameObject prefab;
            return Engine.resources.TryGetValue(path, out prefab) ? prefab : null;
        }
    }

    /// <summary>Kept in a file beside the program, as on a device; written on every change.</summary>
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs => prefs ?? (prefs = File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split(new[] { '\t' }, 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>());

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return int.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Prefs.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        static void Save() => File.WriteAllLines(file, Prefs.Select(p => p.Key + "\t" + p.Value));
    }

    /// <summary>The platform leaderboard is a sign-in service: this one keeps what was reported.</summary>
    public static class Social
    {
        public static readonly List<long> reportedScores = new List<long>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            reportedScores.Add(score);
            callback(true);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };

        /// <summary>Loads at the end of the frame: a scene in Engine.scenes is built, any other name is left empty.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.sceneToLoad = sceneName;
    }
}
