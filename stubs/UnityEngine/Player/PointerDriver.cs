// Stand-in for the Unity engine (UnityEngine): the player API's pointer: the input state (touches, simulated mouse) and the UI events of clicks, holds, taps, drags and pinches.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    // A gesture runs its own frames. For each one it leaves the frame's touches and UI events here, and BeginFrame
    // applies them at the start of that frame, as Unity's input module does before the behaviours update. In a frame
    // that no gesture prepared, the touches that began or moved stand still and those that ended are gone. The mouse
    // follows the first touch (as Unity simulates it). The UI events follow Unity's touch input module: enter/exit
    // along the hovered chain, down to the nearest handler up the hierarchy, click when the release is over the same
    // click handler, begin-drag/drag/end-drag to the nearest drag handler once the pointer has moved 10 pixels.
    internal static class PointerDriver
    {
        const float DragThreshold = 10f;

        static Touch[] s_touches = new Touch[0];
        static Touch[] s_next;
        static Action s_nextEvents;
        static PointerEventData s_pointer;

        internal static void BeginFrame()
        {
            Touch[] next = s_next;
            Action events = s_nextEvents;
            s_next = null;
            s_nextEvents = null;
            if (next == null)
            {
                if (s_touches.Length == 0) return;
                var rest = new List<Touch>();
                foreach (Touch t in s_touches)
                {
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                    Touch still = t;
                    still.phase = TouchPhase.Stationary;
                    rest.Add(still);
                }
                next = rest.ToArray();
            }
            s_touches = next;
            Input.SetTouches(next);
            if (next.Length > 0) Input.mousePosition = next[0].position;
            Input.SetMouseButton(0, next.Length > 0 && next[0].phase != TouchPhase.Ended && next[0].phase != TouchPhase.Canceled);
            events?.Invoke();
        }

        // A finger on the UI object at a path below an enabled Canvas, at the centre of its rectangle on the screen:
        // pressed in one frame, held down for the seconds, released in the next frame. The press goes to what the
        // raycast finds topmost there. False when the object is missing, inactive, handles no pointer event, its
        // click goes to a control that is not interactable, or something else covers that point: then blockedBy
        // names what is on top ("nothing" when no UI is there), and nothing is pressed.
        internal static bool Touch(string path, float seconds, out string blockedBy)
        {
            blockedBy = null;
            if (!CanRun()) return false;
            GameObject go = FindUI(path);
            if (go == null || !go.activeInHierarchy) return false;
            GameObject click = GetEventHandler<IPointerClickHandler>(go);
            if (click == null && GetEventHandler<IPointerDownHandler>(go) == null) return false;
            Selectable control = click != null ? click.GetComponent<Selectable>() : null;
            if (control != null && !control.IsInteractable()) return false;
            Vector2 p = ScreenPointOf(go);
            GameObject top = RaycastAt(new PointerEventData(EventSystem.current) { position = p }).gameObject;
            Transform t = top != null ? top.transform : null;
            while (t != null && t != go.transform) t = t.parent;
            if (t == null)
            {
                blockedBy = top != null ? top.name : "nothing";
                return false;
            }
            Frame(() => Press(p), One(p, TouchPhase.Began));
            for (int i = seconds > 0f ? Frames(seconds) : 0; i > 0; i--) Frame(null, null);
            Frame(() => Release(p), One(p, TouchPhase.Ended));
            Frame(null, null);
            return true;
        }

        // Sets the text of the InputField at a path below an enabled Canvas (active and interactable).
        internal static bool Type(string path, string text)
        {
            GameObject go = FindUI(path);
            if (go == null || !go.activeInHierarchy) return false;
            InputField field = go.GetComponent<InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable()) return false;
            field.text = text;
            return true;
        }

        // Taps the active object of that name (or "Parent/Child" path, as GameObject.Find takes it) that has a
        // BoxCollider, at its collider's centre on the main camera's screen: the first such object whose centre is on
        // the screen. False when there is none or no main camera.
        internal static bool Tap(string name)
        {
            Camera cam = Camera.main;
            if (!CanRun() || string.IsNullOrEmpty(name) || cam == null) return false;
            List<GameObject> named = name.Contains("/") ? new List<GameObject> { GameObject.Find(name) } : GameObject.SceneOrder().FindAll(g => g.name == name);
            foreach (GameObject go in named)
            {
                BoxCollider box = go != null && go.activeInHierarchy ? go.GetComponent<BoxCollider>() : null;
                if (box == null) continue;
                Vector3 s = cam.WorldToScreenPoint(box.transform.TransformPoint(box.center));
                if (s.z <= 0f || s.x < 0f || s.y < 0f || s.x >= Screen.width || s.y >= Screen.height) continue;
                Vector2 p = new Vector2(s.x, s.y);
                Frame(() => Press(p), One(p, TouchPhase.Began));
                Frame(() => Release(p), One(p, TouchPhase.Ended));
                Frame(null, null);
                return true;
            }
            return false;
        }

        // One finger from one screen point to another: pressed in one frame, moved over the time at 30 frames a
        // second, released in the frame after.
        internal static bool Drag(Vector2 from, Vector2 to, float seconds)
        {
            if (!CanRun()) return false;
            int n = Frames(seconds);
            Frame(() => Press(from), One(from, TouchPhase.Began));
            Vector2 last = from;
            for (int i = 1; i <= n; i++)
            {
                Vector2 p = Vector2.Lerp(from, to, i / (float)n);
                Frame(() => Move(p), One(p, p == last ? TouchPhase.Stationary : TouchPhase.Moved));
                last = p;
            }
            Frame(() => Release(to), One(to, TouchPhase.Ended));
            Frame(null, null);
            return true;
        }

        // Two fingers on a horizontal line through the screen's centre, their distance multiplied by factor over the
        // time (the larger distance is 80% of the screen's smaller side). Sends no UI events.
        internal static bool Pinch(float factor, float seconds)
        {
            if (!CanRun() || !(factor > 0f)) return false;
            Vector2 c = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            float wide = 0.8f * Mathf.Min(Screen.width, Screen.height);
            float d0 = factor >= 1f ? wide / factor : wide, d1 = d0 * factor;
            int n = Frames(seconds);
            Frame(null, Two(c, d0, TouchPhase.Began));
            for (int i = 1; i <= n; i++) Frame(null, Two(c, Mathf.Lerp(d0, d1, i / (float)n), factor == 1f ? TouchPhase.Stationary : TouchPhase.Moved));
            Frame(null, Two(c, d1, TouchPhase.Ended));
            Frame(null, null);
            return true;
        }

        static bool CanRun()
        {
            return !PlayerLoop.s_paused && !PlayerLoop.s_quit;
        }

        static int Frames(float seconds)
        {
            return Math.Max(1, (int)Math.Round(seconds / PlayerLoop.FrameTime));
        }

        // Runs one frame with these touches (null: none new) and UI events.
        static void Frame(Action events, Touch[] touches)
        {
            s_next = touches;
            s_nextEvents = events;
            PlayerLoop.RunFrame();
            s_next = null;
            s_nextEvents = null;
        }

        static Touch[] One(Vector2 p, TouchPhase phase)
        {
            return new[] { new Touch { position = p, phase = phase, fingerId = 0 } };
        }

        static Touch[] Two(Vector2 c, float distance, TouchPhase phase)
        {
            Vector2 half = new Vector2(distance * 0.5f, 0f);
            return new[] { new Touch { position = c - half, phase = phase, fingerId = 0 }, new Touch { position = c + half, phase = phase, fingerId = 1 } };
        }

        // The object at the path below the first enabled Canvas that has it active (or else has it at all). A part
        // "name#N" is the Nth child of that name (from 1), for lists whose copies share one name.
        static GameObject FindUI(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            GameObject inactive = null;
            foreach (GameObject go in GameObject.SceneOrder())
            {
                Canvas canvas = go.GetComponent<Canvas>();
                if (canvas == null || !canvas.enabled || !go.activeInHierarchy) continue;
                Transform t = FindPath(go.transform, path);
                if (t == null) continue;
                if (t.gameObject.activeInHierarchy) return t.gameObject;
                if (inactive == null) inactive = t.gameObject;
            }
            return inactive;
        }

        static Transform FindPath(Transform t, string path)
        {
            foreach (string part in path.Split('/'))
            {
                if (t == null || part.Length == 0) continue;
                int hash = part.LastIndexOf('#'), n;
                if (hash < 0 || !int.TryParse(part.Substring(hash + 1), out n)) { t = t.Find(part); continue; }
                string name = part.Substring(0, hash);
                Transform found = null;
                foreach (Transform child in t.m_children)
                {
                    if (child.name == name && --n == 0) { found = child; break; }
                }
                t = found;
            }
            return t;
        }

        // The centre of the object's rectangle on the screen.
        static Vector2 ScreenPointOf(GameObject go)
        {
            RectTransform rt = go.transform as RectTransform;
            if (rt == null) return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            return RectTransformUtility.WorldToScreenPoint(GraphicRaycaster.EventCameraOf(go), rt.TransformPoint(rt.rect.center));
        }

        // The topmost UI object under the point, from the current EventSystem's raycast (none without one).
        static RaycastResult RaycastAt(PointerEventData data)
        {
            EventSystem es = EventSystem.current;
            if (es == null) return new RaycastResult();
            var results = new List<RaycastResult>();
            es.RaycastAll(data, results);
            return results.Count > 0 ? results[0] : new RaycastResult();
        }

        static void Press(Vector2 p)
        {
            var data = new PointerEventData(EventSystem.current) { position = p, pressPosition = p, eligibleForClick = true };
            s_pointer = data;
            data.pointerCurrentRaycast = data.pointerPressRaycast = RaycastAt(data);
            GameObject over = data.pointerCurrentRaycast.gameObject;
            Hover(data, over);
            if (over == null) return;
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(over, data, (h, d) => h.OnPointerDown(d));
            data.pointerPress = pressed != null ? pressed : GetEventHandler<IPointerClickHandler>(over);
            data.rawPointerPress = over;
            data.pointerDrag = GetEventHandler<IDragHandler>(over);
        }

        static void Move(Vector2 p)
        {
            PointerEventData data = s_pointer;
            if (data == null) return;
            data.delta = p - data.position;
            data.position = p;
            data.pointerCurrentRaycast = RaycastAt(data);
            Hover(data, data.pointerCurrentRaycast.gameObject);
            if (data.pointerDrag == null) return;
            if (!data.dragging && (p - data.pressPosition).sqrMagnitude >= DragThreshold * DragThreshold)
            {
                Execute<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag(d));
                data.dragging = true;
            }
            if (!data.dragging) return;
            if (data.pointerPress != data.pointerDrag)
            {
                Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            Execute<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag(d));
        }

        static void Release(Vector2 p)
        {
            PointerEventData data = s_pointer;
            s_pointer = null;
            if (data == null) return;
            data.delta = p - data.position;
            data.position = p;
            data.pointerCurrentRaycast = RaycastAt(data);
            GameObject over = data.pointerCurrentRaycast.gameObject;
            Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
            GameObject click = over != null ? GetEventHandler<IPointerClickHandler>(over) : null;
            if (data.pointerPress != null && data.pointerPress == click && data.eligibleForClick)
                Execute<IPointerClickHandler>(data.pointerPress, data, (h, d) => h.OnPointerClick(d));
            if (data.pointerDrag != null && data.dragging) Execute<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag(d));
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.dragging = false;
            data.pointerDrag = null;
            // A lifted finger leaves everything it was over.
            Hover(data, null);
        }

        // Enter to the newly hovered object and its parents, exit to those no longer hovered.
        static void Hover(PointerEventData data, GameObject over)
        {
            var chain = new List<GameObject>();
            for (Transform t = over != null ? over.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
            foreach (GameObject old in data.hovered.ToArray())
            {
                if (!chain.Contains(old)) Execute<IPointerExitHandler>(old, data, (h, d) => h.OnPointerExit(d));
            }
            List<GameObject> before = new List<GameObject>(data.hovered);
            data.hovered.Clear();
            data.hovered.AddRange(chain);
            data.pointerEnter = over;
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                if (!before.Contains(chain[i])) Execute<IPointerEnterHandler>(chain[i], data, (h, d) => h.OnPointerEnter(d));
            }
        }

        // As ExecuteEvents does: a handler is an enabled behaviour (or another component) on an active object; an
        // exception in one is logged and the others still run.
        static bool Execute<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : IEventSystemHandler
        {
            if (go == null) return false;
            bool handled = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is T handler) || !Receives(c)) continue;
                handled = true;
                try { call(handler, data); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handled;
        }

        static bool Receives(Component c)
        {
            return Object.IsAlive(c) && (c is Behaviour ? c.m_isEnabled : c.gameObject.activeInHierarchy);
        }

        // The object itself or its nearest parent with a handler of T.
        static GameObject GetEventHandler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.m_components)
                {
                    if (c is T && Receives(c)) return t.gameObject;
                }
            }
            return null;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : IEventSystemHandler
        {
            GameObject target = GetEventHandler<T>(go);
            if (target != null) Execute(target, data, call);
            return target;
        }
    }
}
