// Stand-in for the Unity engine (UnityEngine.EventSystems): EventSystem, its static current, and the UI raycast over all canvases.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    // As in Unity, every enabled EventSystem is listed when it is enabled and unlisted when it is disabled;
    // current is the first one listed (setting it moves that one to the front).
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_enabled = new List<EventSystem>();

        public static EventSystem current
        {
            get { return s_enabled.Count > 0 ? s_enabled[0] : null; }
            set
            {
                int i = s_enabled.IndexOf(value);
                if (i <= 0) return;
                s_enabled.RemoveAt(i);
                s_enabled.Insert(0, value);
            }
        }

        void OnEnable()
        {
            if (!s_enabled.Contains(this)) s_enabled.Add(this);
        }

        void OnDisable()
        {
            s_enabled.Remove(this);
        }

        // The UI objects under the pointer, from every active GraphicRaycaster, topmost first: canvases without a
        // camera (overlays) over those with one, then a later canvas in the scene over an earlier one.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var found = new List<(RaycastResult hit, bool overlay, int order)>();
            var order = new Dictionary<GameObject, int>();
            List<GameObject> scene = GameObject.SceneOrder();
            for (int i = 0; i < scene.Count; i++) order[scene[i]] = i;
            var hits = new List<RaycastResult>();
            foreach (GameObject go in scene)
            {
                GraphicRaycaster raycaster = go.GetComponent<GraphicRaycaster>();
                if (raycaster == null || !raycaster.IsActive()) continue;
                bool overlay = GraphicRaycaster.EventCameraOf(go) == null;
                hits.Clear();
                raycaster.Raycast(eventData, hits);
                foreach (RaycastResult r in hits) found.Add((r, overlay, order[r.gameObject]));
            }
            found.Sort((a, b) => a.overlay != b.overlay ? (a.overlay ? -1 : 1) : b.order.CompareTo(a.order));
            foreach (var f in found) raycastResults.Add(f.hit);
        }
    }
}
