/*
 * Holds one channel task at a time. OnChannelTask stores a token and a deadline set the configured
 * duration from now, _TickChnTask posts a single finish check once that deadline has passed, and
 * ClearChnTask resets everything. The task's state, return scheme, URL and button text are read
 * through the getters and are saved and loaded with the rest. DoChnTaskJump opens the scheme, or
 * else the URL, and then clears the task.
 */
using UnityEngine;
using LitJson;

public partial class zUserData
{
	public enum TASK_STATE
	{
		NORMAL = 0,
		SUCC,
		ERROR,
	}
	
	public bool m_bIsChannelTaskUser = false;
	
	string m_ChannelTaskToken = "";
	string m_returnScheme = "";
	string m_returnURL = "";
	string m_btnText = "";
	double m_ChannelTaskStartTime = 0;
	double m_ChannelTaskFinishTime = 0;
	TASK_STATE m_State = TASK_STATE.NORMAL;
	//-- channel task begin

	public void GetChnTaskStartEndTime(out double st, out double et)
	{
		st = m_ChannelTaskStartTime;
		et = m_ChannelTaskFinishTime;
	}
	
	
	public void OnChannelTask(string token)
	{
		// Any earlier task is cleared first, so a new token replaces it together with its return
		// links and state.
		ClearChnTask();
		Debug.Log("channel task begins");
		m_ChannelTaskToken = token;
		m_ChannelTaskStartTime = zTimeUtil.GetNowUtcTime();
		m_ChannelTaskFinishTime = m_ChannelTaskStartTime + zConfig.channel_task_duration;

	}

	

	public void ClearChnTask()
	{
		Debug.Log("channel task finished");
		m_ChannelTaskToken = "";
		m_ChannelTaskStartTime = m_ChannelTaskFinishTime = 0;
		m_State = TASK_STATE.NORMAL;
		bIsCheckingFinish = false;

		m_returnScheme = "";
		m_returnURL = "";
		m_btnText = "";
	}
	
	public void DoChnTaskJump()
	{
		// The scheme is used before the URL. With both empty nothing opens, but the task is still
		// cleared.
		if(m_returnScheme.Length > 0)
		{
			Debug.Log("DoJumpScheme" + m_returnScheme);
			Application.OpenURL(m_returnScheme);
		}
		else if(m_returnURL.Length > 0)
		{
			Debug.Log("DoJumpURL" + m_returnURL);
			Application.OpenURL(m_returnURL);
		}
		ClearChnTask();
	}

	public string GetChnTaskScheme()
	{
		return m_returnScheme;
	}

	public string GetChnTaskUrl()
	{
		return m_returnURL;
	}
	
	public string GetChnBtnText()
	{
		return m_btnText;
	}
	
	public bool HasChnTask()
	{
		// A task exists exactly while the token is non-empty; ClearChnTask empties the token.
		return m_ChannelTaskToken.Length > 0;
	}
	public TASK_STATE GetChnTaskState()
	{
		return m_State;
	}

	bool bIsCheckingFinish = false;

	private void _TickChnTask(double nowTime)
	{
		// The finish check is posted once after the deadline; bIsCheckingFinish blocks repeats
		// until ClearChnTask.
		if(HasChnTask() && nowTime > m_ChannelTaskFinishTime && !bIsCheckingFinish)
		{
			if(m_State == TASK_STATE.NORMAL)
			{
				bIsCheckingFinish = true;
				PostTaskRequest();
			}
		}
	}

	/// <summary>
	/// The checking flag is not part of the saved data.
	/// </summary>
	private void SaveChnTask(JsonData saveData)
	{
		JsonData jdData = new JsonData();
		jdData["token"] = m_ChannelTaskToken;
		jdData["st"] = m_ChannelTaskStartTime;
		jdData["et"] = m_ChannelTaskFinishTime;
		jdData["sta"] = (int)m_State;
		jdData["scheme"] = m_returnScheme;
		jdData["url"] = m_returnURL;
		jdData["btn"] = m_btnText;
		saveData["chn_task"] = jdData;
	}
	
	private void LoadChnTask(JsonData loadData)
	{
		// The checking flag is not saved, so after a load a task that is past due and not yet
		// answered is checked again.
		if(loadData.ContainsKey("chn_task"))
		{
			JsonData jdData = loadData["chn_task"];
			m_ChannelTaskToken = (string)jdData["token"];
			m_ChannelTaskStartTime = zUtils.ReadJsonDouble(jdData, "st", 0);
			m_ChannelTaskFinishTime = zUtils.ReadJsonDouble(jdData, "et", 0);
			m_State = (TASK_STATE)zUtils.ReadJsonInt(jdData, "sta", 0);
			m_returnScheme = jdData.ContainsKey("scheme") ? (string)jdData["scheme"] : "";
			m_returnURL = jdData.ContainsKey("url") ? (string)jdData["url"] : "";
			m_btnText = jdData.ContainsKey("btn") ? (string)jdData["btn"] : "";
		}
	}
    //------------------ channel task end
}
