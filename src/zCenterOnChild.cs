using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on a ScrollRect: when a drag ends it snaps the content child nearest the viewport centre
/// to the centre and raises onCenter with that child.
/// </summary>
public class zCenterOnChild : MonoBehaviour, IEndDragHandler
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public OnCenterCallback onCenter;

    public void OnEndDrag(PointerEventData eventData)
    {
        ScrollRect scrollRect = GetComponent<ScrollRect>();
        Vector3 center = scrollRect.viewport.TransformPoint(scrollRect.viewport.rect.center);
        RectTransform nearest = null;
        float nearestDist = float.MaxValue;
        for (int i = 0; i < scrollRect.content.childCount; ++i)
        {
            RectTransform child = scrollRect.content.GetChild(i) as RectTransform;
            if (child == null || !child.gameObject.activeSelf)
                continue;
            float dist = (child.TransformPoint(child.rect.center) - center).sqrMagnitude;
            if (dist < nearestDist)
            {
                nearest = child;
                nearestDist = dist;
            }
        }
        if (nearest == null)
            return;

        zUtils.CenterOnItem(scrollRect, nearest, 0);
        if (onCenter != null)
            onCenter(nearest.gameObject);
    }
}
