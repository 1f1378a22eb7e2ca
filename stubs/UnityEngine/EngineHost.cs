// Stand-in for the Unity engine API (UnityEngine): the host side that builds scenes, registers resources and runs frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> bundleAssets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static double time;
        internal static float deltaTime;
        internal static int frameCount;
        static string pendingLevel;
        static AsyncOperation pendingLevelOp;
        static string persistentPath, streamingPath;
        static GameObject held;
        internal static int upFrame = -1;
        static int downFrame = -1;
        static bool updating;
        static readonly List<(GameObject, string)> mouseMessages = new List<(GameObject, string)>();

        public static void Configure(string persistentDataPath, string streamingAssetsPath)
        {
            persistentPath = persistentDataPath;
            streamingPath = streamingAssetsPath;
            Directory.CreateDirectory(persistentPath);
            PlayerPrefs.Load();
        }

        internal static string PersistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    persistentPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                        ?? Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                    Directory.CreateDirectory(persistentPath);
                }
                return persistentPath;
            }
        }

        internal static string StreamingAssetsPath
        {
            get
            {
                return streamingPath ??= Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH")
                    ?? Path.Combine(Path.GetTempPath(), "unity-standin", "streaming");
            }
        }

        // The builder runs at the end of the frame that asked for the scene, after the old scene is torn down.
        public static void RegisterScene(string sceneName, Action build)
        {
            scenes[sceneName] = build;
        }

        // A registered GameObject becomes an asset: it gets no more messages and is not part of any scene.
        public static void RegisterResource(string path, Object obj)
        {
            resources[path] = obj;
            if (obj is GameObject go)
                RegisterAsset(go);
        }

        // A GameObject made an asset as a prefab that only public fields point at: as above, without a path.
        public static void RegisterAsset(GameObject go)
        {
            go.isAsset = true;
        }

        // What the bundle of that name (its data's text, or every bundle when none) holds under that name; a load
        // gives a new copy of it.
        public static void RegisterBundleAsset(string name, GameObject asset, string bundle = null)
        {
            bundleAssets[bundle == null ? name : bundle + "/" + name] = asset;
            RegisterAsset(asset);
        }

        public static void SendMessage(GameObject go, string method, object arg = null)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    Messages.Call(mb, method, arg);
        }

        // The user's press as the engine makes it: the pointer over the point, then the object's scripts get
        // OnMouseDown if it has an enabled collider to take it; while held they get OnMouseDrag each frame, with
        // the pointer where the host has moved Input.mousePosition, and OnMouseUp on the release. A press or
        // release made during the frame's updates (the Player's) is seen by Input in that frame and sends its
        // message after the updates, so that an Update reading Input (TopPanelScript's drop-down) sees the
        // release before the tap's click; one made between frames (a test's) sends it at once.
        public static bool Press(GameObject go, Vector3 point)
        {
            Collider box = go.GetComponent<Collider>();
            Collider2D box2D = go.GetComponent<Collider2D>();
            if (!(box != null && box.enabled || box2D != null && box2D.enabled))
                return false;
            Camera cam = Camera.main;
            Vector3 offset = Quaternion.Inverse(cam.transform.rotation) * (point - cam.transform.position);
            float height = 2 * cam.orthographicSize, width = height * cam.pixelWidth / cam.pixelHeight;
            Input.mousePosition = new Vector3((offset.x / width + 0.5f) * cam.pixelWidth, (offset.y / height + 0.5f) * cam.pixelHeight, 0);
            held = go;
            downFrame = frameCount;
            Mouse(go, "OnMouseDown");
            return true;
        }

        public static bool Release()
        {
            if (held == null)
                return false;
            upFrame = frameCount;
            Mouse(held, "OnMouseUp");
            held = null;
            return true;
        }

        public static bool Tap(GameObject go, Vector3 point)
        {
            return Press(go, point) && Release();
        }

        static void Mouse(GameObject go, string message)
        {
            if (updating)
                mouseMessages.Add((go, message));
            else
                SendMessage(go, message);
        }

        // The objects of the loaded scenes that are active, in creation order.
        public static List<GameObject> ActiveObjects()
        {
            return objects.FindAll(go => go.activeInHierarchy);
        }

        // The live components of type T on the active objects, in creation order.
        internal static List<T> ActiveComponents<T>() where T : Component
        {
            var list = new List<T>();
            foreach (GameObject go in objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T found && !c.destroyed)
                            list.Add(found);
            return list;
        }

        public static void RunFrames(int count, float step = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
                Frame(step, true);
        }

        public static void RunSeconds(float seconds, float step = 1f / 60f)
        {
            double end = time + seconds - 1e-6;
            while (time < end)
                Frame(step, true);
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds, float step = 1f / 60f)
        {
            double end = time + maxSeconds - 1e-6;
            while (!done())
            {
                if (time >= end)
                    return false;
                Frame(step, true);
            }
            return true;
        }

        // Frames paced by the wall clock; seconds <= 0 runs until the process is stopped.
        public static void RunRealTime(float seconds)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (seconds <= 0 || last < seconds)
            {
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double wait = last + 1.0 / fps - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                double now = clock.Elapsed.TotalSeconds;
                Frame((float)(now - last), false);
                last = now;
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null)
                    go.DestroyTree();
            objects.Clear();
            behaviours.Clear();
            Coroutines.running.Clear();
            Triggers.touching.Clear();
            UnityPlayer.Deliver(true);
            pendingDestroy.Clear();
            scenes.Clear();
            resources.Clear();
            bundleAssets.Clear();
            pendingLevel = null;
            pendingLevelOp = null;
            time = 0;
            deltaTime = 0;
            frameCount = 0;
            Application.loadedLevelName = "";
            Input.mousePosition = new Vector3();
            held = null;
            upFrame = downFrame = -1;
            mouseMessages.Clear();
            PlayerPrefs.Load();
        }

        internal static AsyncOperation RequestLevel(string name)
        {
            pendingLevel = name;
            pendingLevelOp = new AsyncOperation();
            return pendingLevelOp;
        }

        // Start for new components, Update, the mouse messages, coroutines, 2D triggers, deferred destroys, then a pending level load.
        static void Frame(float step, bool fixedStep)
        {
            WWW.Settle(fixedStep);
            UnityPlayer.Deliver();
            frameCount++;
            time += step;
            deltaTime = step;
            updating = true;
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && Runnable(mb))
                {
                    mb.started = true;
                    Messages.Call(mb, "Start");
                }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Runnable(mb))
                    Messages.Call(mb, "Update");
            updating = false;
            foreach (var (go, message) in mouseMessages.ToArray())
                SendMessage(go, message);
            mouseMessages.Clear();
            if (held != null && downFrame != frameCount)
                SendMessage(held, "OnMouseDrag");
            Coroutines.ResumeAll();
            Triggers.Step();
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in list)
                    Object.DestroyNow(obj);
            }
            if (pendingLevel != null)
                LoadPendingLevel();
        }

        static bool Runnable(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        static void LoadPendingLevel()
        {
            string name = pendingLevel;
            AsyncOperation op = pendingLevelOp;
            pendingLevel = null;
            pendingLevelOp = null;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null && !go.keepOnLoad && !go.isAsset)
                    go.DestroyTree();
            Application.loadedLevelName = name;
            if (scenes.TryGetValue(name, out Action build))
            {
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else
                Debug.LogWarning("No builder registered for scene " + name);
            op.isDone = true;
        }
    }
}
