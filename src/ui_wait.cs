/*
 * Timed wait panel. SetWaitParam sets the message, a deadline timeUp seconds ahead in real time,
 * and a repeating 0.3 second zTimer task that animates trailing dots. Update closes the panel once
 * the deadline passes, and OnDestroyed stops the timer task.
 */
using UnityEngine;
using UnityEngine.UI;

public class ui_wait: ui_base {
	    public static ui_wait Instance;

	    private float mTimeUp;
	    private int mTimer;
	    private int nRepeatTime;

		private bool m_bRun;

		public void SetWaitParam(string content,float timeUp)
	    {
		    // Uses real time since startup, so the deadline ignores Time.timeScale.
		    mTimeUp = Time.realtimeSinceStartup + timeUp;
		    transform.Find ("Widget/Image/Txt_Content").GetComponent<Text>().text = content;
		    // The returned handle is kept so that OnDestroyed can stop this task.
		    mTimer  = zTimer.Instance.RunScheduleTask (0.3f, -1, delegate(int timer){
			    nRepeatTime ++;
			    string dots = "";
			    // As the repeat count climbs, the dot count cycles 1, 2, 0, so every third tick
			    // shows no dots.
			    int count = nRepeatTime % 3;
			    for(int i = 0;i < count;i++)
			    {
			    	dots += ".";
			    }
			    transform.Find ("Widget/Image/Txt_Content2").GetComponent<Text>().text = dots;
		    });

			m_bRun = true;
	   }

		public  void StopWait()
		{
			m_bRun = false;
			DestroyPanel();
		}
		// Use this for initialization
		void Awake () {
		    Instance = this;
	    }

		public override void OnCreate()
		{
			base.OnCreate ();
		}
		// Update is called once per frame
		void Update () {

			// m_bRun keeps the panel from closing before SetWaitParam has set a deadline; StopWait
			// clears it.
			if (m_bRun && Time.realtimeSinceStartup >= mTimeUp)
				StopWait ();
	    }

	    public override void OnDestroyed()
	    {
		    Instance = null;
		    base.OnDestroyed();

		    // A zero handle means no scheduled task was started or it has already been stopped.
		    if (mTimer != 0)
		    {
			    zTimer.Instance.StopScheduleTask(mTimer);
			    mTimer = 0;
		    }
	    }

		void OnDestroy()
		{
			Instance = null;
		}

}
