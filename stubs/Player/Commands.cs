// The start's typed commands (run, click, toggle, type, tap, key, background, screen, quit): the
// renderer and the player's fingers, as text. Tests drive the game with the same commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Stubs;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        /// <summary>Seconds run at the start before the first command (the splash loads the main scene).</summary>
        public const float StartSeconds = 2f;

        /// <summary>Runs one command line; false ends the start.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            string[] parts = line.Split(new[] { ' ' }, 2);
            string cmd = parts[0].ToLowerInvariant(), arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (cmd)
            {
                case "quit":
                    return false;
                case "run":
                    Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    return true;
                case "screen":
                    output.Write(Screen());
                    return true;
                case "background":
                    // The player switches to another app and comes back.
                    Engine.Broadcast("OnApplicationPause", true);
                    Engine.Broadcast("OnApplicationPause", false);
                    Engine.Step();
                    return true;
                case "key":
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    Engine.Step();
                    return true;
                case "click":
                case "toggle":
                case "tap":
                {
                    GameObject go = Find(arg);
                    bool done = go != null && (cmd == "tap" ? Tap(go) : Pointer.Click(go));
                    if (!done) output.WriteLine("No active object to " + cmd + ": " + arg);
                    Engine.Step();
                    return true;
                }
                case "type":
                {
                    string[] p = arg.Split(new[] { ' ' }, 2);
                    GameObject go = Find(p[0]);
                    if (go == null || !Pointer.Type(go, p.Length > 1 ? p[1] : "")) output.WriteLine("No active input field: " + p[0]);
                    Engine.Step();
                    return true;
                }
                default:
                    output.WriteLine("Unknown command: " + cmd + " (run S, click NAME, toggle NAME, type NAME TEXT, tap NAME, key CODE, background, screen, quit)");
                    return true;
            }
        }

        /// <summary>Whether the object or one below it shows a value (the renderer's view of it).</summary>
        private static bool Shows(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            if (go.GetComponent<CanvasGroup>() is CanvasGroup group && group.alpha <= 0) return false;
            if (go.GetComponent<Image>() is Image image && image.sprite != null && image.color.a > 0) return true;
            if (go.GetComponent<LineRenderer>() is LineRenderer line && line.enabled && line.positionCount > 0) return true;
            if (go.GetComponent<Text>() != null || go.GetComponent<TextMesh>() != null || go.GetComponent<Selectable>() != null || go.GetComponent<InputField>() != null) return true;
            foreach (Transform child in go.transform) if (Shows(child.gameObject)) return true;
            return false;
        }

        /// <summary>The active object of that name or path; NAME#N is the Nth of them, top to bottom as
        /// screen lists them (rows of a list share their names).</summary>
        private static GameObject Find(string name)
        {
            int hash = name.LastIndexOf('#');
            if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out int n)) return Engine.FindGameObject(name, false);
            name = name.Substring(0, hash);
            return Engine.Roots().SelectMany(Tree).Where(g => Shows(g) && (Engine.PathOf(g) == name || Engine.PathOf(g).EndsWith("/" + name))).Skip(n - 1).FirstOrDefault();
        }

        private static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform) foreach (GameObject g in Tree(child.gameObject)) yield return g;
        }

        private static bool Tap(GameObject go)
        {
            Pointer.Down(go);
            Engine.Step();
            Pointer.Up(go);
            return true;
        }

        /// <summary>The active UI tree: names with the values of their Text, Button, Toggle, Slider,
        /// InputField and Dropdown, and the points of a line.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Engine.Roots()) Print(root, 0, sb);
            return sb.ToString();
        }

        private static void Print(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy || !Shows(go)) return;
            var line = new StringBuilder(new string(' ', depth * 2) + go.name);
            if (go.GetComponent<InputField>() is InputField input) line.Append(" [input \"" + input.text + "\"]");
            else if (go.GetComponent<Text>() is Text text && text.enabled) line.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
            else if (go.GetComponent<TextMesh>() is TextMesh mesh) line.Append(" \"" + mesh.text + "\"");
            if (go.GetComponent<Image>() is Image image && image.enabled && image.sprite != null && image.color.a > 0) line.Append(" [" + image.sprite.name + "]");
            if (go.GetComponent<Button>() is Button button) line.Append(button.interactable ? " [button]" : " [button, off]");
            if (go.GetComponent<Toggle>() is Toggle toggle) line.Append(toggle.isOn ? " [on]" : " [off]");
            if (go.GetComponent<Dropdown>() is Dropdown dd && dd.value < dd.options.Count) line.Append(" [dropdown \"" + dd.options[dd.value].text + "\"]");
            if (go.GetComponent<LineRenderer>() is LineRenderer lr && lr.enabled)
                for (int i = 0; i < lr.positionCount; i++) line.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0},{1:0})", lr.GetPosition(i).x, lr.GetPosition(i).y));
            if (go.GetComponent<Slider>() is Slider slider) line.Append(" [slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            sb.AppendLine(line.ToString());
            foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, sb);
        }
    }
}
