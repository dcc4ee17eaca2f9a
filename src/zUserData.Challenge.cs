/*
 * Runs a timed challenge that asks for given amounts of progress on two farms. AttendChallenge
 * stores the farms, targets and reward and stamps the start time, and AddChallenge adds progress
 * for either farm. GetChallengeState derives the state from the start time, the last end time, the
 * next ready time and the counters. A challenge ends through FetchChallengeReward,
 * CancelChallenge, or TickChallenge when it times out with its targets unmet. Each of these calls
 * RecordEndTime, whose cooldown decides when the next challenge opens, and clears the data, so a
 * nonzero reward keeps meaning that a challenge was accepted.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public partial class zUserData
{
	/// <summary>
	/// Cooldowns in seconds after a finish and after a cancel or failure; RecordEndTime adds them
	/// to the end time.
	/// </summary>
	public double cfg_Challenge_cd_time_finish = 1800;
	public double cfg_Challenge_cd_time_cancel = 60;
	
	/// <summary>
	/// Length of a challenge in seconds, counted from challenge_last_start_time.
	/// </summary>
	public double cfg_Challenge_process_duration = zConfig.fix_challenge_duration;
	
	public double challenge_last_start_time;
	/// <summary>
	/// Only RecordEndTime writes this. GetChallengeState compares it with the start time to tell
	/// whether a challenge is running.
	/// </summary>
	double challenge_last_end_time_real;
	public double challenge_last_end_time { get { return challenge_last_end_time_real; } }
	public double challenge_next_ready_time;
	public long challenge_reward_coin;
	public long challenge_reward_diamond;
	public int challenge_farm1;
	public int challenge_need1;
	public int challenge_cur1;
	

	public int challenge_farm2;
	public int challenge_need2;
	public int challenge_cur2;
	
	/// <summary>
	/// GetChallengeState never returns INVALID, so the first tick always sees a change and raises
	/// challenge_changed once.
	/// </summary>
	CHALLENGE_STATE m_lastTickState = CHALLENGE_STATE.INVALID;
	public int GetChallengeGainDiamond()
	{
		return 2;
	}

	/// <summary>
	/// Checks neither IsChallengeCanAccept nor the cooldown. A start time later than the last end
	/// time is what makes GetChallengeState treat the challenge as running.
	/// </summary>
	public void AttendChallenge(int farm1, int farm2, int target1, int target2, long coin, int diamond)
	{
		double cur = zTimeUtil.GetNowUtcTime();
		challenge_farm1 = farm1;
		challenge_farm2 = farm2;
		challenge_cur1 = 0;
		challenge_cur2 = 0;
		challenge_need1 = target1;
		challenge_need2 = target2;
		challenge_reward_coin = coin;
		challenge_reward_diamond = diamond;
		challenge_last_start_time = cur;

        zSDKManager.SendEvent(SDKDataEvents.challenge_begin, null);
        zEventManager.Instance.RaiseEvent(zEventManager.challenge_prgs_changed, null);
	}
	
    private void ClearChallengeData()
    {
        challenge_reward_coin = 0;
        challenge_reward_diamond = 0;
        challenge_farm1 = 0;
        challenge_farm2 = 0;
        challenge_cur1 = 0;
        challenge_cur2 = 0;
        challenge_need1 = 0;
        challenge_need2 = 0;
    }

	/// <summary>
	/// Pays the stored reward and starts the finish cooldown from now. ClearChallengeData then
	/// zeroes the reward, so IsTimeUpAndCanGetReward returns false afterwards.
	/// </summary>
	public void FetchChallengeReward()
	{
		double cur = zTimeUtil.GetNowUtcTime();
		AddMoney(challenge_reward_coin);
        zSDKManager.SendEvent(SDKDataEvents.gain_coin, new Dictionary<string, object>() { { "num", challenge_reward_coin }, { "type", "challenge" } });
        AddDiamond(challenge_reward_diamond);
        zSDKManager.SendEvent(SDKDataEvents.gain_diamond, new Dictionary<string, object>() { { "num", challenge_reward_diamond }, { "type", "challenge" } });
        RecordEndTime(cur, cfg_Challenge_cd_time_finish);
        ClearChallengeData();
        zUIMan.Instance().FlashTip(zData.GetString(630));
        zEventManager.Instance.RaiseEvent(zEventManager.just_completed_challenge, null);
        zSDKManager.SendEvent(SDKDataEvents.challenge_succ, null);
	}
	/// <summary>
	/// Applies the shorter cancel cooldown and, unlike the other endings, raises no event here; the
	/// change is reported by the next TickChallenge.
	/// </summary>
	public void CancelChallenge()
	{
		double cur = zTimeUtil.GetNowUtcTime();
        ClearChallengeData();
        RecordEndTime(cur, cfg_Challenge_cd_time_cancel);
        zSDKManager.SendEvent(SDKDataEvents.challenge_cancel, null);
        
	}
	/// <summary>
	/// Example: ending at time 1000 with the 1800-second finish cooldown makes the next challenge
	/// ready at 2800.
	/// </summary>
	public void RecordEndTime(double endTime, double nextReadyCD)
	{
		challenge_last_end_time_real = endTime;
		challenge_next_ready_time = endTime + nextReadyCD;
	}

	private void TickChallenge()
	{
		double cur = zTimeUtil.GetNowUtcTime();
		CHALLENGE_STATE state = GetChallengeState();
        if (state != CHALLENGE_STATE.CAN_ATTEND)
        {
            // check if we should clear challenge
            if (state == CHALLENGE_STATE.TIMEUP_AND_FAILED)
            {
                // clear
                zUIMan.Instance().ShowUIExQueue("ui/prefabs/ui_challenge_tip", () =>
                {
                    zUIMan.Instance().ShowUIEx("ui/prefabs/ui_challenge_tip", new zUIMan.UILoadedCallback((ui_base ui) =>
                    {
                        (ui as ui_challenge_tip).SetUsage(ui_challenge_tip.USAGE.FAIL);
                    }));
                });
                zSDKManager.SendEvent(SDKDataEvents.challenge_fail, null);
                // A failure records the end at start plus duration, not at the current time, so
                // the cooldown counts from the deadline.
                RecordEndTime(challenge_last_start_time + cfg_Challenge_process_duration, cfg_Challenge_cd_time_cancel);
                ClearChallengeData();
            }
            else if (challenge_reward_coin > 0 || challenge_reward_diamond > 0)
            {// only need check when challenge attendered
                // A result is checked only when a reward exists, meaning a challenge was accepted.
                // The cleared data makes TIMEUP_AND_FAILED a one-time state.
                if (cur > challenge_last_start_time + cfg_Challenge_process_duration)
                {
                    if (challenge_cur1 < challenge_need1 || challenge_cur2 < challenge_need2)
                    {
                        string path = "ui/prefabs/ui_challenge_tip";
                        zUIMan.Instance().ShowUIExQueue(path, () =>
                        {
                            zUIMan.Instance().ShowUIEx(path, new zUIMan.UILoadedCallback((ui_base ui) =>
                            {
                                (ui as ui_challenge_tip).SetUsage(ui_challenge_tip.USAGE.FAIL);
                            }));
                        });
                        zSDKManager.SendEvent(SDKDataEvents.challenge_fail, null);
                        RecordEndTime(challenge_last_start_time + cfg_Challenge_process_duration, cfg_Challenge_cd_time_cancel);
                        ClearChallengeData();
                    }
                }
            }
        }
        // This compares the state read at the top of the tick, so a failure cleared during this
        // tick shows up as a change only on the next tick.
        if (state != m_lastTickState)
        {
            m_lastTickState = state;
            zEventManager.Instance.RaiseEvent(zEventManager.challenge_changed, null);
        }
	}
	/// <summary>
	/// GetChallengeState derives these values; they are never stored, and INVALID only seeds
	/// m_lastTickState.
	/// </summary>
	public enum CHALLENGE_STATE
	{
		INVALID = -2,
		LOCKED = -1,
		IN_PROCESS = 0,
		IN_PROCESS_CAN_GETREWARD = 1,
		TIMEUP_AND_CAN_GETREWARD = 2,
		TIMEUP_AND_FAILED = 3,
		CAN_ATTEND = 4,
        WAIT_FOR_START = 5,
	}

	public CHALLENGE_STATE GetChallengeState()
	{
		if(!IsChallengeUnlocked())
		{
			return CHALLENGE_STATE.LOCKED;
		}
		double cur = zTimeUtil.GetNowUtcTime();
        // A challenge is running while its start time is after the last end time.
        if (challenge_last_end_time < challenge_last_start_time)
		{
			// challenge not end
            if (cur < challenge_last_start_time + cfg_Challenge_process_duration)
            {
                // A target of 0 counts as met at once.
                if (challenge_cur1 >= challenge_need1 && challenge_cur2 >= challenge_need2)
                {
                    return CHALLENGE_STATE.IN_PROCESS_CAN_GETREWARD;
                }
                return CHALLENGE_STATE.IN_PROCESS;
            }
            else
            {
                if (challenge_cur1 >= challenge_need1 && challenge_cur2 >= challenge_need2)
                {
                    return CHALLENGE_STATE.TIMEUP_AND_CAN_GETREWARD;
                }
                return CHALLENGE_STATE.TIMEUP_AND_FAILED;
            }
		}
        // With no challenge running, the cooldown set by RecordEndTime decides; a ready time still
        // at its default 0 opens at once.
        if (cur > GetNextChallengeOpenTime())
        {
            return CHALLENGE_STATE.CAN_ATTEND;
        }
        return CHALLENGE_STATE.WAIT_FOR_START;
	}

	public bool GetChallengeFarm(out int farm1, out int farm2)
	{
		farm1 = 0;
		farm2 = 0;
		int nCount = 0;
		// Searches from the highest farm down and picks the first two unlocked farms that own an
		// auto reaper.
		for(int i = zConfig.fix_farm_count - 1;i>=0;--i)
		{
			int farmId = i + 1;
			FarmData fd = GetFarmData(farmId);
			if(fd.unlocked != 0)
			{
				// only count unlocked two farms
				for(int j = 0;j<fd.autos.Length;++j)
				{
					if(fd.autos[j].lv>0)
					{
						// this farm  qualified
						if(farm1 == 0)
						{
							// Because the search runs downward, farm1 always gets the higher farm
							// id and farm2 the lower.
							farm1 = farmId;
						}
						else
						{
							farm2 = farmId;
						}
						++nCount;
						break;
					}
				}
				if(nCount>=2)
				{
					return true;
				}
			}
		}
		return false;
	}

    /// <summary>
    /// If both slots hold the same farm id, both counters grow. After ClearChallengeData both slots
    /// are 0, and the farm ids used in this class start at 1, so no real farm matches.
    /// </summary>
    public void AddChallenge(int farmId, int number)
    {
        bool found = false;
        if (farmId == challenge_farm1)
        {
            challenge_cur1 += number;
            found = true;
        }
        if (farmId == challenge_farm2)
        {
            challenge_cur2 += number;
            found = true;
        }
        if (found)
        {
            zEventManager.Instance.RaiseEvent(zEventManager.challenge_prgs_changed, null);
        }
    }
    //---------------------------
    public bool IsChallengeUnlocked()
    {
		// The debug flag skips every requirement, including the need for two farms with auto
		// reapers.
		if(zConfig.debug_skip_guide)
		{
			return true;
		}
        if (!IsGuideFinished())
        {
            return false;
        }
        if (host_part_level[(int)SKIN_TYPE.BODY] < zConfig.challenge_unlock_min_lv)
        {
            return false;
        }
		int f1, f2;
		if(!GetChallengeFarm(out f1, out f2))
		{
			return false;
		}
        return true;
    }

    public bool IsTimeUpAndCanGetReward()
    {
        double cur = zTimeUtil.GetNowUtcTime();
        if (cur <= challenge_last_start_time + cfg_Challenge_process_duration)
        {
            return false;
        }
        if (challenge_cur1 < challenge_need1 ||
			challenge_cur2 < challenge_need2 )
        {
            return false;
        }
        // A reward is required, so after FetchChallengeReward clears it this returns false.
        return challenge_reward_coin > 0 || challenge_reward_diamond > 0;
    }

    public bool IsChallengeCanAccept()
    {
        if (!IsChallengeUnlocked())
        {
            return false;
        }
        // A stored reward means a challenge is still pending, so a new one can be accepted only
        // when both reward values are 0 and the cooldown has passed.
        if (!(challenge_reward_coin == 0 && challenge_reward_diamond == 0))
        {
            return false;
        }
        double cur = zTimeUtil.GetNowUtcTime();
        if (cur < GetNextChallengeOpenTime())
        {
            return false;
        }
        // gotchallenge begin
        return true;
    }

    public double GetNextChallengeOpenTime()
    {
        return challenge_next_ready_time;
    }
}
