// The host example: Unity's part and no more. It loads "OneScene", runs frames in game time and
// takes typed commands, one a line: click PATH, back, wait SECONDS, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// Reads one command per console line and moves the scene forward through Engine.Step frames.
    /// Setup prepares the engine, then LoadScene and one Step start the scene. Click and back each
    /// act and then advance one frame, while wait advances a rounded count of frames. Find, Click,
    /// CoverOf and Show all walk the same depth-first listing from All, so "drawn after" in CoverOf
    /// means "later in that listing". The loop ends at end of input, on the quit command, or when
    /// Application.quitting sets the shared quit flag, which also cuts a running wait short.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Returns the token after the named flag, or null when the flag is absent or is the
            // last argument; "--host a.json" gives "a.json", and null lets Setup fall back to its
            // default files.
            string Arg(string name) => Array.IndexOf(args, name) is int at && at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
            Debug.isDebugBuild = args.Contains("--debug");
            Scene.Setup(Arg("--host"), Arg("--server"));
            bool quit = false;
            // Subscribed before the scene loads, so a quit raised during any frame, including the
            // first, is seen by the read loop and by a running wait.
            Application.quitting += () => { quit = true; Console.WriteLine("[play] the game called Application.Quit"); };
            SceneManager.LoadScene("OneScene");
            Engine.Step();
            string line;
            while (!quit && (line = Console.ReadLine()) != null)
            {
                // Splits into at most two parts, the command word and the rest, so a path
                // containing spaces stays whole; a blank line gives no parts and lands on case
                // null.
                string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                string rest = parts.Length > 1 ? parts[1].Trim() : "";
                switch (parts.FirstOrDefault())
                {
                    case null:
                        break;
                    case "click":
                        string refused = Click(rest);
                        // A refused click is only reported; the frame still advances below.
                        if (refused != null) Console.WriteLine("[play] " + refused);
                        Engine.Step();
                        break;
                    case "back":
                        Input.PressKey(KeyCode.Escape);
                        Engine.Step();
                        break;
                    // Matches only when the rest parses as a number in invariant culture, so "0.5"
                    // works whatever the machine's locale; "wait abc" falls through to the help
                    // text.
                    case "wait" when float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                        // The frame count is seconds / FrameTime rounded; with a FrameTime of 0.1,
                        // "wait 1" runs 10 frames, while zero or negative seconds run none.
                        for (int i = 0; i < Math.Round(seconds / Engine.FrameTime) && !quit; i++) Engine.Step();
                        break;
                    case "show":
                        Console.Write(Show());
                        break;
                    case "quit":
                        quit = true;
                        break;
                    default:
                        Console.WriteLine("[play] commands: click PATH | back | wait SECONDS | show | quit");
                        break;
                }
            }
            Console.WriteLine("[play] quit");
            return 0;
        }

        /// <summary>
        /// Pre-order walk: the object, then each child's subtree in child order, which is the draw
        /// order CoverOf relies on.
        /// </summary>
        private static IEnumerable<GameObject> All(GameObject go) =>
            new[] { go }.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => All(go.transform.GetChild(i).gameObject)));

        private static IEnumerable<GameObject> All() => SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(All);

        /// <summary>
        /// Joins names from the root down with "/", e.g. "MainCanvas/MainUIGroup/GameMenu".
        /// </summary>
        private static string PathOf(GameObject go) =>
            go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>A full path, or its end: "accelerateBtn" finds "MainCanvas/.../accelerateBtn".</summary>
        public static GameObject Find(string path) =>
            All().Where(o => PathOf(o) == path || PathOf(o).EndsWith("/" + path)).OrderByDescending(o => o.activeInHierarchy).FirstOrDefault();

        /// <summary>Taps the button at path; says why not when it can't.</summary>
        public static string Click(string path)
        {
            // When several objects share the same path end, Find prefers an active one; ties keep
            // listing order because OrderByDescending is stable.
            GameObject go = Find(path);
            Button button = go?.GetComponent<Button>();
            // A missing object and an object without a Button give the same message.
            if (button == null) return "no button at " + path;
            if (!go.activeInHierarchy) return "not on screen: " + PathOf(go);
            if (!button.interactable) return "not interactable: " + PathOf(go);
            GameObject cover = CoverOf(go);
            if (cover != null) return "covered by " + PathOf(cover) + ": " + PathOf(go);
            try
            {
                // Listeners run right away, so a click-interval listener can make the button
                // non-interactable before the next command.
                button.onClick.Invoke();
            }
            catch (Exception e)
            {
                // As Unity's event system: a listener's exception is logged and the frame goes on.
                Debug.LogException(e);
            }
            // Null tells Main the tap went through.
            return null;
        }

        /// <summary>What takes the tap first: a shown image drawn after the button, not inside it, whose rect holds the button's centre.</summary>
        private static GameObject CoverOf(GameObject button)
        {
            // The button is active here because Click checked it first, so IndexOf finds it and
            // only later-drawn active objects are searched.
            List<GameObject> drawn = All().Where(o => o.activeInHierarchy).ToList();
            Vector3 at = button.transform.position;
            // Objects inside the button's own subtree are excluded, so its own label or icon never
            // covers it; a mask laid over it as a later sibling does while active.
            return drawn.Skip(drawn.IndexOf(button) + 1).FirstOrDefault(o => o.GetComponent<Image>() != null
                && !PathOf(o).StartsWith(PathOf(button) + "/") && Holds((RectTransform)o.transform, at));
        }

        /// <summary>
        /// Treats the rect's position as its centre, with edges excluded; a 160 by 160 rect at (0,
        /// -600) holds points strictly within 80 of that centre on each axis.
        /// </summary>
        private static bool Holds(RectTransform rect, Vector3 at) =>
            Math.Abs(at.x - rect.position.x) < rect.sizeDelta.x / 2 && Math.Abs(at.y - rect.position.y) < rect.sizeDelta.y / 2;

        /// <summary>The screen in words: the open panels and scripted objects, the buttons, and every text shown.</summary>
        public static string Show()
        {
            var screen = new System.Text.StringBuilder();
            // Root objects are skipped; every active descendant is reported in draw order.
            foreach (GameObject go in All().Where(o => o.activeInHierarchy && o.transform.parent != null))
            {
                // Only scripts from GameMain's assembly are named, so engine components such as
                // Button or Text never make an object a panel.
                string[] scripts = go.GetComponents<MonoBehaviour>().Where(b => b.GetType().Assembly == typeof(GameMain).Assembly)
                    .Select(b => b.GetType().Name).ToArray();
                // Direct children of MainCanvas are listed as panels even when they have no
                // script.
                if (scripts.Length > 0 || go.transform.parent.name == "MainCanvas")
                {
                    screen.AppendLine("[panel] " + PathOf(go) + (scripts.Length > 0 ? " (" + string.Join(", ", scripts) + ")" : ""));
                }
                if (go.GetComponent<Button>() != null) screen.AppendLine("[button] " + PathOf(go));
                string text = go.GetComponent<Text>()?.text;
                if (!string.IsNullOrEmpty(text)) screen.AppendLine("[text]  " + PathOf(go) + ": " + text);
            }
            return screen.ToString();
        }
    }
}
