// Stand-in for the Unity engine API (UnityEngine): Application, Time, Debug, Input, Screen, SystemInfo and Resources.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        WindowsEditor,
        Android
    }

    public enum SystemLanguage
    {
        English
    }

    public enum ThreadPriority
    {
        Low,
        Normal
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return EngineHost.StreamingAssetsPath; } }

        // The Android player the game is built as: the streaming assets are read through WWW by their plain path and the
        // native plugins are asked for the device's data.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        // The switch happens at the end of the current frame.
        public static void LoadLevel(string name)
        {
            EngineHost.RequestLevel(name);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return EngineHost.RequestLevel(name);
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    // All clocks follow the engine's frame clock.
    public static class Time
    {
        public static float deltaTime { get { return EngineHost.deltaTime; } }
        public static float realtimeSinceStartup { get { return (float)EngineHost.time; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    // The pointer the host's presses set and move; the button goes up in the frame of EngineHost.Release.
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && EngineHost.upFrame == EngineHost.frameCount;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    // Only objects the host registered with EngineHost.RegisterResource are found.
    public static class Resources
    {
        public static Object Load(string path)
        {
            return EngineHost.resources.TryGetValue(path, out Object obj) ? obj : null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }
    }
}
