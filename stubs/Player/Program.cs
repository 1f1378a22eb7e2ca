// Stand-in for the engine's player: the host's part of a run, and no more.
// Usage: Player --data <persistentDataPath> [--assets <streamingAssetsPath>] [--seconds N] [--click Object/child] [--wait S]
//        [--hold Object/child S] [--drag Object/child DX,DY]...
//        [phone settings (Phone.cs)]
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
            var clicks = new List<string[]>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if ((args[i] == "--hold" || args[i] == "--drag") && i + 2 < args.Length)
                    clicks.Add(new[] { args[i], args[i + 1], args[++i + 1] });
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--assets") assets = args[i + 1];
                else if (args[i] == "--click" || args[i] == "--wait") clicks.Add(new[] { args[i], args[i + 1] });
                else if (args[i] == "--seconds") seconds = Number(args[i + 1]);
            }
            Phone.Set(args);
            Directory.CreateDirectory(data);
            EngineHost.Configure(Path.GetFullPath(data), Path.GetFullPath(assets));
            Scenes.Register();
            Application.LoadLevel("StartupScene");
            if (clicks.Count > 0)
                new GameObject("Clicks").AddComponent<Clicker>().steps = clicks;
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

    // The user's taps, holds and drags from the command line, each made once its item is on screen, and waits.
    // A hold keeps the pointer still for S seconds; a drag moves it by DX,DY screen units over 0.2 seconds.
    public class Clicker : MonoBehaviour
    {
        public List<string[]> steps;
        float waitUntil, pressedAt = -1;
        bool moved;
        Vector3 start, move;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            if (steps.Count == 0 || Time.realtimeSinceStartup < waitUntil)
                return;
            string[] step = steps[0];
            float now = Time.realtimeSinceStartup;
            if (step[0] == "--wait")
                waitUntil = now + Program.Number(step[1]);
            else if (step[0] == "--click")
            {
                if (!Scenes.Click(step[1]))
                    return;
                Console.WriteLine("Player: tapped " + step[1]);
            }
            else if (pressedAt < 0)
            {
                if (!Scenes.Press(step[1]))
                    return;
                pressedAt = now;
                start = Input.mousePosition;
                string[] d = step[0] == "--drag" ? step[2].Split(',') : new[] { "0", "0" };
                move = new Vector3(Program.Number(d[0]), Program.Number(d[1]), 0);
                Console.WriteLine("Player: pressed " + step[1]);
                return;
            }
            else if (!moved)
            {
                // The release comes a frame after the pointer's last move, so that the object is dragged there.
                float part = (now - pressedAt) / (step[0] == "--drag" ? 0.2f : Program.Number(step[2]));
                Input.mousePosition = start + move * Mathf.Min(1f, part);
                moved = part >= 1f;
                return;
            }
            else
            {
                EngineHost.Release();
                pressedAt = -1;
                moved = false;
                Console.WriteLine("Player: released " + step[1] + (step[0] == "--drag" ? " moved by " + step[2] : ""));
            }
            steps.RemoveAt(0);
        }
    }
}
