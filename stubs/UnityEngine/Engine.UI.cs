// Stand-in for Unity's player (Unity is not here), the UI half of the driving surface: Click and
// Set reach UI controls by object name (or an OnGUI button by label), ScreenText prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Engine
    {
        // Presses the first active object of that name that takes the press: pointer down, up and
        // click go to its enabled handlers (a Button invokes onClick, a Toggle flips isOn; a control
        // that is not interactable, or under a CanvasGroup with interactable or blocksRaycasts off, takes
        // nothing; an exception in a handler is logged, as Unity's event system does).
        // Else the next OnGUI pass gets the press for a GUILayout.Button with that label.
        // Runs one Frame either way; true when something took the press.
        public static bool Click(string name)
        {
            foreach (GameObject go in AllObjects())
                if (go.name == name && go.activeInHierarchy && Press(go)) { Frame(); return true; }
            GUILayout.Pressed = false;
            PendingGuiClick = name;
            Frame();
            PendingGuiClick = null;
            return GUILayout.Pressed;
        }

        static bool Press(GameObject go)
        {
            if (!CanvasGroup.Allows(go.transform, false)) return false;
            var data = new PointerEventData(EventSystem.current) { position = ScreenPoint(go) };
            var targets = Array.FindAll(go.GetComponents<MonoBehaviour>(),
                m => m.isActiveAndEnabled && !(m is Selectable s && !s.IsInteractable()));
            bool taken = false;
            foreach (var m in targets) if (m is IPointerDownHandler h) { taken = true; Catch(() => h.OnPointerDown(data)); }
            foreach (var m in targets) if (m is IPointerUpHandler h) { taken = true; Catch(() => h.OnPointerUp(data)); }
            foreach (var m in targets) if (m is IPointerClickHandler h) { taken = true; Catch(() => h.OnPointerClick(data)); }
            return taken;
        }

        // Sets the value of the first active, interactable Slider of that name (onValueChanged fires
        // when the value changes). Runs one Frame either way; false when there is no such slider.
        public static bool Set(string name, float value)
        {
            Slider found = null;
            foreach (GameObject go in AllObjects())
            {
                Slider s = go.GetComponent<Slider>();
                if (go.name == name && s != null && s.isActiveAndEnabled && s.IsInteractable() && CanvasGroup.Allows(s, false))
                {
                    found = s;
                    Catch(() => s.value = value);
                    break;
                }
            }
            Frame();
            return found != null;
        }

        // The screen as text, one line a thing. "ui:" the active controls, images and texts in hierarchy
        // order, indented under the listed objects above them, then the OnGUI controls of the last
        // pass; "world:" each active renderer or TextMesh in front of Camera.main and on screen, with
        // its screen point and material name (a texture in brackets), "(back)" when turned away, or text;
        // "sound:" each AudioSource playing, with its clip and volume.
        public static string ScreenText()
        {
            var ui = new StringBuilder();
            var world = new StringBuilder();
            var sound = new StringBuilder();
            var listed = new HashSet<GameObject>();
            Camera cam = Camera.main;
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                string line = UiLine(go);
                if (line != null)
                {
                    int depth = 1;
                    for (Transform t = go.transform.parent; t != null; t = t.parent)
                        if (listed.Contains(t.gameObject)) depth++;
                    listed.Add(go);
                    ui.Append(' ', 2 * depth).AppendLine(line);
                }
                line = cam == null ? null : WorldLine(go, cam);
                if (line != null) world.Append("  ").AppendLine(line);
                foreach (AudioSource a in go.GetComponents<AudioSource>())
                    if (a.enabled && a.isPlaying) sound.Append("  ").AppendLine(go.name + ": " + a.clip.name + " volume " + Num(a.volume));
            }
            foreach (string line in GUILayout.Drawn) ui.Append("  ").AppendLine(line);
            var text = new StringBuilder();
            if (ui.Length > 0) text.AppendLine("ui:").Append(ui);
            if (world.Length > 0) text.AppendLine("world:").Append(world);
            if (sound.Length > 0) text.AppendLine("sound:").Append(sound);
            return text.ToString();
        }

        static string UiLine(GameObject go)
        {
            var kinds = new List<string>();
            string text = null;
            foreach (Behaviour b in go.GetComponents<Behaviour>())
            {
                if (!b.enabled) continue;
                string off = b is Selectable s && !s.IsInteractable() ? ", disabled" : "";
                if (b is Canvas) kinds.Add("canvas" + (go.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && g.alpha < 1 ? " alpha " + Num(g.alpha) : ""));
                else if (b is Image im) kinds.Add("image" + (im.sprite != null && im.sprite.name != "" ? " " + im.sprite.name : "") + Tint(im.color));
                else if (b is Button) kinds.Add("button" + off);
                else if (b is Toggle tg) kinds.Add("toggle " + (tg.isOn ? "on" : "off") + off);
                else if (b is Slider sl) kinds.Add("slider " + Num(sl.value) + off);
                else if (b is Text tx) text = ": \"" + OneLine(tx.text) + "\"" + Tint(tx.color);
            }
            if (kinds.Count == 0 && text == null) return null;
            return go.name + (kinds.Count > 0 ? " [" + string.Join("; ", kinds) + "]" : "") + text;
        }

        static string WorldLine(GameObject go, Camera cam)
        {
            Renderer r = go.GetComponent<Renderer>();
            TextMesh tm = go.GetComponent<TextMesh>();
            if (tm == null ? r == null || !r.enabled : r != null && !r.enabled) return null;
            Vector3 p = cam.WorldToScreenPoint(go.transform.position);
            if (p.z <= 0 || p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) return null;
            string what;
            if (tm != null) what = "\"" + OneLine(tm.text) + "\"" + Tint(tm.color);
            else if (Vector3.Dot(go.transform.forward, cam.transform.forward) < 0) what = "(back)";
            else
            {
                Material m = r.sharedMaterial;
                what = m == null ? "(no material)"
                    : m.name + (m.mainTexture != null ? " [" + m.mainTexture.name + "]" : "") + Tint(m.color);
            }
            return go.name + " (" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ") " + what;
        }

        static Vector2 ScreenPoint(GameObject go)
        {
            Camera cam = Camera.main;
            if (cam == null) return new Vector2(Screen.width / 2f, Screen.height / 2f);
            Vector3 p = cam.WorldToScreenPoint(go.transform.position);
            return new Vector2(p.x, p.y);
        }

        static string OneLine(string s) { return (s ?? "").Replace("\r", "").Replace("\n", "\\n"); }

        static string Num(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }

        // Nothing for white; a colour's name, else its r,g,b (clamped as drawn; alpha when not 1).
        static readonly string[] ColorNames = { "", "red", "yellow", "green", "blue", "black", "grey", "cyan", "magenta" };
        static readonly Color[] NamedColors = { Color.white, Color.red, Color.yellow, Color.green, Color.blue, Color.black, Color.gray, Color.cyan, Color.magenta };
        static string Tint(Color c)
        {
            float r = Mathf.Clamp01(c.r), g = Mathf.Clamp01(c.g), b = Mathf.Clamp01(c.b), a = Mathf.Clamp01(c.a);
            int i = Array.FindIndex(NamedColors, n => Mathf.Abs(n.r - r) + Mathf.Abs(n.g - g) + Mathf.Abs(n.b - b) < 0.01f);
            string name = i >= 0 ? ColorNames[i] : "rgb(" + Num(r) + "," + Num(g) + "," + Num(b) + ")";
            if (a < 1) name += (name.Length > 0 ? " " : "") + "alpha " + Num(a);
            return name.Length > 0 ? " " + name : "";
        }
    }
}
