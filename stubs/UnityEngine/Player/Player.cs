// Stand-in for the Unity engine (UnityEngine): the player API that plays the Unity player's part for the host and the tests.
using System.Globalization;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        // Runs frames of 1/30 s for this many seconds of game time.
        public static void Run(float seconds)
        {
            int frames = (int)System.Math.Round(seconds / PlayerLoop.FrameTime);
            for (int i = 0; i < frames && !PlayerLoop.s_quit; i++) PlayerLoop.RunFrame();
        }


        // The application goes to the background (OnApplicationPause(true)): no frame runs until Resume, real time goes on.
        public static void Pause() { PlayerLoop.SetPaused(true); }

        public static void Resume() { PlayerLoop.SetPaused(false); }

        // OnApplicationQuit to every behaviour, then no frame runs any more.
        public static void Quit() { PlayerLoop.Quit(); }

        public static bool HasQuit { get { return PlayerLoop.s_quit; } }

        public static void SetSaveFolder(string folder) { Application.persistentDataPath = folder; }

        // Input: each returns whether its target was found and the gesture done. A click or hold on UI that something
        // else covers is not done: blockedBy names what covers it.
        public static bool Click(string path, out string blockedBy) { return PointerDriver.Touch(path, 0f, out blockedBy); }
        public static bool Hold(string path, float seconds, out string blockedBy) { return PointerDriver.Touch(path, seconds, out blockedBy); }
        public static bool Type(string path, string text) { return PointerDriver.Type(path, text); }
        public static bool Tap(string name) { return PointerDriver.Tap(name); }
        public static bool Drag(Vector2 from, Vector2 to, float seconds) { return PointerDriver.Drag(from, to, seconds); }
        public static bool Pinch(float factor, float seconds) { return PointerDriver.Pinch(factor, seconds); }

        // The main camera's position, then the active UI under each enabled top-level Canvas, one node a line, indented by depth:
        // name, [controls], "text", isOn=, value=, fill= (when not 1), alpha= (when not 1), not-interactable.
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            if (Camera.main != null) sb.AppendLine("camera " + Camera.main.transform.position);
            foreach (GameObject go in GameObject.SceneOrder())
            {
                Canvas canvas = go.GetComponent<Canvas>();
                if (canvas == null || !canvas.enabled || !go.activeInHierarchy || HasCanvasAbove(go.transform)) continue;
                Print(go.transform, Path(go.transform), 0, sb);
            }
            return sb.ToString();
        }

        static bool HasCanvasAbove(Transform t)
        {
            for (Transform p = t.m_parent; p != null; p = p.m_parent)
            {
                Canvas c = p.m_gameObject.GetComponent<Canvas>();
                if (c != null && c.enabled) return true;
            }
            return false;
        }

        static string Path(Transform t)
        {
            return t.m_parent == null ? t.name : Path(t.m_parent) + "/" + t.name;
        }

        static void Print(Transform t, string label, int depth, StringBuilder sb)
        {
            GameObject go = t.m_gameObject;
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(label);
            StringBuilder kinds = new StringBuilder();
            foreach (Component c in go.m_components)
            {
                if (c is Selectable || c is ScrollRect || (c is Canvas && depth > 0)) kinds.Append(kinds.Length > 0 ? "," : "").Append(c.GetType().Name);
            }
            if (kinds.Length > 0) sb.Append(" [").Append(kinds).Append(']');
            Text text = go.GetComponent<Text>();
            if (text != null) sb.Append(" \"").Append(Escape(text.text)).Append('"');
            InputField input = go.GetComponent<InputField>();
            if (input != null) sb.Append(" input=\"").Append(Escape(input.text)).Append('"');
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) sb.Append(" isOn=").Append(toggle.isOn ? "true" : "false");
            Slider slider = go.GetComponent<Slider>();
            if (slider != null) sb.Append(" value=").Append(Num(slider.value));
            Image image = go.GetComponent<Image>();
            if (image != null && image.fillAmount != 1f) sb.Append(" fill=").Append(Num(image.fillAmount));
            // A canvas's line also shows the alpha of the groups above it.
            float alpha = 1f;
            for (Transform p = t; p != null && (p == t || depth == 0); p = p.m_parent)
            {
                CanvasGroup group = p.m_gameObject.GetComponent<CanvasGroup>();
                if (group != null && group.enabled) alpha *= group.alpha;
            }
            if (alpha != 1f) sb.Append(" alpha=").Append(Num(alpha));
            Selectable sel = go.GetComponent<Selectable>();
            if (sel != null && !sel.interactable) sb.Append(" not-interactable");
            sb.Append('\n');
            foreach (Transform child in t.m_children) Print(child, child.name, depth + 1, sb);
        }

        static string Num(float v)
        {
            return v.ToString("0.##", CultureInfo.InvariantCulture);
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n");
        }
    }
}
