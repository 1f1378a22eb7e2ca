// Stand-in for the engine's player: the host's part of a run, and no more.
// Usage: Player --data <persistentDataPath> [--assets <streamingAssetsPath>] [--seconds N] [--click Object/child] [--wait S]...
// [phone settings (Phone.cs)]
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = Path.Combine(Path.GetTempPath(), "slots-player");
            string assets = "StreamingAssets";
            float seconds = 0f;
            var clicks = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--assets") assets = args[i + 1];
                else if (args[i] == "--click" || args[i] == "--wait") clicks.Add(args[i] == "--wait" ? "=" + args[i + 1] : args[i + 1]);
                else if (args[i] == "--seconds") seconds = Number(args[i + 1]);
            }
            Phone.Set(args);
            Directory.CreateDirectory(data);
            EngineHost.Configure(Path.GetFullPath(data), Path.GetFullPath(assets));
            Scenes.Register();
            Application.LoadLevel("StartupScene");
            if (clicks.Count > 0)
                new GameObject("Clicks").AddComponent<Clicker>().paths = clicks;
            EngineHost.RunRealTime(seconds);
            PrintScreen();
        }

        internal static float Number(string text)
        {
            return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
        }

        // What the screen shows: each active text mesh with its path and text.
        static void PrintScreen()
        {
            Console.WriteLine("Screen:");
            foreach (GameObject go in EngineHost.ActiveObjects())
            {
                tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
                if (text == null || text.text == "")
                    continue;
                string path = go.name;
                for (Transform t = go.transform.parent; t != null; t = t.parent)
                    path = t.name + "/" + path;
                Console.WriteLine("  " + path + ": " + text.text.Replace("\n", " "));
            }
        }
    }

    // The user's taps from the command line, each made once its item is on screen; "=S" waits S seconds.
    public class Clicker : MonoBehaviour
    {
        public List<string> paths;
        float waitUntil;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            if (paths.Count == 0 || Time.realtimeSinceStartup < waitUntil)
                return;
            if (paths[0].StartsWith("="))
                waitUntil = Time.realtimeSinceStartup + Program.Number(paths[0].Substring(1));
            else if (Scenes.Click(paths[0]))
                Console.WriteLine("Player: tapped " + paths[0]);
            else
                return;
            paths.RemoveAt(0);
        }
    }
}
