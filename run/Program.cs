/*
 * Drives the game from standard input: after booting, it reads one command per line, runs it by
 * pushing key, axis, mouse or pointer input and stepping frames through Engine, and prints what
 * changed on screen. Main takes a text snapshot with ScreenLines before each command and compares
 * it with a fresh one afterwards, but only when Run reports that the change is worth printing.
 * Objects are addressed by name or slash path through Active, which sees only active objects,
 * while show falls back through Find to inactive objects under Boot.Root and Boot.Prefabs. The
 * game's log goes through PrefixWriter so its lines stand apart from command output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets.IntenseTPS.Scripts.Common;
using IngameDebugConsole;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Run
{
    /// <summary>The start: does Unity's part (builds the boot scene, runs frames, reads typed commands).</summary>
    public static class Program
    {
        /// <summary>
        /// Usage text, printed at start, after an unreadable command and after an unknown one.
        /// </summary>
        const string Help = "commands: wait <s> | frames <n> | key <name> | hold <name> <s> | axis <name> <v> | mouse <x> <y> | click <object> [<x> <y>] | enter <object> | exit <object> | drag <from> <to> [<x> <y>] | ui | show <object> | console <command> | quit";

        public static int Main(string[] args)
        {
            // Set before booting, so log lines from booting onward carry the prefix.
            Debug.output = new PrefixWriter(Console.Out, "  [game] ");
            Engine.FrameTime = 1f / 60f;
            Boot.RegisterAll();
            Boot.BootScene();
            Console.WriteLine("booted scene '" + SceneManager.GetActiveScene().name + "' at frame " + Time.frameCount);
            Console.WriteLine(Help);

            string line;
            // The loop ends when the game asks to quit, when input runs out (ReadLine returns
            // null), or on "quit".
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with # are skipped without echo, so a script file
                // can carry comments.
                if (line == "" || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                if (line == "quit") break;
                // Snapshot taken before the command so PrintChanges can show what the command
                // changed.
                List<string> before = ScreenLines();
                bool changes;
                try
                {
                    changes = Run(line);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    // Bad numbers (FormatException) and missing words (IndexOutOfRangeException)
                    // from Run's parsing land here: the help text is printed and the diff is
                    // skipped.
                    Console.WriteLine("cannot read that: " + Help);
                    continue;
                }
                catch (Exception e)
                {
                    // Any other failure is logged through Debug, and the diff is still printed,
                    // since the command may have changed the screen before it failed.
                    Debug.LogException(e);
                    changes = true;
                }
                while (GameManager.quiting && !Application.quitRequested && Time.unscaledTime < 36000) Engine.Frame();
                if (changes) PrintChanges(before, ScreenLines());
            }
            if (Application.quitRequested) Console.WriteLine("the game quit");
            return 0;
        }

        /// <summary>Runs one command, prints its result, and tells whether the screen's changes are worth printing.</summary>
        static bool Run(string line)
        {
            // Splits at the first run of whitespace, so "hold left shift 0.5" gives command "hold"
            // and rest "left shift 0.5"; words then holds each word of rest.
            string[] parts = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            string command = parts[0];
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            string[] words = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "wait":
                    Engine.Seconds(Number(words[0]));
                    break;
                case "frames":
                    Engine.Frames(int.Parse(words[0], CultureInfo.InvariantCulture));
                    break;
                case "key":
                    // A key press lasts one frame down, then one frame up.
                    Input.SetKey(rest, true);
                    Engine.Frame();
                    Input.SetKey(rest, false);
                    Engine.Frame();
                    break;
                case "hold":
                    // The last word is the time and everything before it is the key name, so names
                    // with spaces work: "hold left shift 0.5" holds "left shift" for 0.5 s. With
                    // no words, words[-1] throws IndexOutOfRangeException, and Main prints the
                    // help.
                    string key = string.Join(" ", words.Take(words.Length - 1));
                    Input.SetKey(key, true);
                    Engine.Seconds(Number(words[words.Length - 1]));
                    Input.SetKey(key, false);
                    Engine.Frame();
                    break;
                case "axis":
                    // Same split as hold: the last word is the axis value and the words before it
                    // are the axis name.
                    Input.SetAxis(string.Join(" ", words.Take(words.Length - 1)), Number(words[words.Length - 1]));
                    Engine.Frame();
                    break;
                case "mouse":
                    Input.SetMouse(new Vector2(Number(words[0]), Number(words[1])));
                    Engine.Frame();
                    break;
                case "click":
                    Vector2 place = Place(ref rest);
                    // Whether an object took the pointer decides, through Pointer, both the
                    // message and whether a diff is printed.
                    return Pointer(PointerHost.Click(Active(rest), place), rest);
                case "enter":
                    return Pointer(PointerHost.Enter(Active(rest)), rest);
                case "exit":
                    return Pointer(PointerHost.Exit(Active(rest)), rest);
                case "drag":
                    place = Place(ref rest);
                    // Once the place is taken off, the first two words are the source and the
                    // target, so names containing spaces cannot be dragged.
                    words = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    return Pointer(PointerHost.Drag(Active(words[0]), Active(words[1]), place), rest);
                case "ui":
                    foreach (string s in ScreenLines()) Console.WriteLine(s);
                    // Returns false because this command only reports and changes nothing.
                    return false;
                case "show":
                    Show(rest);
                    return false;
                case "console":
                    Console.WriteLine(DebugLogConsole.ExecuteCommand(rest));
                    Engine.Frame();
                    break;
                default:
                    Console.WriteLine("unknown command '" + command + "'; " + Help);
                    return false;
            }
            // Reached only by commands that break out of the switch; each one reports the frame
            // and game time and asks for a diff.
            Console.WriteLine("frame " + Time.frameCount + ", time " + Time.time.ToString("0.###", CultureInfo.InvariantCulture) + " s");
            return true;
        }

        /// <summary>
        /// Invariant culture, so "0.5" parses the same on any locale; bad text throws
        /// FormatException, which Main catches.
        /// </summary>
        static float Number(string text) => float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);

        /// <summary>The place on the object given by the last two words (fractions of its width and height from its lower
        /// left), taken off the words; the centre when they are not numbers.</summary>
        static Vector2 Place(ref string rest)
        {
            string[] words = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // At least three words are needed, an object name plus two numbers. "click Button 0.2
            // 0.8" leaves rest as "Button" and returns (0.2, 0.8), while "click Button", or a
            // non-number in either slot, leaves rest unchanged and gives the centre.
            if (words.Length < 3 || !float.TryParse(words[words.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                || !float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                return new Vector2(0.5f, 0.5f);
            rest = string.Join(" ", words.Take(words.Length - 2));
            return new Vector2(x, y);
        }

        /// <summary>The n-th active object (from 1, in hierarchy order) of a name or path written "name#n"; without "#n",
        /// the first.</summary>
        static GameObject Active(string name)
        {
            int n = 1, mark = name.LastIndexOf('#');
            // mark > 0 keeps a leading # as part of the name. The else resets n because a failed
            // TryParse leaves it at 0, so "Button#x" searches for the full name "Button#x" and
            // takes the first match.
            if (mark > 0 && int.TryParse(name.Substring(mark + 1), out n)) name = name.Substring(0, mark);
            else n = 1;
            // A leading / means the path must start at a root; it is stripped here and checked
            // through fromRoot below.
            string[] path = name.Trim('/').Split('/');
            // Only active objects are found, since FindObjectsOfType and GetComponentsInChildren
            // without true both skip inactive ones. Each match counts n down; with "#0" or a
            // negative number, n never reaches zero and the result is null.
            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
                foreach (Transform t in root.GetComponentsInChildren<Transform>())
                    if (Named(t, path, name.StartsWith("/")) && --n == 0) return t.gameObject;
            return null;
        }

        static bool Named(Transform t, string[] path, bool fromRoot)
        {
            // Compares the path from its last segment up through the parents, so "Canvas/Button"
            // matches any Button whose parent is named Canvas, at any depth.
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != path[i]) return false;
            // For a rooted path, the walk must leave the hierarchy exactly as the segments run
            // out.
            return !fromRoot || t == null;
        }

        static bool Pointer(bool received, string target)
        {
            // False means nothing was found or nothing took the event; then no frame runs and no
            // diff is printed.
            if (!received)
            {
                Console.WriteLine("no active object named '" + target + "' takes the pointer");
                return false;
            }
            // One frame lets the game react to the event before the after snapshot is taken.
            Engine.Frame();
            Console.WriteLine("done: " + target);
            return true;
        }

        /// <summary>What the screen shows: the main UI, the hud and its hit ring, the console, each window, and the text of each visible Text, one a line.</summary>
        static List<string> ScreenLines()
        {
            var lines = new List<string>();
            MainUI main = UnityEngine.Object.FindObjectOfType<MainUI>();
            if (main)
            {
                CanvasGroup group = main.GetComponent<CanvasGroup>();
                // Hidden means alpha 0; a main UI that is shown but not interactable is marked as
                // such.
                lines.Add("main UI: " + (group.alpha > 0 ? "shown" : "hidden") + (group.interactable ? "" : ", not interactable"));
                lines.Add("hud: " + (main.hudGroup.alpha > 0 ? "shown" : "hidden"));
                // The hit ring also counts as hidden when any enabled CanvasGroup above it has
                // alpha 0.
                lines.Add("hit ring: " + (main.HitGrop.alpha > 0 && Visible(main.HitGrop.transform) ? "shown" : "hidden"));
            }
            lines.Add("console window: " + (DebugLogManager.instance.isLogWindowVisible ? "shown" : "hidden"));
            foreach (WindowBase window in UnityEngine.Object.FindObjectsOfType<WindowBase>())
            {
                float alpha = window.canvasGroup.alpha;
                // Closed at alpha 0 or less, open only when fully opaque and interactable,
                // otherwise fading, for example "fading, alpha 0.50".
                string state = alpha <= 0 ? "closed" : alpha >= 1 && window.canvasGroup.interactable ? "open"
                    : "fading, alpha " + alpha.ToString("0.00", CultureInfo.InvariantCulture);
                lines.Add("window " + window.name + ": " + state);
            }
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                if (text.isActiveAndEnabled && text.text != "" && Visible(text.transform))
                    lines.Add("text " + PathOf(text.transform) + ": " + text.text);
            return lines;
        }

        static bool Visible(Transform t)
        {
            // GetComponentsInParent includes the object's own CanvasGroup; a disabled group does
            // not hide anything.
            foreach (CanvasGroup group in t.GetComponentsInParent<CanvasGroup>())
                if (group.enabled && group.alpha <= 0) return false;
            return true;
        }

        static string PathOf(Transform t)
        {
            string path = t.name;
            for (Transform p = t.parent; p != null; p = p.parent)
                if (p.parent != null || p.gameObject != Boot.Root) path = p.name + "/" + path;
            return path;
        }

        static void PrintChanges(List<string> before, List<string> after)
        {
            // Except compares as sets, so duplicate lines collapse and a change of order alone
            // prints nothing.
            foreach (string s in before.Except(after)) Console.WriteLine("  - " + s);
            foreach (string s in after.Except(before)) Console.WriteLine("  + " + s);
        }

        static GameObject Find(string name)
        {
            // Active objects are tried first, with the same path and #n rules; the fallback also
            // reaches inactive objects, but only below Boot.Root and Boot.Prefabs.
            GameObject found = Active(name);
            if (found) return found;
            foreach (GameObject root in new[] { Boot.Root, Boot.Prefabs })
            {
                if (!root) continue;
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                    if (("/" + PathOf(t)).EndsWith("/" + name.Trim('/'))) return t.gameObject;
            }
            return null;
        }

        /// <summary>The object's active state, position and rotation, and the public fields and properties of its components.</summary>
        static void Show(string name)
        {
            GameObject go = Find(name);
            if (!go)
            {
                Console.WriteLine("no object named '" + name + "'");
                return;
            }
            // activeSelf true with activeInHierarchy false means the object itself is on but an
            // ancestor is off.
            Console.WriteLine(PathOf(go.transform) + ": " + (go.activeInHierarchy ? "active" : go.activeSelf ? "inactive (a parent is inactive)" : "inactive")
                + ", position " + go.transform.position + ", rotation " + go.transform.eulerAngles + ", children " + go.transform.childCount);
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is Transform) continue;
                Console.WriteLine("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : ""));
                // Walks the component's type up through its base types and stops at Component,
                // Behaviour or MonoBehaviour, so their members are not listed; DeclaredOnly prints
                // each member once, at the type that declares it.
                for (Type t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        Console.WriteLine("    " + f.Name + " = " + Format(f.GetValue(c)));
                    foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        // Indexers and properties without a public getter are skipped, because
                        // GetValue cannot read them without arguments.
                        if (p.GetIndexParameters().Length > 0 || p.GetMethod == null || !p.GetMethod.IsPublic) continue;
                        string value;
                        // A getter that throws is reported by its exception type instead of ending
                        // the listing.
                        try { value = Format(p.GetValue(c)); }
                        catch (TargetInvocationException e) { value = "(throws " + e.InnerException.GetType().Name + ")"; }
                        Console.WriteLine("    " + p.Name + " = " + value);
                    }
                }
            }
        }

        static string Format(object value)
        {
            // Unity objects are checked first: a destroyed one is not a null reference but tests
            // false, so it prints as null.
            if (value is UnityEngine.Object o) return o ? "'" + o.name + "' (" + o.GetType().Name + ")" : "null";
            if (value == null) return "null";
            if (value is string s) return "\"" + s + "\"";
            if (value is IEnumerable items && !(value is string))
            {
                List<object> all = items.Cast<object>().ToList();
                // Collections show their count and at most five items, each formatted the same
                // way: seven items give "[7] a, b, c, d, e, ...".
                return "[" + all.Count + "] " + string.Join(", ", all.Take(5).Select(Format)) + (all.Count > 5 ? ", ..." : "");
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The game's log lines, marked so that they stand apart from the commands' results.</summary>
        class PrefixWriter : TextWriter
        {
            readonly TextWriter inner;
            readonly string prefix;

            public PrefixWriter(TextWriter inner, string prefix)
            {
                this.inner = inner;
                this.prefix = prefix;
            }

            public override Encoding Encoding => inner.Encoding;

            public override void WriteLine(string value)
            {
                // Each line of a multi-line message gets the prefix, and a trailing \r is cut so
                // CRLF text leaves no stray return; null writes one prefixed empty line.
                foreach (string line in (value ?? "").Split('\n')) inner.WriteLine(prefix + line.TrimEnd('\r'));
            }

            /// <summary>
            /// Single characters pass through without the prefix; only WriteLine(string) adds it.
            /// </summary>
            public override void Write(char value) => inner.Write(value);
        }
    }
}
