using System;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using LitJson;

public partial class zUserData
{
	// Checks the channel task with its server: GET zConfig.channel_task_url?token=T&sign=zUtils.GenToken(T)
	// on a thread of its own. The answer, JSON {"state": "succ" or "error", "scheme", "url", "btn"}, is
	// posted back to the main thread as zNTPTimeRequest posts its time; no answer at all is an error.
	void PostTaskRequest()
	{
		string token = m_ChannelTaskToken;
		string url = zConfig.channel_task_url + "?token=" + Uri.EscapeDataString(token) + "&sign=" + zUtils.GenToken(token);
		SynchronizationContext mainThreadContext = SynchronizationContext.Current;
		Thread thread = new Thread(() =>
		{
			string answer = null;
			try
			{
				using (HttpClient client = new HttpClient())
				{
					client.Timeout = TimeSpan.FromSeconds(10);
					answer = client.GetStringAsync(url).GetAwaiter().GetResult();
				}
			}
			catch (Exception ex)
			{
				Debug.Log("channel task request failed: " + ex.Message);
			}
			mainThreadContext.Post((object o) => { OnTaskAnswer(token, (string)o); }, answer);
		});
		thread.IsBackground = true;
		thread.Start();
	}

	void OnTaskAnswer(string token, string answer)
	{
		// A task cleared or replaced while the request was out is left as it is.
		if (token != m_ChannelTaskToken)
			return;
		m_State = TASK_STATE.ERROR;
		try
		{
			JsonData jd = answer != null ? JsonMapper.ToObject(answer) : null;
			if (jd != null && (string)jd["state"] == "succ")
			{
				m_returnScheme = jd.ContainsKey("scheme") ? (string)jd["scheme"] : "";
				m_returnURL = jd.ContainsKey("url") ? (string)jd["url"] : "";
				m_btnText = jd.ContainsKey("btn") ? (string)jd["btn"] : "";
				m_State = TASK_STATE.SUCC;
			}
		}
		catch (Exception ex)
		{
			Debug.Log("channel task answer unreadable: " + ex.Message);
		}
		Debug.Log("channel task checked: " + m_State);
	}
}
