// The start: keeps the game's scenes and prefabs with the engine stand-in, loads Splash and runs
// frames while it reads the player's commands from standard input, one a line:
//   wait SECONDS | press KEY | release KEY | down NAME | up NAME | click NAME | screen
// The run ends at the end of input, or when the game quits; either way the stats are saved.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static class Program
    {
        public static void Main()
        {
            Scenes.Register();
            Engine.LoadSceneNow("Splash");
            string line;
            while (!Engine.hasQuit && (line = Console.ReadLine()) != null)
                Command(line.Trim());
            if (!Engine.hasQuit)
            {
                Application.Quit();
                Engine.Frame();
            }
        }

        public static void Command(string line)
        {
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    Engine.Run(seconds);
                    return;
                case "press" when Enum.TryParse(arg, out KeyCode key):
                case "release" when Enum.TryParse(arg, out key):
                    // One frame, so that the game sees the key go down or come up.
                    Input.SetKey(key, words[0] == "press");
                    Engine.Frame();
                    return;
                case "down":
                case "up":
                case "click":
                    Pointer(words[0], arg);
                    return;
                case "screen":
                    Screen();
                    return;
            }
            Console.WriteLine("? " + line + "   (wait SECONDS, press KEY, release KEY, down NAME, up NAME, click NAME, screen)");
        }

        static bool TakesPointer(GameObject go) => go.GetComponents<IEventSystemHandler>().Length > 0;

        /// <summary>Delivers a pointer press, release or click (down, up, click) to the active object of that name.</summary>
        static void Pointer(string kind, string name)
        {
            GameObject target = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .FirstOrDefault(g => g.name == name && TakesPointer(g));
            if (target == null)
            {
                Console.WriteLine("? no active object named " + name + " takes pointer events");
                return;
            }
            var data = new PointerEventData(EventSystem.current) { position = target.transform.position, pressEventCamera = Camera.main };
            if (kind != "up") ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            if (kind != "down") ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
            if (kind == "click") ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>Prints each active text, then each active object that takes pointer events.</summary>
        static void Screen()
        {
            Console.WriteLine("--- screen: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                Console.WriteLine("text " + text.name + ": " + text.text.Replace("\n", "\\n"));
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(TakesPointer))
                Console.WriteLine("button " + go.name);
            Console.WriteLine("---");
        }
    }
}
