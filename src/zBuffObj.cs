/*
 * Holds an object that can be shown once through Activate, hidden through DeActivate, tested for
 * nearness to a transform, and timed with a cooldown stamp; Activate both blocks repeat calls
 * through the dirty flag and stamps the cooldown with SetCD.
 */
using UnityEngine;

public class zBuffObj : MonoBehaviour
{
    private double _lastActivateTime;
    private float radius = 1.0f;
    private float Radius_Sq = 1.0f;
    private bool bActived = true;
    public bool isDirty=>_isDirty;
    private bool _isDirty=false;

    // Start is called before the first frame update
    void Start()
    {
        Radius_Sq = radius * radius;
    }


    public void Activate()
    {
        if (isDirty)
        {
            return;
        }
        // Later calls return early until SetDirty(false) clears the flag.
        _isDirty = true;//can only activate once

        bActived = true;
        gameObject.SetActive(true); 
        SetCD();
    }

    public bool IsActivated => bActived;

    public void DeActivate()
    {
        bActived = false;
        gameObject.SetActive(false);
    }

    public bool TestDist(Transform test)
    {
        if (!bActived)
        {
            return false;
        }
        // Squared distance avoids a square root; with radius 1, a point 0.9 away passes (0.81 <
        // 1).
        return (transform.position - test.position).sqrMagnitude < Radius_Sq;
    }

    public void SetDirty(bool isDirty)
    {
        _isDirty = isDirty; 
    }

    public bool CheckCD()
    {
        return zTimeUtil.GetNowUtcTime() - _lastActivateTime > 180d;
    }

    public void SetCD()
    {
        _lastActivateTime = zTimeUtil.GetNowUtcTime();
    }
}
