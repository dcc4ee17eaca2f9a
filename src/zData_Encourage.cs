/*
 * Implements six kinds of ad-style rewards on top of zEncourageReward: a one-shot coin grant, a
 * timed double price, a reap-all trigger, a timed auto-reaper speed-up, a transporter fill and a
 * transporter recall. Each constructor sets a daily cap and a cooldown in seconds. SaveT and LoadT
 * call the base first and then add the class's own JSON fields. TakeEffect runs its own gate
 * before calling base.TakeEffect, then changes the shared game state on zUserData.Instance. It
 * also shows a tip through zUIMan and reports an analytics event through zSDKManager. The fill and
 * recall rewards open a forced window in mForceConditionOKEndTime that keeps them offered, and
 * TakeEffect closes that window again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
// ------- 奖励 ---------

// 不同的奖励处理方式一样，但是有类型，有不同的期望数量
// 有不同的时间参数
// 各自实现 IsConditionOK, SaveT, LoadT

public class zEncourage_GainMoney : zEncourageReward
{
    /// <summary>
    /// Index of the 120-second bucket of accumulated online time last seen by TakeEffect; for
    /// example acc_online_time 250 gives bucket 2. It is not saved, so after a reload it starts
    /// again at 0.
    /// </summary>
    private int trigger_acc_time_idx = 0;

    public zEncourage_GainMoney():base()
    {
        mType = ENCOURAGE_TYPE.GAIN_MONEY;
        // At most 20 grants per day, with a 90-second cooldown that IsConditionOK also compares
        // directly against mLastTakeEffectTime.
        mMaxCountToday = 20;
        mAlreadyCountToday = 0;
        mLastTakeEffectTime = 0;

        cfg_CDDuration = 90;
    }

    /// <summary>
    /// Stamping the current time here makes the direct 90-second check in IsConditionOK refuse
    /// coins for the first 90 seconds after init.
    /// </summary>
    public override void OnInit()
    {
        // 秒数
        mLastTakeEffectTime = zTimeUtil.GetNowUtcTime();
    }

    public override void LoadT(JsonData fromJsonData)
    {
        base.LoadT(fromJsonData);

        // A missing key gives 0; CheckCrossDay runs after the count is read so it sees the
        // restored value.
        mAlreadyCountToday = zUtils.ReadJsonInt(fromJsonData, "already_cnt", 0);

        CheckCrossDay();
    }

    public override void SaveT(JsonData toJsonData)
    {
        base.SaveT(toJsonData);

        toJsonData["already_cnt"] = mAlreadyCountToday;
    }

    public override bool TakeEffect()
    {
        // Only the daily cap and cooldown are checked here, not the upgrade checks of
        // IsConditionOK, so a direct call can grant coins even when upgrades are affordable.
        if (mAlreadyCountToday >= mMaxCountToday)
            return false;

        if (IsInCD())
            return false;

        base.TakeEffect();

        // The reward is the offline income computed for zConfig.fix_encourage_coin_time, truncated
        // to long.
        long reward = (long)zUserData.Instance.Offline_GetCalcMoneyWithTime(zConfig.fix_encourage_coin_time);
        zUserData.Instance.AddMoney(reward);
        
        zSDKManager.SendEvent(SDKDataEvents.gain_coin, new System.Collections.Generic.Dictionary<string, object>(){
            { "num", reward },
            { "type", "encourage" },
        });

        zSDKManager.SendEvent(SDKDataEvents.ad_gain_coin, new System.Collections.Generic.Dictionary<string, object>(){
            { "num", reward },
        });

        zUIMan.Instance().FlashTip(String.Format(zData.GetString(700), reward));

        // Syncing the bucket here lets the bucket shortcut in IsConditionOK fire only once per new
        // 120-second bucket.
        int idx = (int)(zUserData.Instance.acc_online_time / 120);
        if (idx != trigger_acc_time_idx)
        {
            trigger_acc_time_idx = idx;
        }
        return true;
    }

    public override bool IsConditionOK()
    {
        if (mAlreadyCountToday >= mMaxCountToday)
            return false;

        if (IsInCD())
            return false;

        // Elapsed seconds must be greater than cfg_CDDuration; exactly 90 seconds still refuses.
        if ((zTimeUtil.GetNowUtcTime() - mLastTakeEffectTime) <= cfg_CDDuration)
            return false;

        // When a new online-time bucket has begun, coins are offered without checking upgrade
        // costs.
        if (((int)(zUserData.Instance.acc_online_time / 120) != trigger_acc_time_idx))
        {
            return true;
        }

        // Coins are offered only when the player is stuck: any affordable upgrade returns false at
        // once, and any item that is locked or not maxed clears this flag.
        bool is_all_max_lv = true;
        long have_money = zUserData.Instance.money;

        // 主角色的等级
        int host_lv = zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BODY];
        long need_money4next;
        // A false result means a next level exists. For example, with 500 money the method returns
        // false when the next level costs 300, and the scan continues when it costs 800.
        if (zUserData.Instance.GetExpAndCostToNext(host_lv, out var _, out need_money4next) == false)
        {   // 还能升级
            is_all_max_lv = false;
            if (have_money >= need_money4next)
            {   // 钱够用
                return false;
            }
        }

        // 镰刀的等级
        int blade_lv = zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BLADE];
        if (zUserData.Instance.GetBladeNextCost(blade_lv, out var next_cost) == false)
        {   // 还能升级
            is_all_max_lv = false;
            if (have_money >= next_cost)
            {   // 钱够用
                return false;
            }
        }

        // 车轮的等级
        int wheel_lv = zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.WHEEL];
        if (zUserData.Instance.GetWheelNextCost(wheel_lv, out var next_cost_wheel) == false)
        {   // 还能升级
            is_all_max_lv = false;
            if (have_money >= next_cost_wheel)
            {   // 钱够用
                return false;
            }
        }

        // Farm ids shown to the player are 1-based, so loop index 0 maps to farm 1.
        for (int farm_id = 0; farm_id < zConfig.fix_farm_count; ++farm_id)
        {
            int view_farm_id = farm_id + 1;

            // 解锁了才检查
            var farm = zUserData.Instance.GetFarmData(view_farm_id);
            // A locked farm counts as not maxed, but none of its upgrade costs are checked.
            if (farm.unlocked == 0)
            {   // 没解锁
                is_all_max_lv = false;
                continue;
            }

            // 田地的自动收割的等级, 
            int max_auto_num = zUserData.Instance.GetMaxAutoReaperNum(view_farm_id);
            for (int idx_auto_reaper = 0; idx_auto_reaper < max_auto_num; ++idx_auto_reaper)
            {
                // Level 0 means the reaper is not owned: it counts as not maxed, but no cost is
                // compared.
                if (farm.autos[idx_auto_reaper].lv > 0)
                {
                    if (zUserData.Instance.GetAutoReaperSpeedEx(view_farm_id, farm.autos[idx_auto_reaper].lv, out var _, out var need_cost) == false)
                    {   // 可以继续升下一级
                        is_all_max_lv = false;
                        if (have_money >= need_cost)
                        {   // 钱够用
                            return false;
                        }
                    }
                }
                else
                {
                    is_all_max_lv = false;
                }
            }

            // 校准器的等级
            if (zUserData.Instance.GetPackagePriceAndLvUpCost(view_farm_id, out var lv_up_cost, out var _) == false)
            {
                is_all_max_lv = false;
                if (have_money >= lv_up_cost)
                {   // 钱够用
                    return false;
                }
            }

            // 货运的等级
            for (int idx_transporter = 0; idx_transporter < zConfig.fix_transporter_count; ++idx_transporter)
            {
                var transporter = farm.transporters[idx_transporter];
                // Each transporter has three upgrade paths (capacity, load, CD). Each path is
                // queried with transporter.cap_lv, and cost_once is reused for all three.
                if (zUserData.Instance.GetTransporterLevelUpCost_Cap(transporter.cap_lv, view_farm_id, out var cost_once) == false)
                {
                    is_all_max_lv = false;
                    if (have_money >= cost_once)
                    {   // 钱够用
                        return false;
                    }
                }
                if (zUserData.Instance.GetTransporterLevelUpCost_Load(transporter.cap_lv, view_farm_id, out cost_once) == false)
                {
                    is_all_max_lv = false;
                    if (have_money >= cost_once)
                    {   // 钱够用
                        return false;
                    }
                }
                if (zUserData.Instance.GetTransporterLevelUpCost_CD(transporter.cap_lv, view_farm_id, out cost_once) == false)
                {
                    is_all_max_lv = false;
                    if (have_money >= cost_once)
                    {   // 钱够用
                        return false;
                    }
                }
            }
        }

        // With everything maxed there is nothing to buy, so coins are not offered.
        if(is_all_max_lv == true)
        {   // 当全部升到最大等级
            return false;
        }

        // Reached only when something can still be upgraded but no upgrade is affordable.
        return true;
    }
}

public class zEncourage_DoublePrice:zEncourageReward
{
    /// <summary>
    /// UTC seconds when the doubled price ends; it is saved under "end_time" so an active effect
    /// survives a reload.
    /// </summary>
    private double mEffectEndTime = 0;     // 只需要关注结束的时间就够用, 因为现在是固定效果

    /// <summary>
    /// 10 * 60 = 600 seconds per use.
    /// </summary>
    private double cfg_EffectDuration = 10 * 60;       // 持续 10 mins
    
    public zEncourage_DoublePrice()
    {
        mType = ENCOURAGE_TYPE.GAIN_MONEY;
        mMaxCountToday = 30;
        mAlreadyCountToday = 0;
        mLastTakeEffectTime = 0;
        mEffectEndTime = 0;

        // Cooldown is 0; the end time alone limits the effect.
        cfg_CDDuration = 0;     // 用的时候自己按时间来
    }

    public override void LoadT(JsonData fromJsonData)
    {
        base.LoadT(fromJsonData);

        mAlreadyCountToday = zUtils.ReadJsonInt(fromJsonData, "already_cnt", 0);
        CheckCrossDay();
        // The end time is read after CheckCrossDay, so the day check only affects the count.
        mEffectEndTime = zUtils.ReadJsonDouble(fromJsonData, "end_time", 0);
    }

    public override void SaveT(JsonData toJsonData)
    {
        base.SaveT(toJsonData);

        toJsonData["already_cnt"] = mAlreadyCountToday;
        toJsonData["end_time"] = mEffectEndTime;
    }

    // 特殊接口, 不占用每日 cnt
    public bool TakeEffectWithoutCost(double duration)
    {
        mLastTakeEffectTime = zTimeUtil.GetNowUtcTime();
        var nowTime = zTimeUtil.GetNowUtcTime();
        // Skips the daily cap and base.TakeEffect, but extends the end time the same way: now 1000
        // with end 1300 and duration 600 gives 1900, while an expired end of 800 gives 1600.
        mEffectEndTime = Math.Max(nowTime, mEffectEndTime) + duration;
        zUIMan.Instance().FlashTip(zData.GetString(701));

        return true;
    }

    public override bool TakeEffect()
    {
        if (mAlreadyCountToday >= mMaxCountToday)
            return false;

        base.TakeEffect();

        // 已经自动判断了 < now 则为 now
        var nowTime = zTimeUtil.GetNowUtcTime();
        // Stacks onto an unexpired effect; otherwise the effect starts from now, giving 600
        // seconds.
        mEffectEndTime = Math.Max(nowTime, mEffectEndTime) + cfg_EffectDuration;
        zUIMan.Instance().FlashTip(zData.GetString(701));

        zSDKManager.SendEvent(SDKDataEvents.ad_double_price);
        return true;
    }

    public override bool IsConditionOK()
    {
        // Only the daily cap is checked, so the reward can be offered and stacked while an effect
        // is still running.
        if (mAlreadyCountToday >= mMaxCountToday)
            return false;

        return true;
    }

    public override bool IsInEffect()
    {
        // Strictly less than the end time, so the effect is off at the exact end second.
        return zTimeUtil.GetNowUtcTime() < mEffectEndTime;
    }

    public double GetEndTime()
    {
        return mEffectEndTime;
    }
}

public class zEncourage_ReapAll:zEncourageReward
{
    private int trigger_acc_time_idx = 0;

    public zEncourage_ReapAll():base()
    {
        mType = ENCOURAGE_TYPE.REAP_ALL;
        // At most 10 uses per day, with a 135-second cooldown.
        mMaxCountToday = 10;
        mAlreadyCountToday = 0;
        mLastTakeEffectTime = 0;

        cfg_CDDuration = 135;
    }

    public override void LoadT(JsonData fromJsonData)
    {
        base.LoadT(fromJsonData);

        mAlreadyCountToday = zUtils.ReadJsonInt(fromJsonData, "already_cnt", 0);

        CheckCrossDay();
    }

    public override void SaveT(JsonData toJsonData)
    {
        base.SaveT(toJsonData);

        toJsonData["already_cnt"] = mAlreadyCountToday;
    }

    int GetTargetFarmId()
    {
        return 0;
    }

    public override bool TakeEffect()
    {
        // IsConditionOK already requires a shown farm and checks the cooldown and the daily cap.
        if (IsConditionOK() == false)
            return false;

        // The farm id is read before base.TakeEffect runs.
        int farm_id = zGameLogic.Instance().GetCurFarmID();
        base.TakeEffect();

        if (farm_id <= 0)
        {   // 当前是没有显示田地的
            zUIMan.Instance().FlashTip(zData.GetString(520));
        }

        zFarmLand farmLand = zGameLogic.Instance().GetFarm();
        // Unity's bool conversion is false for a null or destroyed zFarmLand, so the effect plays
        // only on a live farm view.
        if (farmLand)
        {
            farmLand.PlayReapAllEffectOnce();
        }
        return true;
    }

    public override bool IsConditionOK()
    {
        // Checks run in this order: cooldown, daily cap, then whether a farm is on screen; the
        // first failure returns false.
        if (IsInCD())
            return false;

        if (mAlreadyCountToday >= mMaxCountToday)
            return false;

        if (zGameLogic.Instance().GetCurFarmID() <= 0)
        {   // 当前没在显示农田
            return false;
        }

        return true;
    }
}

public class zEncourage_AutoSpeedUp : zEncourageReward
{
    private double mEffectEndTime = 0;     // 只需要关注结束的时间就够用, 因为现在是固定效果
    private int trigger_acc_time_idx = 0;

    int m_FarmIDForChallenge;

    public zEncourage_AutoSpeedUp():base()
    {
        mType = ENCOURAGE_TYPE.AUTO_SPEED_UP;
        // The daily cap is 0 but no method in this class checks it, and already_cnt is not saved;
        // the cooldown is 180 seconds.
        mMaxCountToday = 0;
        mAlreadyCountToday = 0;
        mLastTakeEffectTime = 0;
        mEffectEndTime = 0;

        cfg_CDDuration = 180;
    }

    public override void LoadT(JsonData fromJsonData)
    {
        base.LoadT(fromJsonData);

        mEffectEndTime = zUtils.ReadJsonDouble(fromJsonData, "end_time", 0);
    }

    public override void SaveT(JsonData toJsonData)
    {
        base.SaveT(toJsonData);

        toJsonData["end_time"] = mEffectEndTime;
    }

    public double GetEndTime()
    {
        return mEffectEndTime;
    }

    int GetTargetFarmId()
    {
        return 0;
    }

    public override bool TakeEffect()
    {
        // While a challenge allows it, the cooldown is skipped. Unlike IsConditionOK, an active
        // effect is not checked here, so a direct call stacks onto it.
        if (!ShouldOKForChallenge() &&  IsInCD()) return false;

        base.TakeEffect();

        // 已经自动判断了 < now 则为 now
        var nowTime = zTimeUtil.GetNowUtcTime();
        // Same stacking rule as the double price: max(now, end) plus
        // zConfig.fix_encourage_auto_speedup_effect_time.
        mEffectEndTime = Math.Max(nowTime, mEffectEndTime) + zConfig.fix_encourage_auto_speedup_effect_time;      // 暂定 2 mins
        zUIMan.Instance().FlashTip(string.Format(zData.GetString(702)));

        zSDKManager.SendEvent(SDKDataEvents.ad_speedup);
        return true;
    }

    /// <summary>
    /// True only while a challenge is in progress and the last activation happened before that
    /// challenge started. Once mLastTakeEffectTime reaches challenge_last_start_time, it returns
    /// false.
    /// </summary>
    bool ShouldOKForChallenge()
    {
        // challenge 未开始, 且在 challenge 开始时间之后第一次触发
        if ((zUserData.Instance.GetChallengeState() == zUserData.CHALLENGE_STATE.IN_PROCESS)
            && mLastTakeEffectTime < zUserData.Instance.challenge_last_start_time
        )
        {
            return true;
        }

        return false;
    }

    public override bool IsConditionOK()
    {
        // The challenge case overrides both the cooldown and the already-active check.
        if (ShouldOKForChallenge()) return true;

        if (IsInCD())
            return false;

        if (IsInEffect())
            return false;

        return true;
    }

    public override bool IsInEffect()
    {
        return zTimeUtil.GetNowUtcTime() < mEffectEndTime;
    }
}

public class zEncourage_FillTrans : zEncourageReward
{
    private int trigger_acc_time_idx = 0;
    int farm_id_20_percent_box;

    public zEncourage_FillTrans():base()
    {
        mType = ENCOURAGE_TYPE.FILL_TRANS;
        // No daily cap is used or saved; the cooldown is 220 seconds.
        mMaxCountToday = 0;
        mAlreadyCountToday = 0;
        mLastTakeEffectTime = 0;

        cfg_CDDuration = 220;

    }
    public override void LoadT(JsonData fromJsonData)
    {
        base.LoadT(fromJsonData);
    }

    public override void SaveT(JsonData toJsonData)
    {
        base.SaveT(toJsonData);
    }

    public override bool TakeEffectDebug()
    {
        // Fills from transporter 0 without checking IsConditionOK.
        return RealTakeEffect(0);
    }

    // NOTICE: 同样的代码在 TRANSPORTOR.TransLoaded
    private bool RealTakeEffect(int startIdx)
    {
        base.TakeEffect();

        var nowTime = zTimeUtil.GetNowUtcTime();

        int onlyCurrentFarmadded = 0;
        long totalIncMoney = 0;

        int farm_id = zGameLogic.Instance().GetCurFarmID();
        for (int farm_idx = 0; farm_idx < zConfig.fix_farm_count; ++farm_idx)
        {
            int view_farmid = farm_idx + 1;

            var farm = zUserData.Instance.GetFarmData(view_farmid);
            if (farm.unlocked <= 0) continue;

            // const 价格，为卸货的判断是否要增加金币用的
            long single_price;
            long unused_update_price;
            // The second out value is the per-box sale price used for the money; the upgrade cost
            // is ignored.
            zUserData.Instance.GetPackagePriceAndLvUpCost(view_farmid, out unused_update_price, out single_price);

            // 得到默认容量
            for (int idx = startIdx; idx < farm.transporters.Length; ++idx)
            {
                // Recomputed for each transporter because cur_storage drops as boxes are moved;
                // integer division ignores a partial box, so storage 250 at 100 per box gives 2.
                int box_cnt = (int)(farm.cur_storage / farm.Plant2Box());
                if (box_cnt <= 0) break;      // 已经卸完了

                var transporter = farm.transporters[idx];
                int default_cap = zUserData.Instance.GetTransporterCap(view_farmid, idx);
                // A transporter in any other state keeps target_cap equal to default_cap, so it
                // gets nothing. A transporter in CD or mid-loading is topped up from its current
                // load.
                int target_cap = default_cap;   // 给满
                bool not_cd_yet = false;
                if (transporter.cur_state == zUserData.TRANSPORTOR.TRANSPORTER_STATE.CD)
                {
                    target_cap = transporter.box_loaded_cnt;
                }
                else if (transporter.cur_state == zUserData.TRANSPORTOR.TRANSPORTER_STATE.FETCHING_BOX
                    || transporter.cur_state == zUserData.TRANSPORTOR.TRANSPORTER_STATE.PUT_BOX_IN_TRUCK)
                {   // 正在装车
                    target_cap = transporter.box_loaded_cnt;
                    not_cd_yet = true;
                }

                if (target_cap < default_cap)
                {
                    if (not_cd_yet)
                    {   // 这里是不可能小于 0的
                        // A transporter caught mid-loading is taken out of the farm's
                        // loading_box_cnt before it departs.
                        farm.loading_box_cnt--;
                    }

                    // 需要补充的数量 vs 有多少箱子
                    var add_cnt = Mathf.Min(box_cnt, default_cap - target_cap);
                    farm.cur_storage -= add_cnt * farm.Plant2Box();
                    transporter.box_loaded_cnt += add_cnt;
                    Debug.Log(string.Format("- ENCOURAGE - farm{0},add:{1} box(es)", view_farmid, add_cnt));

                    // 增加金币, 这里的逻辑其实不需要分函数，只是方便脑子分析逻辑
                    if (farm_id == view_farmid)
                    {
                        onlyCurrentFarmadded += add_cnt;
                    }
                    // Money for every farm is summed and added once after the loop, not only for
                    // the shown farm.
                    totalIncMoney += add_cnt * single_price;


                    // Restarts departure timing from now. Only the shown farm gets the leave
                    // callback and event, because its transporters are on screen.
                    transporter.LeaveAndEnterCD(nowTime);    // 应该刷新出发计时
                    if (farm_id == view_farmid)
                    {
                        zUserData.Instance.OnTransporterLeave(idx);
                        zEventManager.Instance.RaiseEvent(zEventManager.transporter_leave, null);
                    }
                }
            }
        }

        if (totalIncMoney > 0)
        {   // 应付赚钱奖励
            zUserData.Instance.AddMoney(totalIncMoney);
            zSDKManager.SendEvent(SDKDataEvents.gain_coin, new System.Collections.Generic.Dictionary<string, object>(){
                { "num", totalIncMoney },
                { "type", "encourage" },
            });

            Debug.Log(string.Format("FillTrans AddMoney: {0}", totalIncMoney));

        }   // done! 应付赚钱奖励

        if (onlyCurrentFarmadded > 0)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("count", onlyCurrentFarmadded);
            // The event carries only the boxes added to the shown farm.
            zEventManager.Instance.RaiseEvent(zEventManager.encourage_take_effect_fillTrans, param);
        }
        // 强制条件时可能会触发这个逻辑
        mForceConditionOKEndTime = 0;
        zUIMan.Instance().FlashTip(string.Format(zData.GetString(703)));

        zSDKManager.SendEvent(SDKDataEvents.ad_fill_transporter);

        return true;
    }

    public override bool TakeEffect()
    {
        if(!IsConditionOK())
            return false;

        return RealTakeEffect(0);
    }

    private bool isCurrentFarmNeedFillTrans()
    {
        var shownFarm = zGameLogic.Instance().GetFarm();
        // No farm on screen means no fill is needed.
        if (shownFarm == null) return false;// no update for no Farm instance

        for (int idx = 0; idx < zConfig.fix_farm_count; ++idx)
        {
            int boxCnt = zUserData.Instance.GetFarmData(shownFarm.FarmID).GetBoxCnt();
            int maxCap = zConfig.fix_max_box_in_farm;
            // The float cast avoids integer division. With a maximum of 50 boxes, 5 boxes gives
            // 0.1 and triggers, while 4 boxes gives 0.08 and does not.
            if ((float)boxCnt / maxCap >= 0.1f)
                return true;
        }

        return false;
    }

    // zEncourage_FillTrans.IsConditionOK
    public override bool IsConditionOK()
    {
        // Checks run in this order: open forced window, then box ratio, then cooldown. A shown
        // farm at or above 10% of the box maximum bypasses the cooldown.
        if (IsInForceConditionOKTime())
        {   // 强制检测响应时间内, 不管条件如何都认为是有效的
            return true;
        }

        if (isCurrentFarmNeedFillTrans())
        {   // 在这里开始逻辑上的强制模式
            double curTime = zTimeUtil.GetNowUtcTime();
            // Opens the forced window for fix_encourage_auto_cancel_duration seconds; it stays
            // open until it expires or a fill clears it.
            mForceConditionOKEndTime = curTime + fix_encourage_auto_cancel_duration;
            return true;
        }

        if (IsInCD())
            return false;

        return true;
    }
}

public class zEncourage_RecallTrans : zEncourageReward
{
    public zEncourage_RecallTrans():base()
    {
        mType = ENCOURAGE_TYPE.RECALL_TRANS;
        mMaxCountToday = 0;
        mAlreadyCountToday = 0;
        mLastTakeEffectTime = 0;

        // No daily cap is used or saved; the cooldown is 255 seconds.
        cfg_CDDuration = 255;
    }
    public override void LoadT(JsonData fromJsonData)
    {
        base.LoadT(fromJsonData);
    }

    public override void SaveT(JsonData toJsonData)
    {
        base.SaveT(toJsonData);
    }

    // NOTICE: 同样的代码在 zTransporterComp.CalcProgress
    public override bool TakeEffect()
    {
        if (!IsConditionOK())
            return false;

        base.TakeEffect();

        int farm_id = zGameLogic.Instance().GetCurFarmID();
        for (int farm_idx = 0; farm_idx < zConfig.fix_farm_count; ++farm_idx)
        {
            int view_farmid = farm_idx + 1;

            var farm = zUserData.Instance.GetFarmData(view_farmid);
            if (farm.unlocked <= 0) continue;

            for (int idx = 0; idx < zConfig.fix_transporter_count; ++idx)
            {
                var transporter = farm.transporters[idx];
                // Only transporters in CD (already departed) are recalled. Their load is cleared
                // before TransReturn so they return empty and load again.
                if (transporter.cur_state == zUserData.TRANSPORTOR.TRANSPORTER_STATE.CD)
                {
                    transporter.box_loaded_cnt = 0;      // 需要清空重装载
                    transporter.TransReturn();

                    // 修改当前的状态
                    if (farm_id == view_farmid)
                    {
                        // Only the shown farm gets the return callback and event.
                        zUserData.Instance.OnTransporterReturn(idx);
                        zEventManager.Instance.RaiseEvent(zEventManager.transporter_return, null);
                    }
                }
            }
        }

        // 强制条件时可能会触发这个逻辑
        mForceConditionOKEndTime = 0;
        zUIMan.Instance().FlashTip(string.Format(zData.GetString(704)));

        zSDKManager.SendEvent(SDKDataEvents.ad_recall_transporter);
        return true;
    }

    // 和 FillTrans 内部函数重复度很高
    private bool isCurrentFarmNeedRecall()
    {
        var shownFarm = zGameLogic.Instance().GetFarm();
        if (shownFarm == null) return false;// no update for no Farm instance

        for (int idx = 0; idx < zConfig.fix_farm_count; ++idx)
        {
            var farmData = zUserData.Instance.GetFarmData(shownFarm.FarmID);
            int boxCnt = farmData.GetBoxCnt();
            int maxCap = zConfig.fix_max_box_in_farm;
            // A recall is needed only when the shown farm holds at least 10% of the box maximum
            // and at least one of its transporters is in CD.
            if ((float)boxCnt / maxCap >= 0.1f)
            {
                for (int transindex = 0; transindex < farmData.transporters.Length; transindex++)
                {
                    if (farmData.transporters[transindex].cur_state == zUserData.TRANSPORTOR.TRANSPORTER_STATE.CD)
                        return true;
                }
            }
        }

        return false;
    }

    // zEncourage_RecallTrans.IsConditionOK
    public override bool IsConditionOK()
    {
        // Same order as the fill reward: forced window, then recall need (which opens the window),
        // then cooldown.
        if (IsInForceConditionOKTime())
        {   // 强制检测响应时间内, 不管条件如何都认为是有效的
            return true;
        }

        if (isCurrentFarmNeedRecall())
        {   // 在这里开始逻辑上的强制模式
            double curTime = zTimeUtil.GetNowUtcTime();
            mForceConditionOKEndTime = curTime + fix_encourage_auto_cancel_duration;
            return true;
        }

        if (IsInCD())
            return false;

        return true;
    }
}
