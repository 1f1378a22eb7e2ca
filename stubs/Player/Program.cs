// Stand-in for the engine's player: the host's part of a start, and no more.
// Usage: Player --data <persistentDataPath> [--assets <streamingAssetsPath>] [--seconds N] [--click Object/child]...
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
                else if (args[i] == "--click") clicks.Add(args[i + 1]);
                else if (args[i] == "--seconds") seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
            }
            Directory.CreateDirectory(data);
            EngineHost.Configure(Path.GetFullPath(data), Path.GetFullPath(assets));
            Scenes.Register();
            Application.LoadLevel("StartupScene");
            if (clicks.Count > 0)
                new GameObject("Clicks").AddComponent<Clicker>().paths = clicks;
            EngineHost.RunRealTime(seconds);
        }
    }

    // The user's taps from the command line, each made once its item is on screen.
    public class Clicker : MonoBehaviour
    {
        public List<string> paths;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            if (paths.Count > 0 && Scenes.Click(paths[0]))
                paths.RemoveAt(0);
        }
    }
}
