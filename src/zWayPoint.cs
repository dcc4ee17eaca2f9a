/*
 * Defines a waypoint node linked to neighbours through connectWayPoint, and hides all child
 * renderers on Awake so markers are not drawn at run time.
 */
using UnityEngine;
using DG.Tweening;

public class zWayPoint : MonoBehaviour
{
    public zWayPoint[] connectWayPoint;

    public zWayPointNPC.NPC_TYPE mWayPointType = zWayPointNPC.NPC_TYPE.HUMAN;

    void Awake()
    {
        Renderer[] children = GetComponentsInChildren<Renderer>();
        foreach (Renderer child in children)
        {
            child.enabled = false;
        }
    }
}
