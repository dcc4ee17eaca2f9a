/*
 * Holds one plant's state for cutting and regrowth, along with its sway, lean and scale. Tick
 * takes a time value and moves the plant through NORMAL, DYING, DEAD and REBORNING using absolute
 * start and end times, writing the resulting scale and rotation to a scene transform when one is
 * attached. A dead plant stays dead until ForceRebirth or SetState moves it on.
 */
using UnityEngine;

public class zPlantData
{
    public enum PLANT_STATE
    {
        NORMAL,
        DYING,
        DEAD,
        REBORNING,
    }

    public PLANT_STATE State;
    public float StateStartTime;
    public float StateEndTime;

    /// <summary>
    /// Random phase in [-π, π] so that plants sway out of step with each other.
    /// </summary>
    public float _randomStart;
    public Transform realObjectInScene;

    public Vector3 m_Position;
    public Vector3 m_EulerAngles;

    public float _initSize = 1f;

    private Vector3 m_LeanVec;
    private bool m_isLean;
    /// <summary>
    /// Grid index this plant belongs to, or -1 by default.
    /// </summary>
    public int belong_grid = -1;

    public void SetLean( Vector3 leanVec )
    {
        m_LeanVec = leanVec;
        m_isLean = true;
    }
    public void ClearLean()
    {
        m_isLean = false;
    }

    public bool IsLean() { return m_isLean; }

    /// <summary>
    /// Rotates up onto up plus the lean vector; for example, a lean of (1, 0, 0) tilts the plant 45
    /// degrees toward +X.
    /// </summary>
    public Quaternion GetLeanQuaternion()
    {
        Vector3 leanVec = m_LeanVec + Vector3.up;
        return Quaternion.FromToRotation( Vector3.up, leanVec );
    }

    public float m_Scale = 1f;

    private float m_rebirthCD = 2f;
    private float m_rebirthCDRandomRange;

    public zPlantData()
    {
        _randomStart = UnityEngine.Random.Range( -Mathf.PI, Mathf.PI );
    }

    /// <summary>
    /// nowTime and duration must use the same clock as later Tick calls. An end time of 0 marks a
    /// state with no end.
    /// </summary>
    public void SetState( PLANT_STATE state, float nowTime, float duration )
    {
        State = state;
        StateStartTime = nowTime;
        StateEndTime = nowTime + duration;
    }

    /// <summary>
    /// An end time of 0 means no timed state and returns 1. For example, DYING started at 10 with
    /// 0.2 s gives 0.25 at 10.05.
    /// </summary>
    public float GetRatio( float nowTime )
    {
        if( StateEndTime == 0 )
        {
            return 1;
        }

        return ( nowTime - StateStartTime ) / ( StateEndTime - StateStartTime );
    }

    public bool IsReadyToBeCut()
    {
        return State == PLANT_STATE.NORMAL;
    }

    /// <summary>
    /// In DYING the scale falls as 1 - ratio, so ratio 0.25 gives 0.75 of _initSize; in REBORNING
    /// it grows as ratio. NORMAL resets m_Scale but leaves the transform's scale as it is.
    /// </summary>
    public void Tick( float nowTime )
    {
        switch( State )
        {
            case PLANT_STATE.NORMAL:
                m_Scale = _initSize;
                break;
            case PLANT_STATE.DYING:
                {
                    float ratio = GetRatio( nowTime );
                    if( ratio < 1 )
                    {
                        m_Scale = ( 1 - ratio ) * _initSize;
                        if( realObjectInScene )
                        {
                            realObjectInScene.localScale = Vector3.one * ( 1 - ratio ) * _initSize;
                        }
                    }
                    else
                    {
                        // DEAD ends at nowTime + float.MaxValue, which rounds to float.MaxValue,
                        // so its ratio stays near 0 and Tick never leaves DEAD on its own.
                        SetState( PLANT_STATE.DEAD, nowTime, GetDeadDuration() );
                        m_Scale = 0;
                        if( realObjectInScene != null )
                        {
                            realObjectInScene.localScale = Vector3.zero;
                            realObjectInScene.gameObject.GetComponent<Renderer>().enabled = true;
                        }
                    }
                }
                break;
            case PLANT_STATE.DEAD:
                {
                    if( GetRatio( nowTime ) >= 1 )
                    {
                        SetState( PLANT_STATE.REBORNING, nowTime, GetRebornDuration() );
                        m_Scale = 0;
                        if( realObjectInScene != null )
                        {
                            realObjectInScene.gameObject.GetComponent<Renderer>().enabled = true;
                            realObjectInScene.localScale = Vector3.zero;
                        }
                    }
                }
                break;
            case PLANT_STATE.REBORNING:
                {
                    // BirthPlant
                    float ratio = GetRatio( nowTime );
                    if( ratio < 1 )
                    {
                        m_Scale = ( ratio ) * _initSize;
                    }
                    else
                    {
                        // Returns to NORMAL with an end time of 0, so GetRatio reports 1.
                        SetState( PLANT_STATE.NORMAL, 0, 0 );
                        m_Scale = _initSize;
                    }

                    if( realObjectInScene )
                    {
                        realObjectInScene.localScale = Vector3.one * m_Scale;
                    }
                }
                break;
        }

        // Sway uses real time since startup rather than nowTime and swings Z by up to ±10 degrees.
        // Dead plants keep their last angle.
        if( State != PLANT_STATE.DEAD )
        {
            m_EulerAngles.z = UnityEngine.Mathf.Cos( _randomStart + Time.realtimeSinceStartup ) * 10f;

            if( realObjectInScene )
            {
                realObjectInScene.localEulerAngles = m_EulerAngles;
            }
        }
    }

    public float GetKillDuration()
    { return 0.2f; }

    public float GetRebornDuration()
    { return UnityEngine.Random.Range( 0.3f, 0.5f ); }

    public float GetDeadDuration()
    { return float.MaxValue; }

    public void SetRebirthCD( float rebirthCD, float rebirthCDRandom )
    {
        m_rebirthCD = rebirthCD;
        m_rebirthCDRandomRange = rebirthCDRandom;
    }

    /// <summary>
    /// Skips DEAD's open-ended wait. Scale starts at 0 and grows back over 0.3 to 0.5 s.
    /// </summary>
    public void ForceRebirth( float nowTime )
    {
        SetState( PLANT_STATE.REBORNING, nowTime, GetRebornDuration() );
        m_Scale = 0;
    }
}
