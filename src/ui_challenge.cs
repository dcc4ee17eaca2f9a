/*
 * Shows the player the challenge panel for two farms and turns its buttons into zUserData
 * challenge calls: cancel, start, claim the reward and open the help tip. OnCreate wires the
 * buttons, then starts a zTimer task that calls RefreshUI until OnDestroyed stops it. RefreshUI
 * reads the challenge state each time and uses it to pick which buttons show. It shows either
 * freshly computed targets and rewards (CAN_ATTEND) or the values already stored on zUserData. The
 * panel closes itself as soon as the state reads WAIT_FOR_START.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ui_challenge : ui_base
{
    /// <summary>
    /// Id of the scheduled refresh task; 0 means no task is held, which ClearTimer relies on.
    /// </summary>
    private int m_OneSecTimer;

    /// <summary>
    /// Rich-text colour for a farm's progress while cur is below need; the finish colour below is
    /// used once cur &gt;= need.
    /// </summary>
    public static string l_ing_color = "#ff4800";
    public static string l_finish_color = "#0a6010";

    public override void OnCreate()
    {
        base.OnCreate();

        // 关闭按钮
        transform.Find("Widget/Btn_Close")
            .GetComponent<Button>()
            .onClick.AddListener(() =>
            {
                zUIMan.Instance().UISound(3005);
                DestroyPanel();
            });

        // 问号按钮
        transform.Find("Widget/Btn_Help")
            .GetComponent<Button>()
            .onClick.AddListener(() =>
            {
                // The tip prefab is queued through ShowUIExQueue; when its turn comes the callback
                // shows it and sets usage TIP, which is what fills its title and text.
                zUIMan.Instance().ShowUIExQueue("ui/prefabs/ui_challenge_tip", () =>
                {
                    zUIMan.Instance().ShowUIEx("ui/prefabs/ui_challenge_tip", (ui) =>
                    {
                        var tipui = ui as ui_challenge_tip;
                        tipui.SetUsage(ui_challenge_tip.USAGE.TIP);
                    });
                });
            });

        // 放弃
        transform.Find("Widget/Btn_Cancel")
            .GetComponent<Button>()
            .onClick.AddListener(() =>
            {
                zUserData.Instance.GetChallengeState();
                zUserData.Instance.CancelChallenge();
                zUIMan.Instance().FlashTip(zData.GetString(631));
                zUIMan.Instance().UISound(3005);
                DestroyPanel();
            });

        // 挑战开始
        transform.Find("Widget/Btn_Start")
            .GetComponent<Button>()
            .onClick.AddListener(() =>
            {
                // The state is checked again on click because it may have moved on since the last
                // refresh; if it is not CAN_ATTEND the click only logs and the panel stays open.
                if (zUserData.Instance.GetChallengeState() != zUserData.CHALLENGE_STATE.CAN_ATTEND)
                {
                    Debug.Log("state changed");
                    return;
                }

                int farmId1, farmId2;
                // Targets use the same calls and config values as the CAN_ATTEND branch of
                // RefreshUI, so keep both in step when changing either.
                if (zUserData.Instance.GetChallengeFarm(out farmId1, out farmId2))
                {
                    // 计算两个target
                    int target1 = (int)zUserData.Instance.GetFarmData(farmId1)
                        .CalcChallengeTarget(zConfig.fix_challenge_target_calc_duration, zConfig.fix_challenge_multi_coef);
                    // If CalcChallengeTarget yields a fractional value, the (int) cast truncates
                    // it toward zero, so 12.9 becomes 12.
                    int target2 = (int)zUserData.Instance.GetFarmData(farmId2)
                        .CalcChallengeTarget(zConfig.fix_challenge_target_calc_duration, zConfig.fix_challenge_multi_coef);

                    // 计算金币gain，也是纯离线的逻辑，计算30分钟得到的离线收益
                    double gainCoin = zUserData.Instance.Offline_GetCalcMoneyWithTime(zConfig.fix_challenge_coin_calc_duration);

                    // The coin gain is truncated to long the same way; the panel closes right
                    // after the challenge is attended.
                    zUserData.Instance.AttendChallenge(farmId1, farmId2, target1, target2,
                        (long)gainCoin,
                        zUserData.Instance.GetChallengeGainDiamond());
                    DestroyPanel();
                    return;
                }

                // Reached only when GetChallengeFarm returns false; the panel stays open.
                Debug.LogError("error wrong state!!!");
            });

        // 领奖
        transform.Find("Widget/Btn_GetReward")
            .GetComponent<Button>()
            .onClick.AddListener(() =>
            {
                zUserData.Instance.FetchChallengeReward();
                DestroyPanel();
            });

        // The processing button only displays the remaining time in IN_PROCESS; it gets an empty
        // listener and is made non-interactable.
        transform.Find("Widget/Btn_Processing")
            .GetComponent<Button>()
            .onClick.AddListener(() => { });
        zUIMan.Instance().SetButtonInteractable(transform.Find("Widget/Btn_Processing").GetComponent<Button>(), false);

        // The task calls RefreshUI, which may call DestroyPanel; OnDestroyed then stops the task
        // through ClearTimer.
        m_OneSecTimer = zTimer.Instance.RunScheduleTask(1, -1, (timer) =>
        {
            RefreshUI();
        });

        // One immediate refresh fills the panel before the first timer tick, and can close it at
        // once if the state is WAIT_FOR_START.
        RefreshUI();
        zEventManager.Instance.RaiseEvent(zEventManager.ui_open_challenge, null);
    }

    /// <summary>
    /// Stops the task only when an id is held, then zeroes it so a second call does nothing.
    /// </summary>
    private void ClearTimer()
    {
        if (m_OneSecTimer != 0)
        {
            zTimer.Instance.StopScheduleTask(m_OneSecTimer);
            m_OneSecTimer = 0;
        }
    }

    public override void OnDestroyed()
    {
        // Stopping the task first keeps it from calling RefreshUI on a panel that has been torn
        // down.
        ClearTimer();
        base.OnDestroyed();
    }

    /// <summary>
    /// Fills one farm card; farm ids are 1-based, so farmId 3 reads icon index 2 and string id
    /// 1303. The texts are set inside the load callback, so they change together with the icon.
    /// </summary>
    void _RefreshSub(Transform part, int farmId, int cur, int need)
    {
        // icon
        string iconres = zConfig.path_factory_stuff_tanchu[farmId - 1];
        zResourceManager.Instance.LoadSync(iconres, (UnityEngine.Object o) =>
        {
            part.Find("RawImg_Icon").GetComponent<RawImage>().texture = o as Texture;
            part.Find("Txt_Name").GetComponent<Text>().text = zData.GetString(1301 + farmId - 1);
            // The count is capped at need and coloured by completion: cur 15, need 10 gives
            // "10/10" in the finish colour; cur 4, need 10 gives "4/10" in the in-progress colour.
            string strProgress = string.Format("<color={0}>{1}</color>", (cur >= need ? l_finish_color : l_ing_color), string.Format("{0}/{1}", Mathf.Min(cur, need), need));
            part.Find("Txt_Progress").GetComponent<Text>().text = strProgress;
        });
    }

    void RefreshUI()
    {
        var state = zUserData.Instance.GetChallengeState();
        if (state == zUserData.CHALLENGE_STATE.WAIT_FOR_START)
        {
            DestroyPanel();
            return;
        }
        // Cancel shows while the challenge can be attended or is running. Start shows only in
        // CAN_ATTEND, the reward button in either reward state, and the processing display only in
        // IN_PROCESS.
        transform.Find("Widget/Btn_Cancel").gameObject.SetActive(state == zUserData.CHALLENGE_STATE.CAN_ATTEND || state == zUserData.CHALLENGE_STATE.IN_PROCESS);
        transform.Find("Widget/Btn_Start").gameObject.SetActive(state == zUserData.CHALLENGE_STATE.CAN_ATTEND);
        transform.Find("Widget/Btn_GetReward").gameObject.SetActive(state == zUserData.CHALLENGE_STATE.TIMEUP_AND_CAN_GETREWARD || state == zUserData.CHALLENGE_STATE.IN_PROCESS_CAN_GETREWARD);
        transform.Find("Widget/Btn_Processing").gameObject.SetActive(state == zUserData.CHALLENGE_STATE.IN_PROCESS);

        double now = zTimeUtil.GetNowUtcTime();
        int farm1 = 0;
        int farm2 = 0;
        int cur1 = 0;
        int need1 = 999;
        int cur2 = 0;
        int need2 = 999;
        long reward_coin = 0;
        long reward_d = 0;

        // Before attending, nothing is stored yet, so targets and rewards are previewed from live
        // farm data on every refresh and cur1/cur2 stay 0.
        if (state == zUserData.CHALLENGE_STATE.CAN_ATTEND)
        {
            // 计算得到当前两个需求target
            zUserData.Instance.GetChallengeFarm(out farm1, out farm2);

            need1 = (int)zUserData.Instance.GetFarmData(farm1)
                .CalcChallengeTarget(zConfig.fix_challenge_target_calc_duration, zConfig.fix_challenge_multi_coef);
            need2 = (int)zUserData.Instance.GetFarmData(farm2)
                .CalcChallengeTarget(zConfig.fix_challenge_target_calc_duration, zConfig.fix_challenge_multi_coef);

            // 金币和钻石，预先计算到
            reward_coin = (long)zUserData.Instance.Offline_GetCalcMoneyWithTime(zConfig.fix_challenge_coin_calc_duration);
            reward_d = zUserData.Instance.GetChallengeGainDiamond();

            // 限时
            transform.Find("Widget/Btn_Start/Txt_TimeLimit")
                .GetComponent<Text>().text = string.Format(zData.GetString(620), zUtils.FormatTime(zUserData.Instance.cfg_Challenge_process_duration));
        }
        else if (state == zUserData.CHALLENGE_STATE.TIMEUP_AND_CAN_GETREWARD ||
            state == zUserData.CHALLENGE_STATE.IN_PROCESS_CAN_GETREWARD || state == zUserData.CHALLENGE_STATE.IN_PROCESS)
        {
            // 直接使用账户内的
            farm1 = zUserData.Instance.challenge_farm1;
            farm2 = zUserData.Instance.challenge_farm2;
            cur1 = zUserData.Instance.challenge_cur1;
            need1 = zUserData.Instance.challenge_need1;
            cur2 = zUserData.Instance.challenge_cur2;
            need2 = zUserData.Instance.challenge_need2;
            reward_coin = zUserData.Instance.challenge_reward_coin;
            reward_d = zUserData.Instance.challenge_reward_diamond;

            if (state == zUserData.CHALLENGE_STATE.IN_PROCESS ||
                state == zUserData.CHALLENGE_STATE.IN_PROCESS_CAN_GETREWARD)
            {
                // 限时, 进行中的时候显示

                double end_leave = zUserData.Instance.challenge_last_start_time + zUserData.Instance.cfg_Challenge_process_duration;
                // Remaining time is start + duration - now, floored at 0: start 1000, duration
                // 600, now 1500 gives 100; now 1700 gives 0.
                double leave = Math.Max(0, end_leave - now);
                transform.Find("Widget/Btn_Processing/Txt_TimeLimit")
                        .GetComponent<Text>().text = string.Format(zData.GetString(620), zUtils.FormatTime(leave));
            }
        }

        // Any state not handled above leaves both ids at 0, so the cards and reward texts are left
        // untouched.
        if (farm1 == 0 || farm2 == 0)
        {
            Debug.LogError("farm1 or farm2 is zero");
            return;
        }

        // 两个item也要显示调整
        _RefreshSub(transform.Find("Widget/Content/ItemL"), farm1, cur1, need1);
        _RefreshSub(transform.Find("Widget/Content/ItemR"), farm2, cur2, need2);

        // 挑战奖励
        transform.Find("Widget/Reward/Txt_Coin")
            .GetComponent<Text>().text = zUtils.FormatMoney(reward_coin);
        transform.Find("Widget/Reward/Txt_Diamond")
            .GetComponent<Text>().text = zUtils.FormatMoney(reward_d);
    }
}
