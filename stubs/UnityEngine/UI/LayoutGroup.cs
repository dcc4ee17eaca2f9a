// Stand-in for the Unity engine (UnityEngine.UI): the layout groups that give each row of a list its own place.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Lines up the active children of its rect in their own sizes, one after another from its top edge (vertical)
    // or its left edge (horizontal), spacing apart and centred across. The game creates such rows without
    // positions; their places are set once a frame, in LateUpdate, before anything is pressed again.
    public abstract class LayoutGroup : UIBehaviour
    {
        public float spacing;

        internal abstract bool Vertical { get; }

        void LateUpdate()
        {
            RectTransform own = transform as RectTransform;
            if (own == null) return;
            Rect area = own.rect;
            float next = Vertical ? area.yMax : area.xMin;
            foreach (Transform child in transform.m_children)
            {
                RectTransform row = child as RectTransform;
                if (row == null || !child.gameObject.activeSelf) continue;
                Rect size = row.rect;
                float z = row.localPosition.z;
                if (Vertical)
                {
                    row.localPosition = new Vector3(area.center.x - size.center.x, next - size.yMax, z);
                    next -= size.height + spacing;
                }
                else
                {
                    row.localPosition = new Vector3(next - size.xMin, area.center.y - size.center.y, z);
                    next += size.width + spacing;
                }
            }
        }
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        internal override bool Vertical { get { return true; } }
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
        internal override bool Vertical { get { return false; } }
    }
}
