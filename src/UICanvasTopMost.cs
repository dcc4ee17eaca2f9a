/*
 * Keeps an outside-task panel under Canvas/RC in step with zUserData. Awake finds and hides it,
 * Start wires its OK button to DoChnTaskJump, and Update polls about every 0.1 seconds. The panel
 * shows only when a task exists and no loading screen is up. In the NORMAL state it shows a
 * progress slider and a countdown on the not-OK button; in SUCC it shows only the OK button with
 * its label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICanvasTopMost : MonoBehaviour
{
	private Transform mChannelTaskUI;

	/// <summary>
	/// Starting above 0.1 makes the first Update tick at once instead of waiting a tenth of a
	/// second.
	/// </summary>
	private float elapsed_time = 1.0f;

	void Awake()
	{
		mChannelTaskUI = transform.Find("Canvas/RC/waiburenwu");
		mChannelTaskUI.gameObject.SetActive(false);
	}

	void Start()
	{
		if (mChannelTaskUI != null) {
			mChannelTaskUI.Find ("Btn_OK").GetComponent<Button>().onClick.AddListener(()=>{
				zUserData.Instance.DoChnTaskJump();
			});		
		}
	}

	void Update()
	{
		if (elapsed_time > 0.1f)
		{
			_TickWaibuRenwu();
			// Reset to zero, so the next tick comes on the first frame after 0.1 seconds have
			// built up; the real gap varies with frame length.
			elapsed_time = 0;
		}
		elapsed_time += Time.deltaTime;
	}

	void _TickWaibuRenwu()
	{
		if (mChannelTaskUI == null)
			return;

		if (ui_loading.Instance != null)
			mChannelTaskUI.gameObject.SetActive(false);
		else
			mChannelTaskUI.gameObject.SetActive(true);

		bool bHasChnTask = zUserData.Instance.HasChnTask();
		// Visibility finally follows whether an outside task exists, and stays hidden while loading.
		mChannelTaskUI.gameObject.SetActive(bHasChnTask && ui_loading.Instance == null);

		Button btnNogo = mChannelTaskUI.Find ("Btn_NotOK").GetComponent<Button>();
		Button btnOk = mChannelTaskUI.Find ("Btn_OK").GetComponent<Button>();
		Slider slider = mChannelTaskUI.Find ("Slider").GetComponent<Slider>();

		if (bHasChnTask)
		{
			zUserData.TASK_STATE nTaskState = zUserData.Instance.GetChnTaskState();
			btnNogo.gameObject.SetActive(nTaskState == zUserData.TASK_STATE.NORMAL);
			btnOk.gameObject.SetActive(nTaskState == zUserData.TASK_STATE.SUCC);
			slider.gameObject.SetActive(nTaskState == zUserData.TASK_STATE.NORMAL);
			if (nTaskState == zUserData.TASK_STATE.NORMAL)
			{
				double start_UTC, end_UTC;
				zUserData.Instance.GetChnTaskStartEndTime(out start_UTC, out end_UTC);
				double time_now = zTimeUtil.GetNowUtcTime();

				// Fraction of the task window that has passed, capped at 1. With start 1000, end
				// 1060 and now 1030 the slider reads 30/60 = 0.5; past the end it stays at 1.
				slider.value = Mathf.Min(1.0f, (float)((time_now - start_UTC) / (end_UTC - start_UTC)));
				// Clamped at zero once the end passes; the int cast truncates, so 12.8 seconds
				// left shows as 12.
				int secondsLeft = Mathf.Max(0, (int)(end_UTC - time_now));

				// String 5500 is used as a format string that takes the remaining seconds.
				btnNogo.transform.Find ("Text").GetComponent<Text>().text = zUtils.Format(zData.GetString(5500), secondsLeft);

			}
			else if (nTaskState == zUserData.TASK_STATE.SUCC)
			{
				btnOk.transform.Find ("Text").GetComponent<Text>().text = zData.GetString(5501);
			}
			

		}
	}
}
