// Stand-in for the Unity engine's Time, Application and Debug: the real clock, the app's folders, log output.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame, fixedClock;
        static bool inFixed;
        static float frameTime, frameDelta;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float time => inFixed ? (float)fixedClock : frameTime;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta * timeScale;
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            lastFrame = clock.Elapsed.TotalSeconds;
            frameTime = 0; fixedClock = 0; frameDelta = 0; unscaledDeltaTime = 0; unscaledTime = 0; frameCount = 0;
            timeScale = 1f;
        }

        internal static void BeginFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            // The clamp to maximumDeltaTime here also caps unscaledDeltaTime and unscaledTime,
            // whereas in Unity only the scaled time is capped; for example, a 0.5 s stall adds
            // 0.3333333 to both.
            float dt = (float)Math.Min(now - lastFrame, maximumDeltaTime);
            lastFrame = now;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            frameDelta = dt;
            frameTime += dt * timeScale;
            frameCount++;
            inFixed = false;
        }

        internal static bool NextFixedStep()
        {
            if (fixedClock + fixedDeltaTime <= frameTime)
            {
                fixedClock += fixedDeltaTime;
                inFixed = true;
                return true;
            }
            inFixed = false;
            return false;
        }
    }

    public enum RuntimePlatform { LinuxPlayer = 13, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        // Host-facing: the start and the tests choose the data folder.
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string version { get; set; } = "0.1";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        /// <summary>
        /// This is always LinuxPlayer, whatever system the process runs on; Unity reports the
        /// platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        // Sessions run in this process, so the network counts as reachable.
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() => Engine.Quit();

        internal static void RaiseLog(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
    }

    public static class Debug
    {
        // Host-facing: where log lines go (the console by default).
        public static Action<LogType, string> Output = (type, text) => Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
        public static bool isDebugBuild => true;

        static void Write(LogType type, object message, string stack = "")
        {
            string text = message?.ToString() ?? "Null";
            Output?.Invoke(type, text);
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is dropped in this stub and in the other context overloads; Unity
        /// uses it to link the message to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception e)
        {
            if (e is AggregateException a && a.InnerException != null) e = a.InnerException;
            string stack = e.StackTrace ?? "";
            Write(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + stack, stack);
        }
        public static void LogException(Exception e, Object context) => LogException(e);
        /// <summary>
        /// All six DrawLine and DrawRay overloads do nothing in this stub, while Unity draws the
        /// line in the Scene view, and in the Game view when gizmos are on.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
