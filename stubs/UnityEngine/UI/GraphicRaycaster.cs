// Stand-in for the Unity engine (UnityEngine.UI): GraphicRaycaster, which finds the UI objects of its canvas under a pointer.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // The hit test of the canvas on this object: each active Graphic that is a raycast target (and, since controls
    // here often have no image, each active Selectable on an object without a Graphic) whose rectangle holds the
    // screen point, unless an ICanvasRaycastFilter on it or on a parent turns the point away; a point off the screen
    // hits nothing. What lies below a nested Canvas is left to that canvas's own raycaster. Topmost first: a later
    // object in the hierarchy is drawn over an earlier one (a parent under its children).
    public class GraphicRaycaster : UIBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (eventData == null || canvas == null || !canvas.m_isEnabled) return;
            Vector2 sp = eventData.position;
            if (sp.x < 0f || sp.y < 0f || sp.x > Screen.width || sp.y > Screen.height) return;
            Camera cam = EventCameraOf(canvas.gameObject);
            var hits = new List<RaycastResult>();
            Collect(canvas.transform, canvas.transform, sp, cam, hits);
            for (int i = hits.Count - 1; i >= 0; i--) resultAppendList.Add(hits[i]);
        }

        // The camera that draws an object's UI: the worldCamera of its outermost canvas; null for an overlay
        // canvas, whose world units are screen pixels.
        internal static Camera EventCameraOf(GameObject go)
        {
            Canvas root = null;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.enabled) root = c;
            }
            return root != null ? root.worldCamera : null;
        }

        static void Collect(Transform t, Transform canvas, Vector2 sp, Camera cam, List<RaycastResult> hits)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf || (t != canvas && go.GetComponent<Canvas>() != null)) return;
            if (IsTarget(go) && Hits(t as RectTransform, sp, cam)) hits.Add(new RaycastResult { gameObject = go, screenPosition = sp });
            foreach (Transform child in t.m_children.ToArray()) Collect(child, canvas, sp, cam, hits);
        }

        static bool IsTarget(GameObject go)
        {
            Graphic g = go.GetComponent<Graphic>();
            if (g != null) return g.raycastTarget && g.IsActive();
            Selectable s = go.GetComponent<Selectable>();
            return s != null && s.IsActive();
        }

        static bool Hits(RectTransform rt, Vector2 sp, Camera cam)
        {
            if (rt == null) return false;
            Vector3 scale = rt.lossyScale;
            if (scale.x == 0f || scale.y == 0f) return false;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, sp, cam, out Vector2 local) || !rt.rect.Contains(local)) return false;
            for (Transform t = rt; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.m_components.ToArray())
                {
                    if (c is ICanvasRaycastFilter filter && Object.IsAlive(c) && !filter.IsRaycastLocationValid(sp, cam)) return false;
                }
            }
            return true;
        }
    }
}
