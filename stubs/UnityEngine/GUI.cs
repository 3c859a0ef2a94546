// Stand-in for UnityEngine.GUI, GUILayout, GUIStyle and GUILayoutOption (Unity is not here): the
// immediate-mode GUI draws nothing. GUILayout.Button returns true once for the label that
// Engine.Click asked for (Engine.PendingGuiClick); the controls of the last OnGUI pass are kept for
// the screen print.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        public static bool enabled { get; set; } = true;
    }

    public static class GUILayout
    {
        // The controls of the last OnGUI pass: a new frame starts a new list, and one made before an
        // Engine.Reset (its oldest object gone) is out of date. Pressed: a Button took the click.
        static readonly List<string> drawn = new List<string>();
        static int drawnFrame = -1;
        static Object drawnStamp;
        internal static bool Pressed;

        internal static List<string> Drawn => drawnFrame == Time.frameCount && drawnStamp != null ? drawn : new List<string>();

        static void Note(string line)
        {
            if (drawnFrame != Time.frameCount || drawnStamp == null)
            {
                drawn.Clear();
                drawnFrame = Time.frameCount;
                drawnStamp = Engine.objects.Count > 0 ? Engine.objects[0] : null;
            }
            drawn.Add(line);
        }

        public static bool Button(string text, params GUILayoutOption[] options) { return Button(text, null, options); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Note("gui button \"" + text + "\"" + (GUI.enabled ? "" : " [disabled]"));
            if (!GUI.enabled || Engine.PendingGuiClick != text) return false;
            Engine.PendingGuiClick = null;
            Pressed = true;
            return true;
        }

        public static void Label(string text, params GUILayoutOption[] options) { Note("gui label \"" + text + "\""); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(text, options); }


        public static void Space(float pixels) { }
    }
}
