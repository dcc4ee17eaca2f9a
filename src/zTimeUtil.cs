/*
 * Keeps a UTC clock by recording one UTC reading, in seconds since the Unix epoch, together with
 * Time.realtimeSinceStartup, then adding the real time elapsed since. InitAsync takes that reading
 * from NTP, falling back to the local clock when NTP yields null.
 */
using System;
using UnityEngine;

public static class zTimeUtil
{
    public static System.DateTime s_dt_1970_utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // 记录到时间预先缓存
    public static double m_RecordedUtcTime;
    public static float m_RecordedRealTime;

    enum RECORD_TIME_STATE
    {
        INVALID = 0,
        GETTING_FROM_SERVER = 1,
        GOT_NTP = 2,
        GOT_LOCAL = 3,
    };
    static RECORD_TIME_STATE m_RecordTimeStage = RECORD_TIME_STATE.INVALID;

    static void UseLocalTime()
    {
        m_RecordTimeStage = RECORD_TIME_STATE.GOT_LOCAL;
        m_RecordedUtcTime = (System.DateTime.UtcNow - s_dt_1970_utc).TotalSeconds;
        m_RecordedRealTime = Time.realtimeSinceStartup;

        Debug.Log("Result Local Time" + m_RecordTimeStage);
    }

    public static void InitAsync(bool useServerTime, System.Action callback)
    {
        if (useServerTime)
        {
            zNTPTimeRequest ntp = new zNTPTimeRequest();
            // The callback arrives through the main-thread context that AsyncQueryNTP captures, so
            // InitAsync has to be called from the main thread.
            ntp.AsyncQueryNTP((object result) =>
            {
                if (result != null)
                {
                    System.DateTime dt = (System.DateTime)result;
                    m_RecordTimeStage = RECORD_TIME_STATE.GOT_NTP;
                    m_RecordedUtcTime = (dt - s_dt_1970_utc).TotalSeconds;
                    m_RecordedRealTime = Time.realtimeSinceStartup;
                }
                else
                {
                    UseLocalTime();
                }
                callback();
            }
            );
        }
        else
        {
            UseLocalTime();
            callback();
        }
    }

    // 得到当前的标准时间，但是这个时间不能重设
    public static double GetNowUtcTime()
    { // 记录判定开机时间
        // A reading of 1000.0 recorded at real time 5.0 gives 1002.5 at real time 7.5. Before any
        // init both fields are 0, so the result is just the seconds since startup.
        float now_delta = Time.realtimeSinceStartup - m_RecordedRealTime;// 经过了这么久
        return m_RecordedUtcTime + now_delta;
    }
}
