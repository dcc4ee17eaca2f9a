/*
 * Shows offline earnings: SetParam stores the time spent offline and the money earned, then
 * redraws the text. Close and Yes each credit mMoney once. Double credits it twice, but only from
 * the callback that zSDKManager.LoadAndShow runs. Each path sends an analytics event, plays the
 * full-screen gain effect and destroys the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ui_offline : ui_base
{
    double mTime;
    long mMoney;

    void Awake()
    {
        m_bPlayPopSFX = false;
    }

    private void GetMoneyNormal()
    {
        zUserData.Instance.AddMoney(mMoney);
        zSDKManager.SendEvent(SDKDataEvents.gain_coin, new Dictionary<string,object> { { "num", mMoney },{ "type", "offline" } });
        Debug.Log("offline gain: " + mMoney);
        zUIMan.Instance().PlayFullScreenFxGainMoney();
    }

    public override void OnCreate()
    {
        // Closing pays the same normal amount as Yes.
        transform.Find("Widget/Btn_Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            zUIMan.Instance().UISound(3005);
            GetMoneyNormal();
            DestroyPanel();
        });
        transform.Find("Widget/Btn_Yes").GetComponent<Button>().onClick.AddListener(() =>
        {
            zUIMan.Instance().UISound(3005);
            GetMoneyNormal();
            DestroyPanel();
        });
        transform.Find("Widget/Btn_Double").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Money is credited only when LoadAndShow runs this callback, and the panel stays open
            // until then. With mMoney 500, 1000 is credited, but the event records num 500.
            zSDKManager.Instance.LoadAndShow(() =>
            {
                zUserData.Instance.AddMoney(mMoney * 2);
                zSDKManager.SendEvent(SDKDataEvents.ad_offline_double, new Dictionary<string, object> { { "num", mMoney } });
                Debug.Log("offline gain x 2: " + mMoney*2);
                zUIMan.Instance().UISound(3005);
                zUIMan.Instance().PlayFullScreenFxGainMoney();
                DestroyPanel();
            });
            
        });
        // SetParam also calls RefreshUI, so the text is right whichever of the two runs first.
        RefreshUI();
    }

    public void SetParam(double time, long money)
    {
        mTime = time;
        mMoney = money;
        RefreshUI();
    }

    private  void RefreshUI()
    {
        transform.Find("Widget/Detail/Txt_Desc").GetComponent<Text>().text = "+" + zUtils.FormatMoney(mMoney);
        // If mTime is above zConfig.fix_max_offline_time, the second placeholder shows the cap
        // while the first still shows the full time. mMoney is not capped here.
        double cappedTime = Math.Min(mTime, zConfig.fix_max_offline_time);
        transform.Find("Widget/Txt_Desc").GetComponent<Text>().text = string.Format(zData.GetString(600), zUtils.FormatTime(mTime), zUtils.FormatTime(cappedTime));
        transform.Find("Widget/Txt_Desc2").GetComponent<Text>().text = string.Format(zData.GetString(619), new object[] {  });
    }
}
