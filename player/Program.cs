// The start: plays the Unity player and the phone's screen and touch on the engine stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                if (line == "quit") break;
                Console.WriteLine(Run(line));
                Host.RunUntilIdle();
            }
            Host.Quit();
            return 0;
        }

        // The phone starts the app: the boot scene loads and runs until the app is idle.
        public static void Start()
        {
            Host.Boot();
            Host.RunUntilIdle();
        }

        // Runs one input line and returns what the phone shows or says.
        public static string Run(string line)
        {
            var parts = line.Split(new[] { ' ' }, 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            if (parts[0] != "screen") Host.NoteActivity();
            try
            {
                switch (parts[0])
                {
                    case "screen": return Screen();
                    case "tap": return rest.Contains("/") || FindObject(rest) != null ? TapPath(rest) : TapHandler(rest);
                    case "type": return Type(rest);
                    case "touch": return Touch(rest);
                    case "pause": Host.Pause(true); return "paused";
                    case "resume": Host.Pause(false); return "resumed";
                    case "wait": Host.Wait(float.Parse(rest, CultureInfo.InvariantCulture)); return "waited " + rest;
                    case "push": return Push(rest);
                    default: return "unknown command: " + parts[0];
                }
            }
            catch (Exception e)
            {
                return "error: " + (e.InnerException ?? e).Message;
            }
        }

        // Every active object that shows a Text, Image, Button, Toggle or InputField, with its path and text.
        public static string Screen()
        {
            var lines = new List<string>();
            foreach (var go in ActiveObjects())
            {
                if (Faded(go.transform)) continue;
                var shown = new List<string>();
                var text = go.GetComponent<Text>();
                if (text != null && text.enabled) shown.Add("\"" + text.text + "\"");
                var input = go.GetComponent<InputField>();
                if (input != null) shown.Add("input \"" + input.text + "\"");
                var toggle = go.GetComponent<Toggle>();
                if (toggle != null) shown.Add(toggle.isOn ? "toggle on" : "toggle off");
                var button = go.GetComponent<Button>();
                if (button != null && button.interactable) shown.Add("button");
                if (shown.Count == 0 && ((go.GetComponent<Image>()?.enabled ?? false) || go.GetComponent<RawImage>() != null)) shown.Add("image");
                if (shown.Count > 0) lines.Add(PathOf(go.transform) + ": " + string.Join(", ", shown));
            }
            return lines.Count == 0 ? "(nothing on screen)" : string.Join("\n", lines);
        }

        // under a canvas group at alpha 0: not seen (it may still take a tap)
        static bool Faded(Transform t)
        {
            return t != null && ((t.GetComponent<CanvasGroup>()?.alpha ?? 1f) == 0f || Faded(t.parent));
        }

        // The Button at that path (one that is not interactable takes no tap); else its Toggle switches; on a list item without either, the item's own click handler, as its root button would call it.
        static string TapPath(string path)
        {
            var go = FindObject(path) ?? throw new Exception("no active object at " + path);
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                if (!button.interactable) return "not interactable: " + path;
                button.onClick.Invoke();
                return "tapped " + path;
            }
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                toggle.isOn = !toggle.isOn;
                return "tapped " + path;
            }
            var handler = go.GetComponents<MonoBehaviour>().Select(c => c.GetType().GetMethod("OnClick", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase, null, System.Type.EmptyTypes, null))
                .FirstOrDefault(m => m != null) ?? throw new Exception("no button at " + path);
            handler.Invoke(go.GetComponents<MonoBehaviour>().First(c => handler.DeclaringType.IsInstanceOfType(c)), null);
            return "tapped " + path;
        }

        // "Component.Method [args]": calls that public handler on the topmost active component of that type.
        static string TapHandler(string call)
        {
            var words = call.Split(' ');
            var dot = words[0].LastIndexOf('.');
            if (dot < 0) throw new Exception("no active object at " + call);
            var typeName = words[0].Substring(0, dot);
            var methodName = words[0].Substring(dot + 1);
            var args = words.Skip(1).ToArray();
            var target = ActiveObjects().SelectMany(go => go.GetComponents<MonoBehaviour>())
                .LastOrDefault(c => c != null && c.enabled && c.GetType().Name == typeName)
                ?? throw new Exception("no active " + typeName);
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                ?? throw new Exception(typeName + " has no handler " + methodName + " with " + args.Length + " arguments");
            // a pointer event (the drag handlers) is given as the pointer's move along x
            var values = method.GetParameters().Select((p, i) => p.ParameterType == typeof(UnityEngine.EventSystems.PointerEventData)
                ? new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(float.Parse(args[i], CultureInfo.InvariantCulture), 0f) }
                : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            method.Invoke(target, values);
            return "tapped " + call;
        }

        // "X Y": a touch at that point in screen pixels, from the bottom left as Input.mousePosition gives them; none: the screen's centre.
        static string Touch(string rest)
        {
            var xy = rest.Length == 0 ? new[] { UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f }
                : rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            Host.Touch(xy[0], xy[1]);
            return "touched " + xy[0].ToString(CultureInfo.InvariantCulture) + " " + xy[1].ToString(CultureInfo.InvariantCulture);
        }

        static string Type(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, 2);
            var go = FindObject(parts[0]) ?? throw new Exception("no active object at " + parts[0]);
            var input = go.GetComponent<InputField>() ?? throw new Exception("no input field at " + parts[0]);
            input.text = parts.Length > 1 ? parts[1] : "";
            input.onEndEdit.Invoke(input.text);
            return "typed " + input.text;
        }

        // The phone's part of a push message: KEY=VALUE pairs handed to the messaging stand-in.
        static string Push(string rest)
        {
            var data = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            Firebase.Messaging.FirebaseMessaging.Deliver(data);
            return "pushed " + rest;
        }

        static IEnumerable<GameObject> ActiveObjects()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                if (!scene.isLoaded) continue;
                foreach (var root in scene.GetRootGameObjects())
                {
                    foreach (var go in Walk(root.transform)) yield return go;
                }
            }
        }

        static IEnumerable<GameObject> Walk(Transform t)
        {
            if (!t.gameObject.activeSelf) yield break;
            yield return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
            {
                foreach (var go in Walk(t.GetChild(i))) yield return go;
            }
        }

        static GameObject FindObject(string path)
        {
            return ActiveObjects().LastOrDefault(go => PathOf(go.transform) == path);
        }

        // Names joined by '/'; among siblings of the same name, the second and later get [2], [3]...
        static string PathOf(Transform t)
        {
            var name = t.name;
            if (t.parent != null)
            {
                int same = 0;
                for (int i = 0; i < t.GetSiblingIndex(); i++)
                {
                    if (t.parent.GetChild(i).name == t.name) same++;
                }
                if (same > 0) name += "[" + (same + 1) + "]";
            }
            return t.parent == null ? name : PathOf(t.parent) + "/" + name;
        }
    }
}
