/*
 * Runs a confirmation dialog with three variants under Widget: Common, CostDiamond and CostMoney.
 * A Set*Params call turns on one variant, fills in its text and stores the yes and no callbacks.
 * OnCreate connects every variant's Btn_Yes to YesCB and the shared close button to NoCB. Both
 * handlers read the stored callback at click time, so callbacks set after OnCreate still take
 * effect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ui_msgbox : ui_base
{

    /// <summary>
    /// Runs on any Yes button; if it is null, the click only plays the sound and closes the panel.
    /// </summary>
    System.Action m_CBYes;
    System.Action m_CBNo;
    void Start()
    {
    }

    public void SetYes(System.Action cb)
    {
        m_CBYes = cb;
    }
    public void SetNo(System.Action cb)
    {
        m_CBNo = cb;
    }

    /// <summary>
    /// This only activates the Common group and never hides the others, so the variant shown
    /// depends on which Set*Params calls were made.
    /// </summary>
    public void SetCommonParams(string strMsg,  Action yes, Action no)
    {
        transform.Find("Widget/Common").gameObject.SetActive(true);
        transform.Find("Widget/Common/Txt_Msg").GetComponent<Text>().text = strMsg;
        SetYes(yes);
        SetNo(no);
    }

    public void SetCostDiamondParams(string strMsg, string btnStr, long costNum,  Action yes, Action no)
    {
        transform.Find("Widget/CostDiamond").gameObject.SetActive(true);
        // The cost is shown as plain ToString with no formatting, so 1500 appears as "1500".
        transform.Find("Widget/CostDiamond/Txt_Cost").GetComponent<Text>().text = costNum.ToString();
        transform.Find("Widget/CostDiamond/Txt_Msg").GetComponent<Text>().text = strMsg;
        // An empty btnStr keeps the button's existing label. A null btnStr throws here, because
        // Length is read.
        if(btnStr.Length>0)
            transform.Find("Widget/CostDiamond/Btn_Yes/Text").GetComponent<Text>().text = btnStr;
        SetYes(yes);
        SetNo(no);
    }

    public void SetCostMoneyParams(string strMsg, string btnStr, long costNum, Action yes, Action no)
    {
        transform.Find("Widget/CostMoney").gameObject.SetActive(true);
        transform.Find("Widget/CostMoney/Txt_Cost").GetComponent<Text>().text = costNum.ToString();
        transform.Find("Widget/CostMoney/Txt_Msg").GetComponent<Text>().text = strMsg;
        if (btnStr.Length > 0)
            transform.Find("Widget/CostMoney/Btn_Yes/Text").GetComponent<Text>().text = btnStr;
        SetYes(yes);
        SetNo(no);
    }


    /// <summary>
    /// The callback runs before the sound and before DestroyPanel.
    /// </summary>
    void YesCB()
    {
        if(m_CBYes!=null)
        {
            m_CBYes();
        }
        zUIMan.Instance().UISound(3005);
        DestroyPanel();
    }

    void NoCB()
    {
        if(m_CBNo!=null)
        {
            m_CBNo();
        }
        zUIMan.Instance().UISound(3005);
        DestroyPanel();
    }

    public override void OnCreate()
    {
        base.OnCreate();
        transform.Find("Widget/Common/Btn_Yes").GetComponent<Button>().onClick.AddListener(YesCB);
        transform.Find("Widget/CostDiamond/Btn_Yes").GetComponent<Button>().onClick.AddListener(YesCB);
        transform.Find("Widget/CostMoney/Btn_Yes").GetComponent<Button>().onClick.AddListener(YesCB);
        // Every variant shares one close button, so closing the dialog always counts as No.
        transform.Find("Widget/Btn_Close").GetComponent<Button>().onClick.AddListener(NoCB);
    }
    void Update()
    {
    }
    public void RefreshUI()
    {

    }
}
