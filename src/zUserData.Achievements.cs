/*
 * Tracks tiered achievements built from a JSON config. _PrepareAchievementCfg groups every
 * EXP_ACHIEVEMENT row by its "index" type into one AchievementData, whose steps list holds the row
 * ids, and stores both config tables in statics that every AchievementData method reads. Each
 * achievement keeps only a count of claimed steps. Progress is computed live from farm and reaper
 * state and compared with the step targets. LoadAchievement prepares the config before it applies
 * saved counts, and SaveAchievement writes them back under keys made of "a" plus the type number.
 * DoFinishAchievement claims one step and refreshes the red-spot set kept by
 * CheckAchievementNotify, while DoReceiveGift pays the separate stage gifts counted by
 * achievement_overall_reward.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

public partial class zUserData
{
	/// <summary>
	/// The numeric values are matched against the config "index" field and used in save keys.
	/// SELL_BOX_FARM1 to SELL_BOX_FARM9 must stay consecutive, because GetProgressValue maps them
	/// to farm ids 1 to 9 by subtracting SELL_BOX_FARM1.
	/// </summary>
	public enum ACHIEVMENT_TYPE
	{
		NOT_SET = 0,
		UNLOCK_FARM = 1,
		REAPER_BODY_LV = 2,
		AUTO_REAPER_CNT = 3,
		SELL_BOX_FARM1 = 4,
		SELL_BOX_FARM2 = 5,
		SELL_BOX_FARM3 = 6,
		SELL_BOX_FARM4 = 7,
		SELL_BOX_FARM5 = 8,
		SELL_BOX_FARM6 = 9,
		SELL_BOX_FARM7 = 10,
		SELL_BOX_FARM8 = 11,
		SELL_BOX_FARM9 = 12,

		SELL_BOX_FARM_BEGIN = SELL_BOX_FARM1,
		SELL_BOX_FARM_END = SELL_BOX_FARM9,
	}
	/// <summary>
	/// Shared by all AchievementData instances and keyed by step id as a string;
	/// _PrepareAchievementCfg sets it.
	/// </summary>
	static JsonData REF_EXP_ACHIEVEMENT = null;
	/// <summary>
	/// Stage gift table that DoReceiveGift reads, keyed by stage number as a string.
	/// </summary>
	static JsonData REF_EXP_STAGE = null;
	System.Collections.Generic.Dictionary<ACHIEVMENT_TYPE, int> mAchievementGatherSum = new System.Collections.Generic.Dictionary<ACHIEVMENT_TYPE, int>();
	public class AchievementData
	{
		public ACHIEVMENT_TYPE mType;
		public List<int> steps = new List<int>();
		/// <summary>
		/// Number of steps already claimed. It is also the index in steps of the next step to
		/// claim, and it equals steps.Count once every step is claimed.
		/// </summary>
		public int GotReward
		{
			set
			{
				m_GotRewardCnt = value;
			}
			get
			{
				return m_GotRewardCnt;
			}
		}

		public AchievementData(ACHIEVMENT_TYPE type)
		{
			mType = type;
		}
		/// <summary>
		/// The current step's "size" is read as a percent, so a size of 80 gives a scale of 0.8.
		/// The ".png" suffix is removed from the icon name before "ui/art/" is put in front of it.
		/// </summary>
		public string GetIconPath(out float scale)
		{
			int curId = GetCurStepId();
			scale = (int)REF_EXP_ACHIEVEMENT[curId.ToString()]["size"]/100.0f;
			string path = REF_EXP_ACHIEVEMENT[curId.ToString()]["icon"].ToString().Replace(".png", "");
			return "ui/art/" + path;
		}
		public string GetName()
		{
			int curId = GetCurStepId();
			return REF_EXP_ACHIEVEMENT[curId.ToString()]["name"].ToString();
		}
		public string GetExplain()
		{
			int curId = GetCurStepId();
			return REF_EXP_ACHIEVEMENT[curId.ToString()]["explain"].ToString();
		}
		public bool CanFinishAndGetReward()
		{
			int step, totalSteps, prgsTotal, maxTotal, maxCur, nStars, nAllStars;
			GetProgress(out step, out totalSteps, out prgsTotal, out maxTotal, out maxCur, out nStars, out nAllStars);
			// An achievement can be claimed while there are steps left and progress has reached
			// the current step's target.
			return step < totalSteps && prgsTotal >= maxCur;
		}
		/// <summary>
		/// Walks every step to find the targets and add up the stars. Example: with targets 5, 10,
		/// 20 and GotReward 1, the results are step 1, maxCur 10 and maxTotal 20, and nStars counts
		/// only step 0's stars. With all three steps claimed, maxCur falls back to 20.
		/// </summary>
		public void GetProgress(out int step, out int totalSteps, out int prgsTotal, out int maxTotal, out int maxCur, out int nStars, out int nAllStars)
		{
			step = GotReward;
			totalSteps = steps.Count;
			maxCur = 1;
			maxTotal = 1;
			nStars = 0;
			nAllStars = 0;
			// This is the live value; it is not capped at any target.
			prgsTotal = GetProgressValue();
			for (int i = 0; i < totalSteps; ++i)
			{
				int achievementId = steps[i];
				JsonData oneCfg = REF_EXP_ACHIEVEMENT[achievementId.ToString()];
				int target = (int)oneCfg["target"];
				if (GotReward == i)
				{
					// maxCur is the target of the next unclaimed step; maxTotal ends as the last
					// step's target.
					maxCur = target;
				}
				maxTotal = target;

				int star = (int)oneCfg["star"];
				nAllStars += star;
				if (GotReward > i)
				{
					nStars += star;
				}
			}
			if (GotReward >= totalSteps)
			{
				maxCur = maxTotal;
			}
		}
		/// <summary>
		/// The fallback cannot index an empty list, because _PrepareAchievementCfg creates an
		/// AchievementData only when a row adds a step to it.
		/// </summary>
		public int GetCurStepId()
		{
			if (GotReward < steps.Count)
			{
				return steps[GotReward];
			}
			// Once all steps are claimed, the last step is shown.
			return steps[steps.Count-1];
		}
		public bool IsFinished()
		{
			return GotReward >= steps.Count;
		}

		public void GetCurReward(out long coin, out int diamond)
		{
			int curId = GetCurStepId();
			JsonData oneCfg = REF_EXP_ACHIEVEMENT[curId.ToString()];
            // The "gold" value is a number of seconds of offline earnings, not a fixed coin
            // amount.
            long offlineCal = zUtils.ReadJsonLong(oneCfg, "gold");
            coin = (long)zUserData.Instance.Offline_GetCalcMoneyWithTime(offlineCal);
			diamond = (int)oneCfg["diamond"];
		}
		public int GetCurStepTarget()
		{
			int curId = GetCurStepId();
			return (int)REF_EXP_ACHIEVEMENT[curId.ToString()]["target"];
		}
		
		/// <summary>
		/// Progress is recomputed from current game state rather than kept as a counter. Types
		/// without a case give 0.
		/// </summary>
		public int GetProgressValue()
		{
			switch(mType)
			{
			case ACHIEVMENT_TYPE.UNLOCK_FARM:
				{
					int unlockedFarms = 0;
					// Farm ids start at 1, so loop index i maps to farm i+1.
					for(int i = 0;i<zConfig.fix_farm_count;++i)
					{
						int farmId = i+1;
						if(zUserData.Instance.GetFarmData(farmId).unlocked>0)
						{
							++unlockedFarms;
						}
					}
					return unlockedFarms;
				}
			case ACHIEVMENT_TYPE.REAPER_BODY_LV:
				{
					// The reaper body level itself is the progress and is compared directly with
					// each step's target.
					return zUserData.Instance.host_part_level[(int)SKIN_TYPE.BODY];
				}
			case ACHIEVMENT_TYPE.AUTO_REAPER_CNT:
				{
					int autoReaper = 0;
					for(int i= 0;i<zConfig.fix_farm_count;++i)
					{
						int farmId = i+1;
						FarmData fd = zUserData.Instance.GetFarmData(farmId);
						if(fd.unlocked>0)
						{
							// Counts every auto reaper slot with a level above 0, but only on
							// unlocked farms.
							for(int j = 0;j<fd.autos.Length;++j)
							{
								if(fd.autos[j].lv>0)
								{
									++autoReaper;
								}
							}
						}
					}
					return autoReaper;
				}
			case ACHIEVMENT_TYPE.SELL_BOX_FARM1:
			case ACHIEVMENT_TYPE.SELL_BOX_FARM2:
			case ACHIEVMENT_TYPE.SELL_BOX_FARM3:
			case ACHIEVMENT_TYPE.SELL_BOX_FARM4:
			case ACHIEVMENT_TYPE.SELL_BOX_FARM5:
			case ACHIEVMENT_TYPE.SELL_BOX_FARM6:
			case ACHIEVMENT_TYPE.SELL_BOX_FARM7:
			case ACHIEVMENT_TYPE.SELL_BOX_FARM8:
			case ACHIEVMENT_TYPE.SELL_BOX_FARM9:
				{
					// Example: SELL_BOX_FARM3 (6) minus SELL_BOX_FARM1 (4) plus 1 gives farm 3.
					int farmId = ((int)mType - (int)ACHIEVMENT_TYPE.SELL_BOX_FARM1)+1;
					return zUserData.Instance.GetFarmData(farmId).sold_box_online;
				}
			default:
				break;
			}
			return 0;
		}
		private int m_GotRewardCnt;
	}
	System.Collections.Generic.Dictionary<ACHIEVMENT_TYPE, int> mAchievementNotify = new System.Collections.Generic.Dictionary<ACHIEVMENT_TYPE, int>();
	int achievement_overall_reward;
	System.Collections.Generic.Dictionary<ACHIEVMENT_TYPE, AchievementData> mAchievementMap = new System.Collections.Generic.Dictionary<ACHIEVMENT_TYPE, AchievementData>();
	public Dictionary<ACHIEVMENT_TYPE, AchievementData> GetAchievementMap()
	{
		return mAchievementMap;
	}
	
	/// <summary>
	/// Builds the map once; a non-empty map makes later calls return at once. If the config has no
	/// rows, the map stays empty and the tables are read again on every call.
	/// </summary>
	private void _PrepareAchievementCfg()
	{
		if(mAchievementMap.Count == 0)
		{
			var achievementCfg = zData.GetAchievementCfg();
			
			REF_EXP_ACHIEVEMENT = achievementCfg["EXP_ACHIEVEMENT"];
			REF_EXP_STAGE = achievementCfg["EXP_STAGE"];
			// Steps are added in config key order; claim progress assumes that order runs from
			// lowest target to highest.
			foreach(var key in REF_EXP_ACHIEVEMENT.Keys)
			{
				int stepId = int.Parse(key);
				// Several rows share one type. The first row of a type creates its
				// AchievementData, and later rows append their ids as further steps.
				ACHIEVMENT_TYPE type = (ACHIEVMENT_TYPE)(int)(REF_EXP_ACHIEVEMENT[key]["index"]);
				AchievementData achievementData = null;
				if(mAchievementMap.ContainsKey(type))
				{
					achievementData = mAchievementMap[type];
				}
				else
				{
					achievementData = new AchievementData(type);
					mAchievementMap.Add(type, achievementData);
				}
				achievementData.steps.Add(stepId);
			}
		}
	}

	/// <summary>
	/// Saved counts are applied only to types that exist in the current config. A saved key with no
	/// matching type is ignored, and a type with no saved key keeps its current GotReward.
	/// </summary>
	private void LoadAchievement(JsonData load)
	{
		_PrepareAchievementCfg();
		if(load.ContainsKey("achievement"))
		{
			JsonData achievementVars = load["achievement"];
			foreach(var achievement in mAchievementMap.Values)
			{
				string key = "a" + (int)(achievement.mType);
				if(achievementVars.ContainsKey(key))
				{
					int got = (int)achievementVars[key]["got"];
					achievement.GotReward = got;
				}
			}
		}
		if(load.ContainsKey("achievement_gift"))
		{
			achievement_overall_reward = (int)load["achievement_gift"];
		}
	}

	/// <summary>
	/// While the map is empty nothing is written, not even the stage gift count.
	/// </summary>
	private void SaveAchievement(JsonData save)
	{
		if(mAchievementMap.Count>0)
		{
			JsonData achievementVars = new JsonData();
			foreach(var achievement in mAchievementMap.Values)
			{
				JsonData oneVar = new JsonData();
				oneVar["got"] = achievement.GotReward;
				string key = "a" + (int)(achievement.mType);
				achievementVars[key] = oneVar;
			}
			save["achievement"] = achievementVars;
			save["achievement_gift"] = achievement_overall_reward;
		}
	}

	/// <summary>
	/// Claims the next step of one achievement. It returns false and shows a tip when every step is
	/// claimed or progress is short of the current target. On success it pays that step's reward,
	/// advances GotReward and reports the number of claimed steps across all achievements.
	/// </summary>
	public bool DoFinishAchievement(ACHIEVMENT_TYPE nType, out long coin, out int diamond)
	{
		coin = 0;
		diamond = 0;
		if(mAchievementMap.Count == 0)
		{
			return false;
		}
		// Throws KeyNotFoundException if no config row uses this type.
		AchievementData achievementData = mAchievementMap[nType];
		if(achievementData.mType == nType)
		{
			// type index match
			int step, totalSteps, prgsTotal, maxTotal, maxCur, nStars, nAllStars;
			achievementData.GetProgress(out step, out totalSteps, out prgsTotal, out maxTotal, out maxCur, out nStars, out nAllStars);
			if(step >= totalSteps)
			{
				// already done
				zUIMan.Instance().FlashTip(zData.GetString(800));
				return false;
			}
			if(prgsTotal < maxCur)
			{
				zUIMan.Instance().FlashTip(zData.GetString(801));
				return false;
			}
			// The reward must be read before GotReward is advanced; otherwise the next step's
			// reward would be paid.
			achievementData.GetCurReward(out coin, out diamond);
			achievementData.GotReward = step + 1;
			AddMoney(coin);
            zSDKManager.SendEvent(SDKDataEvents.gain_coin, new Dictionary<string, object>() { { "num", coin }, { "type", "achievement" } });
			AddDiamond(diamond);
            zSDKManager.SendEvent(SDKDataEvents.gain_diamond, new Dictionary<string, object>() { { "num", diamond }, { "type", "achievement" }});
            bool bHasNotiDontcare;
			// Recomputes the red-spot set, so the achievement just claimed drops out unless its
			// next step is already reached too.
			CheckAchievementNotify(out bHasNotiDontcare);
			zEventManager.Instance.RaiseEvent(zEventManager.achievement_reward_event, null);
            int totalCount = 0;
			// Adds up the claimed steps of every achievement: 2 claimed on one and 1 on another
			// report a count of 3.
			foreach(var achievement in mAchievementMap.Values)
			{
				int nAStep, nATotalSteps, nAPrgsTotal, nAMaxTotal, nAMaxCur, nANStars, nAAllStars;
				achievement.GetProgress(out nAStep, out nATotalSteps, out nAPrgsTotal, out nAMaxTotal, out nAMaxCur, out nANStars, out nAAllStars);
				totalCount += nAStep;
			}
			zSDKManager.SendEvent(SDKDataEvents.cnt_achievement,new Dictionary<string, object>() { { "count", totalCount } });
			return true;
		}
		Debug.LogError("type index mismatch!!");
		return false;
	}
	//-------------------------------------------------------
	public int GetGotGift()
	{
		return achievement_overall_reward;
	}
	/// <summary>
	/// Pays the next stage gift. Example: with achievement_overall_reward at 0 it pays stage "1"
	/// and raises the count to 1. Only that count is checked here, not stars or achievement
	/// progress.
	/// </summary>
	public bool DoReceiveGift(out int coin, out int diamond)
	{
		coin = 0;
		diamond = 0;
		// At most 3 stage gifts can be received.
		if(achievement_overall_reward>=3)
		{
			return false;
		}
		int stage = achievement_overall_reward + 1;
		var oneCfg = REF_EXP_STAGE[stage.ToString()];
		// The stage's gold is paid as it is, whereas achievement steps pass theirs through
		// Offline_GetCalcMoneyWithTime.
		coin = (int)oneCfg["gold"];
		diamond = (int)oneCfg["diamond"];
		if(coin>0)
		{
			AddMoney(coin);
            zSDKManager.SendEvent(SDKDataEvents.gain_coin, new Dictionary<string, object>() { { "num", coin }, { "type", "achievement" } });
        }
		if(diamond>0)
		{
			AddDiamond(diamond);
            zSDKManager.SendEvent(SDKDataEvents.gain_diamond, new Dictionary<string, object>() { { "num", diamond }, { "type", "achievement" } });
        }
		++achievement_overall_reward;
		zEventManager.Instance.RaiseEvent(zEventManager.achievement_reward_event, null);
		return true;
	}

	/// <summary>
	/// mAchievementNotify holds the types that can currently be claimed. bHasNoti is true when any
	/// achievement can be claimed, whether or not it was already in the set.
	/// </summary>
	public void CheckAchievementNotify(out bool bHasNoti)
	{
		bHasNoti = false;

		bool bChange = false;

		List<ACHIEVMENT_TYPE> needClean = null;
		foreach(AchievementData data in mAchievementMap.Values)
		{
			int step, totalSteps, prgsTotal, maxTotal, maxCur, nStars, nAllStars;
			data.GetProgress(out step, out totalSteps, out  prgsTotal, out maxTotal, out maxCur, out nStars, out nAllStars);
			// The red spot stays on while any achievement can be claimed; the event fires only
			// when that set changes.
			if(prgsTotal>=maxCur&&step<totalSteps)
			{
				if(!mAchievementNotify.ContainsKey(data.mType))
				{
					mAchievementNotify[data.mType] = 1;
					bChange = true;
				}
				bHasNoti = true;
			}
			else
			{
				if(mAchievementNotify.ContainsKey(data.mType))
				{
					if(needClean == null)
					{
						needClean = new List<ACHIEVMENT_TYPE>();
					}
					needClean.Add(data.mType);
					bChange = true;
				}
			}
		}
		if(needClean != null)
		{
			foreach(var type in needClean)
			{
				mAchievementNotify.Remove(type);
			}
		}
		if(bChange)
		{
			zEventManager.Instance.RaiseEvent(zEventManager.achievement_red_spot, null);
		}
	}
	//---------------------------------------------------------
}
