using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// The bonus offer dialog: shows the reason, the reward and its count, plays the rewarded ad on
/// accept (when the offer can still take effect) and then runs the take-effect callback; cancel
/// and close run the cancel callback.
/// </summary>
public class ui_encouragement : ui_base {
    Action mTakeEffectCallback;
    Action mCancelCallback;
    zEncourageReward.ENCOURAGE_TYPE mType;
    bool mCloseOnTakeEffect = true;
    int m_RefreshTimer = 0;

    public void SetParams(string reason, string desc, string detailDesc, zEncourageReward.ENCOURAGE_TYPE nType, Action onTakeEffect, Action onCancel)
    {
        mTakeEffectCallback = onTakeEffect;
        mCancelCallback = onCancel;
        mType = nType;

        this.transform.Find("Widget/Txt_Reason").GetComponent<Text>().text = reason;
        this.transform.Find("Widget/Txt_Desc").GetComponent<Text>().text = desc;
        this.transform.Find("Widget/Txt_Detail").GetComponent<Text>().text = detailDesc;
        SetCount("");
        SetTimeString("");
    }

    public void SetParamsEx(string reason, string desc, string detailDesc, zEncourageReward.ENCOURAGE_TYPE nType, bool bCoin, string count, Action onTakeEffect, Action onCancel)
    {
        SetParams(reason, desc, detailDesc, nType, onTakeEffect, onCancel);
        SetCount(count);
    }

    public void SetCloseOnTakeEffect(bool bClose)
    {
        mCloseOnTakeEffect = bClose;
    }

    public void SetCount(string count)
    {
        this.transform.Find("Widget/Txt_Count").GetComponent<Text>().text = count;
    }

    public void SetTimeString(string time)
    {
        this.transform.Find("Widget/Txt_Time").GetComponent<Text>().text = time;
    }

    /// <summary>
    /// Runs the callback now and then once a second while the panel is open.
    /// </summary>
    public void SetRefreshTimer(zTimer.OnScheduleStart cb)
    {
        ClearTimer();
        m_RefreshTimer = zTimer.Instance.RunScheduleTask(1, -1, cb);
        cb(m_RefreshTimer);
    }

    public override void OnCreate()
    {
        base.OnCreate();
        this.transform.Find("Widget/Btn_Yes").GetComponent<Button>().onClick.AddListener(delegate
        {
            // An offer at its cap, or cooling down, or cancelled while this stayed open: no ad for nothing.
            if (!zUserData.Instance.CheckEncourage(mType))
            {
                zUIMan.Instance().UISound(3008);
                zUIMan.Instance().FlashTip(zData.GetString(618));
                DestroyPanel();
                return;
            }
            zSDKManager.Instance.LoadAndShow(delegate
            {
                if (mTakeEffectCallback != null)
                    mTakeEffectCallback();

                if (mCloseOnTakeEffect)
                    DestroyPanel();
            });
        });
        this.transform.Find("Widget/Btn_Cancel").GetComponent<Button>().onClick.AddListener(OnClickCancel);
        this.transform.Find("Widget/Btn_Close").GetComponent<Button>().onClick.AddListener(OnClickCancel);
    }

    void OnClickCancel()
    {
        if (mCancelCallback != null)
            mCancelCallback();

        DestroyPanel();
    }

    void ClearTimer()
    {
        if (m_RefreshTimer != 0)
        {
            zTimer.Instance.StopScheduleTask(m_RefreshTimer);
            m_RefreshTimer = 0;
        }
    }

    public override void OnDestroyed()
    {
        ClearTimer();
        mTakeEffectCallback = null;
        mCancelCallback = null;
        base.OnDestroyed();
    }
}
