// Stand-in for the Unity engine (UnityEngine.UI): GraphicRaycaster, which finds the UI objects of its canvas under a pointer.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
        // The hit test is not written yet: nothing is appended, so no pointer is over the UI.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }
}
