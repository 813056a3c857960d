// The start: does what the Unity player does. It builds the boot scene (main camera, EventSystem, the
// object GameLancher with its UIList and PopList), runs frames, and reads typed commands from standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class GameHost
    {
        /// <summary>A fresh engine with the boot scene; the launcher's Awake starts the game. Runs one frame.</summary>
        public static GameObject Boot()
        {
            Engine.Reset();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            var launcher = new GameObject("GameLancher");
            launcher.SetActive(false);
            foreach (var name in new[] { "UIList", "PopList" })
            {
                var list = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
                list.transform.SetParent(launcher.transform, false);
            }
            launcher.AddComponent<WelviVio.GameLancher>();
            launcher.SetActive(true);
            Engine.Step();
            return launcher;
        }

        /// <summary>Runs one typed command; false when the host should end.</summary>
        public static bool Command(string line)
        {
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            float F(int i) => float.Parse(parts[i], CultureInfo.InvariantCulture);
            switch (parts[0])
            {
                case "wait": Engine.Run(F(1)); break;
                case "tap":
                    var name = string.Join(" ", parts.Skip(1));
                    var target = Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
                    if (target == null) Console.WriteLine("no active object named " + name);
                    else Engine.Tap(target);
                    break;
                case "key": Engine.Key(parts[1]); break;
                case "drag": Engine.Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4))); break;
                case "screen": Console.Write(Engine.ScreenText()); break;
                case "quit": return false;
                default: Console.WriteLine("commands: wait <s>, tap <name>, key <name>, drag <x1> <y1> <x2> <y2>, screen, quit"); break;
            }
            return !Engine.QuitRequested;
        }

        public static int Main(string[] args)
        {
            Boot();
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
                if (!Command(line)) break;
            return 0;
        }
    }
}
