// Stand-in for Unity (UnityEngine): the host's frame loop and scene registry (UnityHost, not Unity API),
// Time, Input, Screen, SceneManager, Application, PlayerPrefs and Debug; see README.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the host (the example, a test) drives in place of Unity's player loop.</summary>
    public static class UnityHost
    {
        internal static readonly List<Transform> rootTransforms = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> loads = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static string activeScene = string.Empty;

        /// <summary>Seconds each Frame() adds to the clock before Time.timeScale (1/30 by default).</summary>
        public static float DeltaTime = 1f / 30f;

        /// <summary>Whether Debug logs are printed to the console (they reach LogMessage either way).</summary>
        public static bool PrintLogs = true;

        /// <summary>Every Debug.Log/LogWarning/LogError/LogException, with its text.</summary>
        public static event Action<LogType, string> LogMessage;

        /// <summary>Raised at the end of Reset: the other stand-ins drop what they hold for the old world
        /// (pending loads, pooled instances, the voice engine).</summary>
        internal static event Action WorldReset;

        /// <summary>Set once the game calls Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Makes a scene loadable by name; build creates its objects and components.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Loads a registered scene now: destroys the root objects not kept by DontDestroyOnLoad,
        /// makes the scene active and runs its build.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered");
            }
            foreach (Transform root in rootTransforms.ToArray())
            {
                if (!root.gameObject.keepOnLoad)
                {
                    root.gameObject.DestroyNow();
                }
            }
            activeScene = name;
            scenes[name]();
        }

        /// <summary>One frame: time advances, input events apply, pending scene loads run, then Start of
        /// new scripts, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame
        /// coroutines and due Destroys.</summary>
        public static void Frame()
        {
            Time.Advance();
            Input.NextFrame();
            foreach (KeyValuePair<string, AsyncOperation> load in loads.ToArray())
            {
                loads.Remove(load);
                LoadScene(load.Key);
                load.Value.isDone = true;
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            Run("FixedUpdate");
            Run("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Resume(false);
            }
            Run("LateUpdate");
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Resume(true);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (KeyValuePair<Object, double> d in destroys.ToArray())
            {
                if (d.Value <= Time.timeDouble && destroys.Remove(d))
                {
                    Object.DestroyImmediate(d.Key);
                }
            }
        }

        /// <summary>A fresh world: no objects, scenes, pending work, prefs, input or time. Objects of the
        /// old world equal null from now on.</summary>
        public static void Reset()
        {
            foreach (Transform root in rootTransforms)
            {
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.destroyed = true;
                    t.gameObject.components.ForEach(c => c.destroyed = true);
                }
            }
            rootTransforms.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroys.Clear();
            scenes.Clear();
            loads.Clear();
            activeScene = string.Empty;
            QuitRequested = false;
            PlayerPrefs.values.Clear();
            Application.ClearPersistentData();
            Time.Reset();
            Input.Reset();
            SetScreenSize(1136, 640);
            Random.Source = new System.Random();
            WorldReset?.Invoke();
        }

        /// <summary>The key goes down on the next frame (GetKeyDown; it stays held until released).</summary>
        public static void PressKey(KeyCode key)
        {
            Input.queued.Add(new KeyValuePair<KeyCode, bool>(key, true));
        }

        /// <summary>The key comes up on the next frame (GetKeyUp).</summary>
        public static void ReleaseKey(KeyCode key)
        {
            Input.queued.Add(new KeyValuePair<KeyCode, bool>(key, false));
        }

        /// <summary>Input.GetAxis(name) returns value until it is set again.</summary>
        public static void SetAxis(string name, float value)
        {
            Input.axes[name] = value;
        }

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>The application loses or regains focus: OnApplicationPause(!focused) and
        /// OnApplicationFocus(focused) go to every active script.</summary>
        public static void SetFocus(bool focused)
        {
            Broadcast("OnApplicationPause", !focused);
            Broadcast("OnApplicationFocus", focused);
        }

        internal static void Broadcast(string method, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.isActiveAndEnabled)
                {
                    Call(b, method, args);
                }
            }
        }

        static void Run(string method)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && b.isActiveAndEnabled)
                {
                    Call(b, method);
                }
            }
        }

        /// <summary>Calls a script's method by name (inherited and non-public ones too; bool argument for
        /// the focus/pause ones); an exception is logged, as Unity does.</summary>
        internal static void Call(MonoBehaviour b, string method, params object[] args)
        {
            string key = b.GetType().FullName + ":" + method;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                Type[] types = args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                }
                methods[key] = m;
            }
            try
            {
                m?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            destroys.Add(new KeyValuePair<Object, double>(obj, Time.timeDouble + t));
        }

        internal static AsyncOperation QueueLoad(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            loads.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
            return operation;
        }

        internal static void Log(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (PrintLogs)
            {
                Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            }
            LogMessage?.Invoke(type, text);
        }
    }

    /// <summary>Frame time: each UnityHost.Frame() adds UnityHost.DeltaTime * timeScale.</summary>
    public static class Time
    {
        static double now;
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        public static float deltaTime
        {
            get { return UnityHost.DeltaTime * timeScale; }
        }

        public static float time
        {
            get { return (float)now; }
        }

        /// <summary>Real seconds since the start (or the last UnityHost.Reset).</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        internal static double timeDouble
        {
            get { return now; }
        }

        internal static void Advance()
        {
            frameCount++;
            now += deltaTime;
        }

        internal static void Reset()
        {
            now = 0;
            frameCount = 0;
            timeScale = 1f;
            clock.Restart();
        }
    }

    /// <summary>Keys and axes as the host sets them through UnityHost.PressKey/ReleaseKey/SetAxis.</summary>
    public static class Input
    {
        internal static readonly List<KeyValuePair<KeyCode, bool>> queued = new List<KeyValuePair<KeyCode, bool>>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        internal static void NextFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyValuePair<KeyCode, bool> e in queued)
            {
                if (e.Value ? held.Add(e.Key) : held.Remove(e.Key))
                {
                    (e.Value ? down : up).Add(e.Key);
                }
            }
            queued.Clear();
        }

        internal static void Reset()
        {
            queued.Clear();
            axes.Clear();
            held.Clear();
            down.Clear();
            up.Clear();
        }
    }

    public enum KeyCode
    {
        Tab = 9,
        Escape = 27,
        Semicolon = 59,
        F = 102,
        H = 104,
        J = 106,
        K = 107,
        L = 108,
    }

    /// <summary>The screen size in pixels (UnityHost.SetScreenSize; 1136 x 640 by default).</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1136;
        public static int height { get; internal set; } = 640;
    }

    public static class Application
    {
        /// <summary>The Assets folder next to the program (the build copies Resources and StreamingAssets there).</summary>
        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        static string persistent;

        /// <summary>A folder under the system temp folder, made on first use and kept for the process as a
        /// device keeps an app's; UnityHost.Reset empties it (as PlayerPrefs, the data of a fresh install)
        /// and the end of the process deletes it.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    string path = persistent = Directory.CreateTempSubdirectory("GamePersistentData").FullName;
                    AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(path, true);
                }
                return persistent;
            }
        }

        internal static void ClearPersistentData()
        {
            if (persistent != null && Directory.Exists(persistent))
            {
                foreach (string folder in Directory.GetDirectories(persistent))
                {
                    Directory.Delete(folder, true);
                }
                foreach (string file in Directory.GetFiles(persistent))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>Opens nothing: the address is logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>Sends OnApplicationQuit to the active scripts and sets UnityHost.QuitRequested.</summary>
        public static void Quit()
        {
            if (!UnityHost.QuitRequested)
            {
                UnityHost.QuitRequested = true;
                UnityHost.Broadcast("OnApplicationQuit");
            }
        }
    }

    /// <summary>Preferences kept in memory for the run (cleared by UnityHost.Reset).</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    /// <summary>Logs go to the console (unless UnityHost.PrintLogs is off) and to UnityHost.LogMessage.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            UnityHost.Log(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            UnityHost.Log(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            UnityHost.Log(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            UnityHost.Log(LogType.Exception, exception);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Loads scenes registered with UnityHost.RegisterScene; a load runs at the start of the next frame.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = UnityHost.activeScene };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return UnityHost.QueueLoad(sceneName);
        }
    }
}
