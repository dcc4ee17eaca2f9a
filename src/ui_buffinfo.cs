/*
 * Dialog for one buff: SetBuffInfo stores the buff type and two callbacks and fills the texts,
 * icon and duration from that type. The yes button passes its work to
 * zSDKManager.Instance.LoadAndShow, whose completion callback runs the yes callback and closes the
 * panel. The close button runs the no callback and closes at once. OnDestroyed drops both
 * callbacks.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ui_buffinfo : ui_base {
    zUserData.BUFF_TYPE mBuffType;
    Action mYesCallback;
    Action mNoCallback;
    
    public void SetBuffInfo(zUserData.BUFF_TYPE nType, Action YesCallback, Action NoCallback)
    {
        mBuffType = nType;

        mYesCallback = YesCallback;
        mNoCallback = NoCallback;

        UpdateUI();
    }

	/// <summary>
	/// Doesn't call base.OnCreate, so the default open sound isn't played.
	/// </summary>
	public override void OnCreate()
	{
        this.transform.Find("Widget/Btn_Yes").gameObject.GetComponent<Button>().onClick.AddListener(delegate
        {
            zSDKManager.Instance.LoadAndShow(delegate
            {
                if (mYesCallback != null)
                    mYesCallback();

                DestroyPanel();
            });
        });
        this.transform.Find("Widget/Btn_Close").gameObject.GetComponent<Button>().onClick.AddListener(delegate
        {
            if (mNoCallback != null)
                mNoCallback();

            DestroyPanel();
        });
    }

    void UpdateUI()
    {
        // String IDs are offset by the buff type in blocks of ten: type 2 reads 30002 for the
        // name, 30012 for the description and 30022 for the third text.
        this.transform.Find("Widget/Txt_BuffName").GetComponent<Text>().text = zData.GetString(30000 + (int)mBuffType);
        this.transform.Find("Widget/Txt_Desc").GetComponent<Text>().text = zData.GetString(30010 + (int)mBuffType);
        this.transform.Find("Widget/Txt_Double").GetComponent<Text>().text = zData.GetString(30020 + (int)mBuffType);

        // buff_time_ad is indexed by buff type, so it needs an entry for each type shown.
        double buffTime = zConfig.buff_time_ad[(int)mBuffType];
        this.transform.Find("Widget/bg_aboveButton/Txt_Duration").GetComponent<Text>().text = string.Format(zData.GetString(30030), zUtils.FormatTimeShort(buffTime));

        // Exactly one icon is active: BuffIcon n is shown when n equals the type plus one, for n
        // from 1 to MAX_BUFF.
        for (int nItem = 0; nItem < (int)zUserData.BUFF_TYPE.MAX_BUFF; ++nItem)
        {
            int itemNum = nItem + 1;
            this.transform.Find("Widget/Detail/BuffIcon" + itemNum).gameObject.SetActive(nItem == (int)mBuffType);
        }
    }

    public override void OnDestroyed()
    {
        mYesCallback = null;
        mNoCallback = null;
    }
}
