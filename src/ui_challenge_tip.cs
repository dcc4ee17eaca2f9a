/*
 * Shows one popup prefab for three messages (help, success, failure), with the usage value
 * choosing the title and body string ids. A usage asked for while a guide is running is not shown.
 * SetUsage stores it in the static _tipUsageTrying and closes the panel. StaticTick later reopens
 * the prefab once no guide is active and passes the pending usage back to SetUsage, which clears
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ui_challenge_tip : ui_base
{
    public enum USAGE
    {
        INVALID = -1,
        TIP,
        SUCC,
        FAIL,
    }
    USAGE _tipUsage = USAGE.INVALID;

    /// <summary>
    /// Static so a deferred usage outlives the destroyed panel; INVALID means nothing is pending.
    /// </summary>
    static USAGE _tipUsageTrying = USAGE.INVALID;

    static string path = "ui/prefabs/ui_challenge_tip";

    public override void OnCreate()
    {
        base.OnCreate();

        // 弹窗关闭按钮
        transform.Find("Widget/Btn_Close")
            .GetComponent<Button>()
            .onClick.AddListener(() =>
            {
                zUIMan.Instance().UISound(3005);
                // Clearing the usage before closing leaves RefreshUI with nothing to draw if it is
                // called again.
                _tipUsage = USAGE.INVALID;
                DestroyPanel();
            });
        transform.Find("Widget/Btn_OK")
            .GetComponent<Button>()
            .onClick.AddListener(() =>
            {
                zUIMan.Instance().UISound(3005);
                _tipUsage = USAGE.INVALID;
                DestroyPanel();
            });
        // At creation _tipUsage is still INVALID, so this returns at once; the texts are filled
        // when a caller passes a usage to SetUsage.
        RefreshUI();
    }

    public void SetUsage(USAGE usage)
    {
        // INVALID is ignored and leaves both the current and the pending usage as they were.
        if (usage == USAGE.INVALID)
        {
            return;
        }
        // 当前处于引导状态, 挂起，等待取消引导后再看
        if (zUIGuideMan.Instance.IsGuiding())
        {
            _tipUsage = USAGE.INVALID;
            _tipUsageTrying = usage;
            DestroyPanel();
            return;
        }
        // Showing a usage directly drops any pending one, so StaticTick stops reopening the panel.
        _tipUsageTrying = USAGE.INVALID;
        _tipUsage = usage;
        RefreshUI();
    }

    void RefreshUI()
    {
        if (_tipUsage == USAGE.INVALID)
        {
            return;
        }
        int title_id = 0;
        int msg_id = 0;
        TextAnchor anchor = TextAnchor.MiddleLeft;
        // TIP uses strings 623/624, SUCC 625/626 and FAIL 627/628; only SUCC centres the body
        // text, the others keep it left-aligned.
        if (_tipUsage == USAGE.TIP)
        {
            title_id = 623;
            msg_id = 624;
        }
        else if (_tipUsage == USAGE.SUCC)
        {
            title_id = 625;
            msg_id = 626;
            anchor = TextAnchor.MiddleCenter;
        }
        else if (_tipUsage == USAGE.FAIL)
        {
            title_id = 627;
            msg_id = 628;
        }
        transform.Find("Widget/Txt_Title")
            .GetComponent<Text>().text = zData.GetString(title_id);
        transform.Find("Widget/Txt_Detail")
            .GetComponent<Text>().text = zData.GetString(msg_id);
        transform.Find("Widget/Txt_Detail")
            .GetComponent<Text>().alignment = anchor;
    }

    // 静态的刷新，内部调用
    public static void StaticTick()
    {
        if (_tipUsageTrying == USAGE.INVALID)
        {
            return;
        }
        // While a guide is still running the pending usage is kept and checked again on the next
        // call.
        if (!zUIGuideMan.Instance.IsGuiding())
        {
            zUIMan.Instance().ShowUIEx(path, (ui) =>
            {
                var csui = ui as ui_challenge_tip;
                csui.SetUsage(_tipUsageTrying);
            });
        }
    }
}
