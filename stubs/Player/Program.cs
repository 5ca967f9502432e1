// The host's part (stands in for the Unity player): starts the engine stand-in on build scene 0, runs
// frames at about 60 a second and plays the commands read from standard input, one a line:
//   click PATH     a tap on the active object at PATH (names from a root, joined by '/'; NAME#N is
//                  the N-th active child of that name, as the pages of a page view)
//   key NAME       a key (Escape, Space, ...) is down for one frame
//   hold PATH SECONDS  a long press on the object at PATH: down, held SECONDS, up (no tap)
//   type TEXT      the keyboard types TEXT into the focused input field (a tap focuses one)
//   wait SECONDS   frames run for that long before the next command
//   screen [PATH]  prints the active objects (under PATH) as a tree (texts, fills, buttons, toggles,
//                  image fonts, the page a page view shows)
//   quit
// At the end of its input it quits.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        const double FrameSeconds = 1.0 / 60;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            Scenes.Register();
            Engine.LoadSceneNow(Engine.BuildScenes[0]);
            // GAME_LAUNCH_LINK: the link the app was opened with, handed to the game as Android does.
            string link = Environment.GetEnvironmentVariable("GAME_LAUNCH_LINK");
            if (!string.IsNullOrEmpty(link)) SytaTo.UnityDeeplinks.Instance.onAndroidDeeplinkLaunch(link);
            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            var clock = Stopwatch.StartNew();
            double waitUntil = 0, nextFrame = 0;
            while (!Engine.QuitRequested)
            {
                // At most one command a frame, after the first frame has run (Start comes before any tap).
                if (Time.frameCount > 0 && clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    if (release != null)
                    {
                        release();
                        release = null;
                    }
                    if (commands.TryTake(out var command))
                        waitUntil = clock.Elapsed.TotalSeconds + Run(command.Trim());
                    else if (commands.IsCompleted) break;
                }
                Engine.Frame();
                nextFrame += FrameSeconds;
                double ahead = nextFrame - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
                else nextFrame = clock.Elapsed.TotalSeconds;
            }
            Engine.Quit();
            return 0;
        }

        /// <summary>What ends a long press, once its time has run.</summary>
        static Action release;

        /// <summary>Plays one command; returns the seconds to run frames before the next.</summary>
        static double Run(string command)
        {
            if (command.Length == 0 || command.StartsWith("#")) return 0;
            Console.WriteLine("> " + command);
            int space = command.IndexOf(' ');
            string verb = space < 0 ? command : command.Substring(0, space);
            string arg = space < 0 ? "" : command.Substring(space + 1).Trim();
            switch (verb)
            {
                case "click":
                    var target = FindActive(arg);
                    if (target == null) Console.WriteLine("[click] no active object at " + arg);
                    else
                    {
                        try { Click(target); }
                        catch (Exception e) { Console.Error.WriteLine("Exception: " + e); }
                    }
                    return 0;
                case "key":
                    if (Enum.TryParse<KeyCode>(arg, true, out var key)) Input.Press(key);
                    else Console.WriteLine("[key] unknown key " + arg);
                    return 0;
                case "hold":
                    int last = arg.LastIndexOf(' ');
                    var pressed = last > 0 ? FindActive(arg.Substring(0, last)) : null;
                    if (pressed == null || !double.TryParse(arg.Substring(last + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var held))
                    {
                        Console.WriteLine("[hold] usage: hold PATH SECONDS, at an active object");
                        return 0;
                    }
                    // The press as the event system sends it: the objects under the pointer are the
                    // pressed one and its parents; a drag may start, then the press is held.
                    var press = new PointerEventData(EventSystem.current);
                    for (var t = pressed.transform; t != null; t = t.parent) press.hovered.Add(t.gameObject);
                    Send<IInitializePotentialDragHandler>(pressed, h => h.OnInitializePotentialDrag(press));
                    Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(press));
                    release = () => { if (pressed) Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(press)); };
                    return held;
                case "type":
                    var field = Engine.AllRoots().SelectMany(r => r.GetComponentsInChildren<InputField>()).FirstOrDefault(f => f.isFocused);
                    if (field == null) Console.WriteLine("[type] no input field has the focus");
                    else field.text += arg;
                    return 0;
                case "wait":
                    return double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 0;
                case "screen":
                    PrintScreen(arg);
                    return 0;
                case "quit":
                    Engine.Quit();
                    return 0;
                default:
                    Console.WriteLine("[?] commands: click PATH, hold PATH SECONDS, key NAME, type TEXT, wait SECONDS, screen [PATH], quit");
                    return 0;
            }
        }

        static GameObject FindActive(string path)
        {
            var parts = path.Trim('/').Split('/');
            foreach (var root in Engine.AllRoots())
            {
                var found = Walk(root, parts, 0);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>A name in a path may end in #N: the N-th active child of that name (pages of one prefab share a name).</summary>
        static GameObject Walk(GameObject go, string[] parts, int i)
        {
            if (!go || !go.activeInHierarchy || go.name != parts[i].Split('#')[0]) return null;
            if (i == parts.Length - 1) return go;
            var next = parts[i + 1].Split('#');
            int nth = next.Length > 1 ? int.Parse(next[1]) : 0, seen = 0;
            foreach (Transform child in go.transform)
            {
                if (nth > 0 && (!child.gameObject.activeInHierarchy || child.name != next[0] || ++seen != nth)) continue;
                var found = Walk(child.gameObject, parts, i + 1);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>A tap, as the event system sends it: each event to the nearest object upwards that handles it.</summary>
        static void Click(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current);
            bool handled = Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            handled |= Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            handled |= Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            if (!handled) Console.WriteLine("[click] nothing handles a tap on " + target.name);
        }

        static bool Send<T>(GameObject target, Action<T> send) where T : class
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers) send(h);
                return true;
            }
            return false;
        }

        static void PrintScreen(string path)
        {
            var sb = new StringBuilder();
            if (path.Length == 0)
            {
                foreach (var root in Engine.AllRoots()) Print(root, 0, sb);
            }
            else
            {
                var go = FindActive(path);
                if (go == null) sb.AppendLine("[screen] no active object at " + path);
                else Print(go, 0, sb);
            }
            Console.Write(sb.ToString());
            Console.Out.Flush();
        }

        static void Print(GameObject go, int depth, StringBuilder sb)
        {
            if (!go || !go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (var c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text t when t.enabled:
                        sb.Append(" [Text \"").Append((t.text ?? "").Replace("\n", "\\n")).Append("\"]");
                        break;
                    case Image i when i.enabled:
                        sb.Append(" [Image fill=").Append(i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
                        break;
                    case Button b:
                        sb.Append(b.interactable ? " [Button]" : " [Button disabled]");
                        break;
                    case SpriteRenderer sr when sr.enabled && sr.sprite != null:
                        sb.Append(" [Sprite ").Append(sr.sprite.name).Append(']');
                        break;
                    case Toggle tg:
                        sb.Append(tg.isOn ? " [Toggle on]" : " [Toggle off]");
                        break;
                    case ImageFont f:
                        sb.Append(" [ImageFont \"").Append(f.text).Append("\"]");
                        break;
                    case PageView pv when pv.GetPageCount() > 0:
                        sb.Append(" [Page ").Append(pv.CurrentIndex + 1).Append(" of ").Append(pv.GetPageCount()).Append(']');
                        break;
                    case ImageFontNonPool f:
                        sb.Append(" [ImageFont \"").Append(f.text).Append("\"]");
                        break;
                }
            }
            sb.AppendLine();
            var container = go.GetComponents<ImageFont>().Select(f => f.container)
                .Concat(go.GetComponents<ImageFontNonPool>().Select(f => f.container)).FirstOrDefault();
            foreach (Transform child in go.transform)
                if (container == null || child.gameObject != container) Print(child.gameObject, depth + 1, sb);
        }
    }
}
