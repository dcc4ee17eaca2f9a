/*
 * Collects click handlers in a lazily created list and calls each one, in the order added, on
 * every pointer click. A handler added twice runs twice, and there is no way to remove one short
 * of destroying the component.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// Delegation Pattern 实现
/// </summary>
public class PointerClickHandler : MonoBehaviour, IPointerClickHandler
{
    public delegate void PointerEventDataHandler(PointerEventData eventData);
    private List<PointerEventDataHandler> mList;

    public void AddHandler(PointerEventDataHandler hdl)
    {
        if (mList == null)
        {
            mList = new List<PointerEventDataHandler>();
        }
        mList.Add(hdl);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Until the first AddHandler the list is null, so clicks are ignored.
        if (mList == null)
        {
            return;
        }
        foreach (var v in mList)
        {
            v(eventData);
        }
    }

    void OnDestroy()
    {
        if (mList != null)
        {
            for (int i = mList.Count - 1; i >= 0; i--)
            {
                mList[i] = null;
            }
            mList.Clear();
            mList = null;
        }
    }
}
