/*
 * Runs callbacks after a delay or on a repeating schedule, timed with Time.realtimeSinceStartup so
 * the time scale has no effect. zTimer is a lazily created singleton and not a MonoBehaviour, so
 * nothing fires unless a caller invokes Update each frame; Update checks one-shot tasks first,
 * then scheduled ones.
 */
using System.Collections.Generic;
using UnityEngine;

// 计时器
public class zTimer
{
    public delegate void OnScheduleStart(int timer);
    public delegate void OnTimeStart();
    public class TimerTask
    {
        public float end_time;
        public float duration;

        public OnTimeStart timer_callback;
    }
    public class ScheduleTimer
    {
        public int id;
        public float end_time;
        public float duration;
        public int loop_count;
        public int done_count;
        public OnScheduleStart timer_callback;
    }

    private static zTimer m_instance;
    public static zTimer Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new zTimer();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Schedule ids start at 1 and are shared by all schedules; 0 is returned only when a schedule
    /// is refused.
    /// </summary>
    static int g_MaxID = 1;

    List<TimerTask> m_timerTask;
    List<ScheduleTimer> m_scheduleTask;

    private zTimer()
    {
        m_timerTask = new List<TimerTask>();
        m_scheduleTask = new List<ScheduleTimer>();
    }
    public void Update()
    {
        UpdateTimer();
        UpdateScheduleTimer();
    }
    void UpdateScheduleTimer()
    {
        float now = Time.realtimeSinceStartup;
        // Walking backwards lets RemoveAt drop the current task without skipping the next one.
        for (int i = m_scheduleTask.Count - 1; i >= 0; i--)
        {
            ScheduleTimer task = m_scheduleTask[i];
            float over_time = now - task.end_time;
            if (over_time > 0)
            {
                // A loop_count of 0 or less repeats until StopScheduleTask; a positive one fires
                // that many times, and the task is removed before its last callback runs.
                if (task.loop_count > 0)
                {
                    task.done_count++;
                    if (task.done_count >= task.loop_count)
                    {
                        m_scheduleTask.RemoveAt(i);
                    }
                    else
                    {
                        // Subtracting the overshoot keeps the cadence: with duration 1, due at
                        // 10.0 and checked at 10.3, the next run is due at 11.0 rather than 11.3.
                        task.end_time = now + task.duration - over_time;
                    }
                }
                else
                {
                    task.end_time = now + task.duration - over_time;
                }
                task.timer_callback(task.id);
            }
        }
    }
    void UpdateTimer()
    {
        for (int i = m_timerTask.Count - 1; i >= 0; i--)
        {
            TimerTask task = m_timerTask[i];
            // A delay task fires once, on the first Update after its end time has passed, and is
            // then removed by reference.
            if (task != null
                && task.end_time < Time.realtimeSinceStartup)
            {
                if (task.timer_callback != null)
                {
                    task.timer_callback();
                    m_timerTask.Remove(task);
                }
            }
        }
    }

    public int RunScheduleTask(float time, int repeatTimes, OnScheduleStart callback)
    {
        if (callback == null)
        {
            Debug.LogError("callback can not be null");
            return 0;
        }
        int id = g_MaxID++;
        ScheduleTimer task = new ScheduleTimer()
        {
            duration = time,
            id = id,
            end_time = Time.realtimeSinceStartup + time,
            timer_callback = callback,
            loop_count = repeatTimes,
            done_count = 0
        };
        m_scheduleTask.Add(task);
        return id;
    }

    /// <summary>
    /// Removes the first schedule with that id; an unknown id changes nothing.
    /// </summary>
    public void StopScheduleTask(int timerID)
    {
        int task_count = m_scheduleTask.Count;
        for (int i = 0; i < task_count; i++)
        {
            if (m_scheduleTask[i].id == timerID)
            {
                m_scheduleTask.RemoveAt(i);
                break;
            }
        }

    }
    /// <summary>
    /// A null callback is ignored, and no id is returned, so a delay task cannot be cancelled.
    /// </summary>
    public void RunDelayTask(float delayDuration, OnTimeStart callback)
    {
        if (callback == null)
        {
            return;
        }
        TimerTask task = new TimerTask()
        {
            duration = delayDuration,
            end_time = Time.realtimeSinceStartup + delayDuration,
            timer_callback = callback,
        };
        m_timerTask.Add(task);
    }
}
