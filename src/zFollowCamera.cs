/*
 * Moves a follow rig toward a target each LateUpdate and sets zoom by writing a negative local z
 * on its child "TargetPoint/Camera". A temporary other target set with a duration takes priority
 * until that time runs out. Force mode stops normal following. curDist holds the zoom the setters
 * last applied and is kept between mFarDist, the more negative bound, and mNearDist.
 */
using UnityEngine;
public class zFollowCamera : MonoBehaviour
{
    public static zFollowCamera Instance;
    Transform target;
    /// <summary>
    /// When true, the rig stops chasing target once any other-target time has run out, so its
    /// position is left to FastSetPos.
    /// </summary>
    bool m_bCustomForceMode = false;
    Transform OtherTarget;
    float otherTargetRemainTime = 0f;
    public float mFarDist = -25;
    public float mNearDist = -10;

    /// <summary>
    /// Last distance passed to SetCameraDist. It can differ from the child's z if the child was
    /// missing at that call.
    /// </summary>
    float curDist = -10;

    public void SetForceTargetMode(bool bForceTarget)
    {
        m_bCustomForceMode = bForceTarget;
    }
    public void ZoomCamera(float deltaInScreen)
    {
        // Converts a screen drag into world units, scaled so a drag across the full screen width
        // is 30 units. For example, 72 pixels on a 720-wide screen gives 3, and -10 + 3 = -7 is
        // clamped back to -10.
        float deltaDist = deltaInScreen / UnityEngine.Screen.width * 30;
        float dist = UnityEngine.Mathf.Clamp(curDist + deltaDist, mFarDist, mNearDist);
        SetCameraDist(dist);
    }
    public void SetNearFar(float minusNear, float minusFar)
    {
        mNearDist = minusNear;
        mFarDist = minusFar;
        // Re-clamps the current zoom into the new range. For example, curDist -8 with near -10
        // snaps to -10.
        if (curDist > mNearDist)
        {
            SetCameraDist(mNearDist);
        }
        else if (curDist < mFarDist)
        {
            SetCameraDist(mFarDist);
        }
    }
    public void SetCameraDist(float minusDist)
    {
        curDist = minusDist;
        // The child is looked up by path on every call. If it is absent, only curDist changes.
        Transform pos4camera = transform.Find("TargetPoint/Camera");
        if (pos4camera != null)
        {
            Vector3 pos = pos4camera.localPosition;
            pos.z = curDist;
            pos4camera.localPosition = pos;
        }
    }
    public float GetCameraDist()
    {
        Transform pos4camera = transform.Find("TargetPoint/Camera");
        if (pos4camera != null)
        {
            return pos4camera.localPosition.z;
        }
        // Returns 0 when the camera child cannot be found.
        return 0;
    }
    public bool IsFarDist()
    {
        // Uses Approximately so a float that landed on mFarDist through clamping still counts as
        // equal.
        return Mathf.Approximately(curDist, mFarDist);
    }
    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void FastSetPos(Vector3 vec)
    {
        transform.position = vec;
    }
    public void SetOtherTarget(Transform otherTarget, float duration)
    {
        OtherTarget = otherTarget;
        otherTargetRemainTime = duration;
    }
    void LateUpdate()
    {
        // While the timer runs, the rig chases OtherTarget even in force mode. The timer counts
        // down even if OtherTarget is null.
        if (otherTargetRemainTime > 0)
        {
            otherTargetRemainTime -= Time.deltaTime;
            if (OtherTarget != null)
            {
                Vector3 deltaPos = OtherTarget.position - transform.position;
                // Closes a fixed fifth of the gap per frame, independent of deltaTime, so the
                // catch-up pace follows the frame rate.
                transform.position = transform.position + deltaPos * 0.2f;
            }
        }
        else
        {
            if (OtherTarget != null)
            {
                // Clears the other target once its time is spent, so a later SetOtherTarget call
                // is needed to reuse it.
                OtherTarget = null;
            }
            if (!m_bCustomForceMode)
            {
                if (target != null)
                {
                    Vector3 deltaPos = target.position - transform.position;
                    transform.position = transform.position + deltaPos * 0.2f;
                }
                else
                {
                    Vector3 vec = transform.position;
                    // With no target the rig stays where it is horizontally but is pinned to
                    // height 0.
                    vec.y = 0;
                    transform.position = vec;
                }
            }
        }
    }

    public void SetTarget(Transform tar)
    {
        target = tar;
    }
    public Transform GetTarget()
    {
        return target;
    }
}
