using UnityEngine;
using MoreMountains.NiceVibrations;
/// <summary>
/// Rate-limits haptics: VibrateOn requests one pulse, and at most one fires per 0.15s; requests
/// made during the cooldown are kept until it runs out.
/// </summary>
public class zVibrateMan : MonoBehaviour
{
    public static zVibrateMan Instance;
    bool m_bOn = false;
    float m_RemainTime = 0;
    const float c_interval = 0.15f;
    void Awake()
    {
        Instance = this;
        MMVibrationManager.iOSInitializeHaptics();
    }
    public void VibrateOn()
    {
        m_bOn = true;
    }
    public void VibrateOff()
    {
        m_bOn = false;
    }
    void _Vibrate()
    {
        // Only plays when the player's shake setting is above zero; the cooldown still applies
        // when it is off.
        if (zUserData.Instance.setting_shake > 0)
        {
            MMVibrationManager.Haptic(HapticTypes.LightImpact, false);
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (m_bOn)
        {
            if (m_RemainTime <= 0)
            {
                _Vibrate();
                m_RemainTime = c_interval;
                m_bOn = false;
            }
        }
        // Counts down with or without a pending request, so a late request plays at once.
        m_RemainTime -= Time.deltaTime;
    }

    void OnDestroy()
    {
        Instance = null;
    }
    void OnGUI() { }
}
