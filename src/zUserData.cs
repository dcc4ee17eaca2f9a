/*
 * Keeps the whole player state in one shared object, zUserData.Instance: the host reaper's part
 * levels and skins, each farm's storage, auto reapers and transporters, coins, diamonds and exp,
 * guide progress and the encourage rewards. Load must run first: it builds the skin and
 * auto-reaper caches from the config tables, and only then does it create the farms or read them
 * back from the JSON save file. After that, TickOnline drives the game while the app is in the
 * foreground. It moves every transporter through its state machine on each call and adds harvested
 * plants and exp at most once per second. Offline and Online record the time away, and Online
 * turns that span into an estimated coin gain, which is the smaller of the production limit and
 * the transport limit.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using System.IO;

//////////////////////////////////////////////////////////////////////
public partial class zUserData
{
	//---------------------------------------
	public enum CHALLENGE_GUIDE_STEP
	{
		/// <summary>
		/// ChallengeGuideStep derives these values from challenge_guide_step: 0 gives NOT_TRIG, any
		/// value at or above cfg_MaxChallengeSteps gives FINISHED, and everything in between gives
		/// ING.
		/// </summary>
		CHALLENGE_GUIDE_NOT_TRIG = 0,
		CHALLENGE_GUIDE_ING,
		CHALLENGE_GUIDE_FINISHED,
	}
	//------ challenge tasks --------------------------------
	public bool CanSeeDouble()
	{
		// All three guides must be done: the main guide, the diamond recall guide and the
		// challenge guide. If any one is unfinished the result is false.
		return IsGuideFinished() && IsDiamondRecallGuideFinished() && ChallengeGuideStep() == CHALLENGE_GUIDE_STEP.CHALLENGE_GUIDE_FINISHED;
	}
	//----------------------------------------------------------
	public byte host_rest = 0;
	/// <summary>
	/// One entry per part, indexed by the SKIN_TYPE value (BODY 0, BLADE 1, WHEEL 2). Levels start
	/// at 1 and rise by one per successful LevelUpHost.
	/// </summary>
	public byte[] host_part_level = new byte[3]{1,1,1};
	/// <summary>
	/// Equipped skin id per part. The ids are 1-based, because the path getters near the end index
	/// their arrays with resId - 1.
	/// </summary>
	public byte[] host_part_skin = new byte[3]{1,1,1};
	/// <summary>
	/// Skins unlocked outside of levelling, one list per part. A slot stays null until
	/// UnlockSkinDirectly or LoadT creates its list, so every reader must handle null.
	/// </summary>
	public List<byte>[] host_skin_directly_unlock = new List<byte>[3];
	/// <summary>
	/// First skin id with a nonzero value in each part's level table, filled by __BuildOneLvUp.
	/// LoadDefaultData equips it on a new save, so the caches must be built before defaults are
	/// applied.
	/// </summary>
	private byte[] init_res_id = new byte[3];
	/// <summary>
	/// Farms keyed by id 1 to zConfig.fix_farm_count. LoadDefaultData or LoadT fills it, and most
	/// farm getters return null or throw until then.
	/// </summary>
	Dictionary<int, FarmData> mFarmMap = new Dictionary<int, FarmData>();
	/// <summary>
	/// Singleton created with the type. Many methods read state through Instance rather than this,
	/// so a second zUserData object would still read and write the singleton's data in those
	/// places.
	/// </summary>
	static public zUserData Instance = new zUserData();

	public int host_reaper_in_farmId = 1;
	/// <summary>
	/// In Working_Auto the host harvests on every input tick. In manual mode it harvests only while
	/// zGameLogic reports a valid move in the current scene.
	/// </summary>
	public REAPER_WORK_STATE host_reaper_cur_state = REAPER_WORK_STATE.Working_Manually;
	/// <summary>
	/// Saved and restored with the rest of the state; LoadDefaultData sets it back to 1.
	/// </summary>
	public int last_scene_id = 1; // always begin at farm 1

	public float setting_bgm = 1.00f;
	public float setting_sfx = 1.00f;
	public int setting_shake = 1;
	public int setting_notify = 1;

	/// <summary>
	/// LoadT clamps it to at least 1.0. In the code shown, only Display_GetFarmGainSpeed multiplies
	/// it in.
	/// </summary>
	public float double_price_scale = 1.0f;
	/// <summary>
	/// One reward object per ENCOURAGE_TYPE, indexed by the enum value cast to int, and created by
	/// the constructor through zEncourageReward.Create.
	/// </summary>
	public zEncourageReward[] mAllEncourages = new zEncourageReward[(int)zEncourageReward.ENCOURAGE_TYPE.ENCOURAGE_MAX];

	/// <summary>
	/// Per part: skin id to the level at which levelling unlocks it. Filled by __BuildOneLvUp.
	/// </summary>
	Dictionary<byte, int>[] cacheSkinUnlock = new Dictionary<byte, int>[(int)SKIN_TYPE.MAX_TYPES];
	/// <summary>
	/// The reverse of cacheSkinUnlock: level to skin id. Only levels that unlock a skin have an
	/// entry.
	/// </summary>
	Dictionary<int, byte>[] cacheLevelToUnlock = new Dictionary<int, byte>[(int)SKIN_TYPE.MAX_TYPES];
	/// <summary>
	/// Per part, the display order of skins: level-unlocked skins in level order first, then the
	/// skins granted by login rewards.
	/// </summary>
	List<byte>[] cacheSkinSeq = new List<byte>[(int)SKIN_TYPE.MAX_TYPES];

	/// <summary>
	/// Task id to state. GetTaskState reports 0 for an id that was never set, and SaveTask writes
	/// nothing while the map is empty.
	/// </summary>
	private Dictionary<int, int> _taskStates = new Dictionary<int, int>();
	/// <summary>
	/// -1 means no farm property page has been requested.
	/// </summary>
	private int _taskJumpFarmPropPage = -1;

	/// <summary>
	/// Builds the three skin caches for one part. It walks the rows "1" to Count of the part's
	/// level table, and each row with a skin above 0 maps both ways. For example, if row 3 has skin
	/// 2, then oneUnlock[2] = 3 and oneLvToUnlock[3] = 2. Dictionary.Add throws if a skin id
	/// appears in two rows. The three caches are replaced only at the end of the method.
	/// </summary>
	private void __BuildOneLvUp(string tableName, SKIN_TYPE st)
	{
		Dictionary<byte, int> oneUnlock = new Dictionary<byte, int>();
		Dictionary<int, byte> oneLvToUnlock = new Dictionary<int, byte>();
		List<byte> skinSeq = new List<byte>();
		//
		JsonData cfgData = zData.GetDataTable(tableName);
		// Rows are read by the keys "1" to Count, so the table's row keys must be consecutive from
		// 1.
		int count = cfgData.Count;
		for(int j = 1;j<=count;++j)
		{
			JsonData oneLvUpCfg = cfgData[j.ToString()];
			// The int from the table is cast to byte, so only values 0 to 255 map to themselves.
			byte resId = (byte)((int)oneLvUpCfg["skin"]);
			if(resId > 0)
			{
				oneUnlock.Add(resId, j);
				oneLvToUnlock.Add(j, resId);
				skinSeq.Add(resId);
				// Only the first skin found is kept: once the slot is nonzero it is never
				// overwritten, even if the build runs again.
				if(init_res_id[(int)st] == 0)
				{
					// first res
					init_res_id[(int)st] = resId;
				}
			}
		}
		//
        cfgData = zData.GetDataTable("EXP_LOGIN");
        // This pass over the login-reward table only adds to the display sequence. Those skins get
        // no unlock level, so GetSkinUnlockLevel returns -1 for them and they can be owned only
        // through UnlockSkinDirectly.
        count = cfgData.Count;
        for(int j = 1; j <= count; ++j)
        {
			JsonData oneLvUpCfg = cfgData[j.ToString()];
			byte resId = 0;
			// Each part reads its own column of the login table. Any other SKIN_TYPE leaves resId
			// at 0, so nothing is added for it.
			if(st == SKIN_TYPE.BODY)
			{
				resId = (byte)((int)oneLvUpCfg["hostskin"]);
			}
			else if(st == SKIN_TYPE.BLADE)
			{
				resId = (byte)((int)oneLvUpCfg["bladeskin"]);
			}
			else if(st == SKIN_TYPE.WHEEL)
			{
				resId = (byte)((int)oneLvUpCfg["wheelskin"]);
			}
			if(resId > 0)
			{
				skinSeq.Add(resId);
			}
		}
		
		// Assigned last, so a throw while reading a table leaves the previous caches for this part
		// untouched.
		cacheSkinUnlock[(int)st] = oneUnlock;
		cacheLevelToUnlock[(int)st] = oneLvToUnlock;
		cacheSkinSeq[(int)st] = skinSeq;
	}
	
	/// <summary>
	/// 0 means no skin unlocks at this level. LevelUpHost calls this right after raising a level to
	/// decide whether to auto-equip. It needs __BuildOneLvUp to have run for the part, otherwise
	/// the cache slot is null.
	/// </summary>
	public byte GetUnlockResOfLevel(SKIN_TYPE skinType, int level)
	{
		Dictionary<int, byte> lvCfg = cacheLevelToUnlock[(int)skinType];
		if(lvCfg.ContainsKey(level))
		{
			return lvCfg[level];
		}
		return 0;
	}
	
	/// <summary>
	/// Returns -1 when the skin is not unlocked by levelling, which includes every skin that comes
	/// only from login rewards.
	/// </summary>
	public int GetSkinUnlockLevel(SKIN_TYPE skinType, byte resId)
	{
		Dictionary<byte, int> skinCfg = cacheSkinUnlock[(int)skinType];
		int unlockLevel = 0;
		if(skinCfg.TryGetValue(resId, out unlockLevel))
		{
			return unlockLevel;
		}
		return -1;
	}

	/// <summary>
	/// A null or empty list both mean no direct unlocks for this part.
	/// </summary>
	public bool IsSkinDirectlyUnlocked(SKIN_TYPE skinType, byte resId)
	{
		List<byte> unlockLoc = host_skin_directly_unlock[(int)skinType];
		if(unlockLoc == null || unlockLoc.Count == 0)
		{
			return false;
		}
		return unlockLoc.Contains(resId);
	}

	/// <summary>
	/// Returns the cached list itself, not a copy, so a caller that changes it changes the cache.
	/// </summary>
	public List<byte> GetSkinSeq(SKIN_TYPE st)
	{
		return cacheSkinSeq[(int)st];
	}
	//--------------------------------------------
	public bool GetAutoReaperSpeedEx(int farmId, int autoLv, out float speed, out long cost)
	{
		JsonData tableData = zData.GetDataTable("EXP_AUTO_LVUP");
		int maxLimit = GetMaxLimit("auto");
		if(autoLv > maxLimit)
		{
			autoLv = maxLimit;
		}
		JsonData number = tableData[autoLv.ToString()]["speed" + farmId];
		if(number.IsDouble)
		{
			speed = (float)(double)number;
		}
		else
		{
			speed = (int)number;
		}
		JsonData costData = tableData[autoLv.ToString()]["cost" + farmId];
		cost = zUtils.ReadJsonLongByJson(costData);
		// The cost comes from the clamped row, so at the cap it is the last row's cost. Callers
		// stop before spending it.
		return autoLv >= maxLimit;
	}
	/// <summary>
	/// Gives speed 0 and false for an unknown farm or an unbought auto. Otherwise it passes through
	/// the cap flag from GetAutoReaperSpeedEx, so false also comes back with a valid speed whenever
	/// the auto is below the cap.
	/// </summary>
	public bool GetAutoReaperSpeed(int farmId, int autoId, out float speed)
	{
		speed = 0;
		FarmData fd = GetFarmData(farmId);
		if(fd == null)
		{
			Debug.LogWarning("farm not found "+farmId);
			return false;
		}
		// autoId indexes the farm's autos array directly, so it must be below
		// GetMaxAutoReaperNum(farmId).
		int autoLv = fd.autos[autoId].lv;
		if(autoLv == 0)
		{
			return false; // not bought
		}
		long cost;
		return GetAutoReaperSpeedEx(farmId, autoLv, out speed, out cost);
	}
	/// <summary>
	/// lv stays 0 and the result is false only when the farm is unknown. An unbought auto returns
	/// true with lv 0.
	/// </summary>
	public bool GetAutoReaperLV(int farmId, int autoId, out int lv)
	{
		lv = 0;
		FarmData fd = GetFarmData(farmId);
		if(fd == null)
		{
			Debug.LogWarning("farm not found "+farmId);
			return false;
		}
		lv = fd.autos[autoId].lv;
		return true;
	}
	//-----------------------------------------------
	public TRANSPORTOR.TRANSPORTER_STATE GetTransporterState(int farmId, int transId, out double param)
	{
		param = 0;
		FarmData fd = GetFarmData(farmId);
		if(fd == null)
		{
			Debug.LogWarning("farm not found "+farmId);
			return TRANSPORTOR.TRANSPORTER_STATE.CAN_LOAD;
		}
		param = fd.transporters[transId].state_end_timestamp;
		return fd.transporters[transId].cur_state;
	}
	/// <summary>
	/// Capacity for the transporter's current cap level. An unknown farm or a cap level of 0 gives
	/// 0, and any other level goes through the clamped lookup in GetTransporterCapInner.
	/// </summary>
	public int GetTransporterCap(int farmId, int transId)
	{
		FarmData fd = GetFarmData(farmId);
		if(fd == null)
		{
			Debug.LogWarning("farm not found "+farmId);
			return 0;
		}
		int capLv = fd.transporters[transId].cap_lv;
		if(capLv>0)
		{
			int cap;
			GetTransporterCapInner(capLv, farmId, out cap);
			return cap;
		}
		return 0;
	}
	/// <summary>
	/// Adds a fixed 3 seconds to the real load time. Only the speed estimates (the offline
	/// transport gain and the display speeds) use this version, while BeginLoad uses the plain one.
	/// </summary>
	public float GetTransporterLoadTime_ForDisplay(int farmId, int transId)
	{
		return GetTransporterLoadTime(farmId, transId) + 3.0f;
	}
	/// <summary>
	/// Seconds to put one box in the truck. An unknown farm gives 99999. While the main guide runs
	/// and this farm has sold no box yet, the time is a flat 2 seconds. Otherwise it reads column
	/// "t"+farmId at the transporter's load level and divides by the integer load buff scale; a
	/// table value of 6 with scale 2 gives 3 seconds.
	/// </summary>
	public float GetTransporterLoadTime(int farmId, int transId)
	{
		FarmData fd = GetFarmData(farmId);
		if(fd == null)
		{
			Debug.LogWarning("farm not found "+farmId);
			return 99999;
		}
        if(!zUserData.Instance.IsGuideFinished())
        {
            // sold_box_online rises in DoSellOneBoxToTransporter, so only the very first load on
            // each farm gets the short guide time.
            if (fd.sold_box_online < 1)
            {
                return 2;
            }
        }
		float loadTime = 0;
		string key = "t" + farmId;
		JsonData number = zData.GetData("EXP_TRANSPORT_LOAD_TIME", fd.transporters[transId].load_lv.ToString(), key);
		if(number.IsDouble)
		{
			loadTime = (float)(double)number;
		}
		else
		{
			loadTime = (int)number;
		}
    
        // The buff scale is an int and loadTime is a float, so the division keeps fractions: 5 / 2
        // gives 2.5.
        int scale = zUserData.Instance.GetBuff(BUFF_TYPE.ALL_TRANSPORTS_LOAD_SPEEDUP).GetBuffScale();
        loadTime /= scale;
	
		return loadTime;
	}
	public int GetTransporterCapLV(int farmId, int transId)
	{
		FarmData fd = GetFarmData(farmId);
		if(fd == null)
		{
			Debug.LogWarning("farm not found "+farmId);
			return 0;
		}
		return fd.transporters[transId].cap_lv;
	}
	public int GetTransporterLoadLV(int farmId, int transId)
	{
		FarmData fd = GetFarmData(farmId);
		if(fd == null)
		{
			Debug.LogWarning("farm not found "+farmId);
			return 0;
		}
		return fd.transporters[transId].load_lv;
	}
	public int GetTransporterCDLV(int farmId, int transId)
	{
		FarmData fd = GetFarmData(farmId);
		if(fd == null)
		{
			Debug.LogWarning("farm not found "+farmId);
			return 0;
		}
		return fd.transporters[transId].cd_lv;
	}
	/// <summary>
	/// Seconds a transporter stays away after leaving, read from column "t"+farmId at its cd level
	/// and divided by the CD buff scale. The value may be stored as a double, int or long; any
	/// other JSON type leaves 0. An unknown farm gives 99999.
	/// </summary>
	public float GetTransporterCD(int farmId, int transId)
	{
		FarmData fd = GetFarmData(farmId);
		if(fd == null)
		{
			Debug.LogWarning("farm not found " + farmId);
			return 99999;
		}
		string key = "t" + farmId;
		JsonData number = zData.GetData("EXP_TRANSPORT_TRANS_TIME", fd.transporters[transId].cd_lv.ToString(), key);
		float transT = 0;
		if(number.IsDouble)
		{
			transT = (float)(double)number;
		}
		else if(number.IsInt)
		{
			transT = (int)number;
		}
		else if(number.IsLong)
		{
			transT = (long)number;
		}
        int scale = zUserData.Instance.GetBuff(BUFF_TYPE.ALL_TRANSPORTS_CD_SPEEDUP).GetBuffScale();
		transT /= scale;
		return transT;
	}

	/// <summary>
	/// Cost to raise the capacity level from lv, read from "cost"+farmId in the transport level
	/// table. Each farm has its own cap in the limit table ("cap"+farmId). Returns true when lv is
	/// already at that cap.
	/// </summary>
	public bool GetTransporterLevelUpCost_Cap(int lv, int farmId, out long cost)
	{
		JsonData cfgData = zData.GetDataTable("EXP_TRANSPORT_LVUP");
		int maxLimit = GetMaxLimit("cap"+farmId);
		if(lv>maxLimit)
		{
			lv = maxLimit;
		}
		cost = zUtils.ReadJsonLong(cfgData[lv.ToString()], "cost"+farmId);
		return lv>=maxLimit;
	}
	
	/// <summary>
	/// Capacity at level lv, clamped to the farm's "cap"+farmId limit. It shares the table with the
	/// upgrade cost, so one row holds both the capacity at that level and the cost to leave it.
	/// </summary>
	public bool GetTransporterCapInner(int lv, int farmId, out int cap)
	{
		JsonData cfgData = zData.GetDataTable("EXP_TRANSPORT_LVUP");
		int maxLimit = GetMaxLimit("cap"+farmId);
		if(lv>maxLimit)
		{
			lv = maxLimit;
		}
		cap = (int)(cfgData[lv.ToString()]["cap"+farmId]);
		return lv>=maxLimit;
	}

	/// <summary>
	/// Same pattern for the load level: the load-time table holds both the time and the upgrade
	/// cost per farm, capped by "loadT"+farmId.
	/// </summary>
	public bool GetTransporterLevelUpCost_Load(int lv, int farmId, out long cost)
	{
		JsonData cfgData = zData.GetDataTable("EXP_TRANSPORT_LOAD_TIME");
		int maxLimit = GetMaxLimit("loadT"+farmId);
		if(lv>maxLimit)
		{
			lv = maxLimit;
		}
		JsonData costData = cfgData[lv.ToString()]["cost"+farmId];
		cost = zUtils.ReadJsonLongByJson(costData);
		return lv>=maxLimit;
	}
	/// <summary>
	/// Same pattern for the cooldown level, capped by "transT"+farmId, with the cost stored next to
	/// the travel time.
	/// </summary>
	public bool GetTransporterLevelUpCost_CD(int lv, int farmId, out long cost)
	{
		JsonData cfgData = zData.GetDataTable("EXP_TRANSPORT_TRANS_TIME");
		int maxLimit = GetMaxLimit("transT"+farmId);
		if(lv>maxLimit)
		{
			lv = maxLimit;
		}
		JsonData costData = cfgData[lv.ToString()]["cost"+farmId];
		cost = zUtils.ReadJsonLongByJson(costData);
		return lv>=maxLimit;
	}
	/// <summary>
	/// Uses the farm's current package sell level. Returns false and zeros for an unknown farm;
	/// otherwise it returns the cap flag from the level overload.
	/// </summary>
	public bool GetPackagePriceAndLvUpCost(int farmId, out long cost, out long price)
	{
		cost = 0;
		price = 0;
		FarmData fd = GetFarmData(farmId);
		if(fd == null)
		{
			Debug.LogWarning("farm not found "+farmId);
			return false;
		}
		return GetPackagePriceAndLvUpCost(fd.GetPackageSellLv(), farmId, out cost, out price);
	}
	/// <summary>
	/// Both values come from the clamped row. The cost is the price of the next upgrade, and the
	/// price is the coins paid per box sold at this level.
	/// </summary>
	public bool GetPackagePriceAndLvUpCost(int lv, int farmId, out long cost, out long price)
	{
		JsonData cfgData = zData.GetDataTable("EXP_PACKAGE_PRICE");
		int maxLimit = GetMaxLimit("price"+farmId);
		if(lv>maxLimit)
		{
			lv = maxLimit;
		}
		cost = (long)(cfgData[lv.ToString()]["cost"+farmId]);
		price = (long)(cfgData[lv.ToString()]["price"+farmId]);
		return lv >= maxLimit;
	}

	/// <summary>
	/// Plant amount for the farm, which FarmData uses as PlantAmount in its speed formulas.
	/// </summary>
	public int GetFarmPlantAmount(int farmId)
	{
		return (int)zData.GetDataTable("EXP_FARM_PLANT")[farmId.ToString()]["amount"];
	}
	//------------------------------------------------
	public enum SKIN_TYPE
	{
		/// <summary>
		/// BODY, BLADE and WHEEL are the indexes into the per-part arrays, and MAX_TYPES sizes the
		/// cache arrays. INVALID (-1) is not a valid index into any of them.
		/// </summary>
		INVALID = -1,
		BODY = 0,
		BLADE = 1,
		WHEEL = 2,
		MAX_TYPES = 3,
	}
	public enum REAPER_WORK_STATE
	{
		/// <summary>
		/// Saved as its int value under host_reaper_cur_state.
		/// </summary>
		Working_Manually = 0,
		Working_Auto = 1,
	}
	//------------------------------------------------
	public zUserData()
	{
		for(int i = 0;i<mAllEncourages.Length;++i)
		{
			mAllEncourages[i] = zEncourageReward.Create((zEncourageReward.ENCOURAGE_TYPE)i);
		}
		InitBuffs();
        acc_online_time = 0;
	}
	
	/// <summary>
	/// Sends an analytics event carrying manual_auto_acc, the seconds that TickOnline has added up
	/// since the last switch, then resets it. Each event therefore reports the time spent in the
	/// mode being left.
	/// </summary>
	public void ChangeHostReaperWorkState(REAPER_WORK_STATE state)
	{
		host_reaper_cur_state = state;
		zEventManager.Instance.RaiseEvent(zEventManager.host_state_changed, null);
        string action = (state == REAPER_WORK_STATE.Working_Auto? SDKDataEvents.mode_manual_t : SDKDataEvents.mode_auto_t);
        zSDKManager.SendEvent(action, new Dictionary<string, object>() { { "time", Instance.manual_auto_acc } });
		Debug.Log(string.Format("change mode: {0},after {1}s", state, Instance.manual_auto_acc));
		Instance.manual_auto_acc = 0;
	}
	
	/// <summary>
	/// Does not check that the skin is owned; callers must do that. The sound and event fire even
	/// if the same skin is chosen again.
	/// </summary>
	public void ChangeSkin(SKIN_TYPE st, byte resId)
	{
		host_part_skin[(int)st] = resId;
		zUIMan.Instance().UISound(3010);
        zEventManager.Instance.RaiseEvent(zEventManager.host_reaper_skin_changed, null);
	}
	
	/// <summary>
	/// TickOnline calls this when the local calendar day changes between two 10-second checks.
	/// </summary>
	public void RefreshEncourageCrossDay()
	{
        int iEncourageCnt = mAllEncourages.Length;
        for (int i = 0; i < iEncourageCnt; ++i)
		{
            mAllEncourages[i].CheckCrossDay();
		}
	}

	/// <summary>
	/// Upgrades one host part and returns whether it happened. BODY costs no coins: it needs
	/// host_exp to reach the next level's exp and stops at the "host" cap. BLADE and WHEEL cost
	/// coins and may never go above the body level. On success the cost is paid, the level rises,
	/// any skin unlocked at the new level is equipped, and a level event fires.
	/// </summary>
	public bool LevelUpHost(SKIN_TYPE st)
	{
		long cost = 0;
		if(st == SKIN_TYPE.BODY)
		{
			int body_lv = Instance.host_part_level[(int)st];
			// Checked against the "host" cap first. GetExpToNext returns true at the cap as well,
			// so both checks refuse at the top level.
			if(body_lv >= zUserData.Instance.GetMaxLimit("host"))
			{
				zUIMan.Instance().FlashTip(zData.GetString(7));
				return false;
			}
            long expCur = 0;
            long expNext = 0;
            if (zUserData.Instance.GetExpToNext(body_lv, out expCur, out expNext))
            {
                zUIMan.Instance().FlashTip(zData.GetString(7));
                return false;
            }
            // host_exp is compared but not reduced, so the exp values in the table act as
            // cumulative thresholds. Example: with next-level exp 500 and host_exp 480, the
            // upgrade is refused.
            if (expNext > 0 && host_exp < expNext)
			{
				zUIMan.Instance().FlashTip(zData.GetString(10));
				return false;
			}
		}
		else
		{
			int cur_lv = Instance.host_part_level[(int)st];
			bool maxLv = false;
			if(st == SKIN_TYPE.BLADE)
			{
				maxLv = Instance.GetBladeNextCost(cur_lv, out cost);
			}
			else if(st == SKIN_TYPE.WHEEL)
			{
				maxLv = Instance.GetWheelNextCost(cur_lv, out cost);
			}
			if(maxLv)
			{
				zUIMan.Instance().FlashTip(zData.GetString(7));
				return false;
			}
			int body_lv = Instance.host_part_level[(int)SKIN_TYPE.BODY];
			// A blade or wheel at the same level as the body is refused. With body 5 and blade 5,
			// the blade has to wait for body level 6.
			if(cur_lv>=body_lv)
			{
				zUIMan.Instance().FlashTip(zData.GetString(40));
				return false;
			}
			if(cost > 0 && money < cost)
			{
				zUIMan.Instance().FlashTip(zData.GetString(9));
				return false;
			}
		}
		// For BODY the cost is still 0 here. DecMoney(0) still plays its sound and raises a money
		// event with value 0.
		DecMoney(cost);
        zSDKManager.SendEvent(SDKDataEvents.cost_coin, new Dictionary<string, object>() { { "num", cost }, { "type", "levelup" } });
        host_part_level[(int)st]++;
		// zData string 51 + part index gives the part's display name, so the string ids for BODY,
		// BLADE and WHEEL must be consecutive.
		string itemName = string.Format(zData.GetString(60), zData.GetString(51+(int)st));
		zUIMan.Instance().FlashTip(itemName);
		byte id = GetUnlockResOfLevel(st, host_part_level[(int)st]);
		if(id > 0)
		{
			ChangeSkin(st, id);
			zUIMan.Instance().FlashTip(zData.GetString(601));
		}
		zEventManager.Instance.RaiseEvent(zEventManager.host_level_changed, null);

		if(st == SKIN_TYPE.BODY)
		{
            bool bHasNotiDontcare;
            CheckAchievementNotify(out bHasNotiDontcare);
			// Uses == rather than >=, so the challenge guide starts only on the level-up that
			// lands exactly on challenge_unlock_min_lv.
			if(host_part_level[(int)SKIN_TYPE.BODY] == zConfig.challenge_unlock_min_lv && !zConfig.debug_skip_guide)
			{
				zUIGuideMan.Instance.StartGuide(zConfig.fix_challenge_guide_begin);
			}
		}
		return true;
	}
	
	/// <summary>
	/// The cost is the "cost" column of the auto's current level row, and a true cap flag stops the
	/// upgrade before any money check. GetFarmData is not null-checked, so the farm must exist.
	/// </summary>
	public bool LevelUpAuto(int farmId, int idx)
	{
		AUTO_REAPER ar = GetFarmData(farmId).autos[idx];
		float curSpeed;
		long cost;
		if(GetAutoReaperSpeedEx(farmId, ar.lv, out curSpeed, out cost))
		{
			zUIMan.Instance().FlashTip(zData.GetString(7));
			return false;
		}
		if(money < cost)
		{
			zUIMan.Instance().FlashTip(zData.GetString(9));
			return false;
		}
        
		DecMoney(cost);
        zSDKManager.SendEvent(SDKDataEvents.cost_coin, new Dictionary<string, object>() { { "num", cost }, { "type", "levelup" } });
        ar.lv++;
        zEventManager.Instance.RaiseEvent(zEventManager.host_auto_changed, null);
		string autoName = string.Format(zData.GetString(61), idx+1);
		string itemName = string.Format(zData.GetString(60), autoName);
		zUIMan.Instance().FlashTip(itemName);
		return true;
	}
	
	/// <summary>
	/// Raises the farm's package sell level, which sets the coins per box. It uses the same cap,
	/// money, pay, increment and event sequence as the other upgrades.
	/// </summary>
	public bool LevelUpPackage(int farmId)
	{
		FarmData fd = GetFarmData(farmId);
		long cost;
		long price;
		if(GetPackagePriceAndLvUpCost(fd.package_sell_lv, farmId, out cost, out price))
		{
			zUIMan.Instance().FlashTip(zData.GetString(7));
			return false;
		}
		if(money < cost)
		{
			zUIMan.Instance().FlashTip(zData.GetString(9));
			return false;
		}
        DecMoney(cost);
		zSDKManager.SendEvent(SDKDataEvents.cost_coin, new Dictionary<string, object>() { { "num", cost }, { "type", "levelup" } });
        fd.package_sell_lv++;
        zEventManager.Instance.RaiseEvent(zEventManager.transport_levelup_event, null);
		string farmName = zData.GetString(1100 + farmId);
		zUIMan.Instance().FlashTip(string.Format(zData.GetString(66), farmName));
		return true;
	}
	
	/// <summary>
	/// The new capacity applies from the next comparison in _TickFarmOutput, so a transporter that
	/// is loading can take more boxes before it leaves.
	/// </summary>
	public bool LevelUpTransCap(int farmId, int transIdx)
	{
		FarmData fd = GetFarmData(farmId);
		TRANSPORTOR to = fd.transporters[transIdx];
		long cost;
		if(GetTransporterLevelUpCost_Cap(to.cap_lv, farmId, out cost))
		{
			zUIMan.Instance().FlashTip(zData.GetString(7));
			return false;
		}
		if(money < cost)
		{
			zUIMan.Instance().FlashTip(zData.GetString(9));
			return false;
		}
		
        DecMoney(cost);
		zSDKManager.SendEvent(SDKDataEvents.cost_coin, new Dictionary<string, object>() { { "num", cost }, { "type", "levelup" } });
        to.cap_lv++;
        zEventManager.Instance.RaiseEvent(zEventManager.transport_levelup_event, null);
		zUIMan.Instance().FlashTip(string.Format(zData.GetString(67)));
		return true;
	}
	/// <summary>
	/// Timing upgrades do not touch a state already running: state_end_timestamp stays as it was,
	/// and the new load time applies from the next BeginLoad.
	/// </summary>
	public bool LevelUpTransLoadTime(int farmId, int transIdx)
	{
		FarmData fd = GetFarmData(farmId);
		TRANSPORTOR to = fd.transporters[transIdx];
		long cost;
		if(GetTransporterLevelUpCost_Load(to.load_lv, farmId, out cost))
		{
			zUIMan.Instance().FlashTip(zData.GetString(7));
			return false;
		}
		if(money < cost)
		{
			zUIMan.Instance().FlashTip(zData.GetString(9));
			return false;
		}
		
        DecMoney(cost);
		zSDKManager.SendEvent(SDKDataEvents.cost_coin, new Dictionary<string, object>() { { "num", cost }, { "type", "levelup" } });
        to.load_lv++;
        zEventManager.Instance.RaiseEvent(zEventManager.transport_levelup_event, null);
		zUIMan.Instance().FlashTip(string.Format(zData.GetString(68)));
        return true;
	}
	/// <summary>
	/// As with the load time, the new cooldown applies only from the next LeaveAndEnterCD.
	/// </summary>
	public bool LevelUpTransCDTime(int farmId, int transIdx)
	{
		FarmData fd = GetFarmData(farmId);
		TRANSPORTOR to = fd.transporters[transIdx];
		long cost;
		if(GetTransporterLevelUpCost_CD(to.cd_lv, farmId, out cost))
		{
			zUIMan.Instance().FlashTip(zData.GetString(7));
			return false;
		}
		if(money < cost)
		{
			zUIMan.Instance().FlashTip(zData.GetString(9));
			return false;
		}
        
		DecMoney(cost);
		zSDKManager.SendEvent(SDKDataEvents.cost_coin, new Dictionary<string, object>() { { "num", cost }, { "type", "levelup" } });
		to.cd_lv++;
        zEventManager.Instance.RaiseEvent(zEventManager.transport_levelup_event, null);
		zUIMan.Instance().FlashTip(string.Format(zData.GetString(69)));
        return true;
	}

	/// <summary>
	/// Flips host_rest between 0 and 1 and shows the new state. Any value other than 0 is treated
	/// as resting and flips to 0.
	/// </summary>
	public void RestHost()
	{
		if(host_rest == 0)
			host_rest = 1;
		else
			host_rest = 0;
        
        zEventManager.Instance.RaiseEvent(zEventManager.host_state_changed, null);
		
		string reaperName = zData.GetString(54);
		string strRest = host_rest==1?zData.GetString(71):zData.GetString(72);
		string tipStr = string.Format(zData.GetString(63), reaperName, strRest);
		zUIMan.Instance().FlashTip(tipStr);
	}

	/// <summary>
	/// An unbought auto (level 0) cannot rest. A resting auto (rest 1) is skipped by
	/// _TickFarmInput, so it adds neither plants nor exp.
	/// </summary>
	public void RestAuto(int farmId, int idx)
	{
		AUTO_REAPER ar = GetFarmData(farmId).autos[idx];
		if(ar.lv == 0)
		{
			zUIMan.Instance().FlashTip(zData.GetString(28));
			return;
		}
		
		if(ar.rest == 1)
			ar.rest = 0;
		else
			ar.rest = 1;
        zUIMan.Instance().UISound(3011);
		zEventManager.Instance.RaiseEvent(zEventManager.host_auto_number_change, null);

		string autoName = string.Format(zData.GetString(61), idx+1);
		string strRest = ar.rest==1?zData.GetString(71):zData.GetString(72);
		string tipStr = string.Format(zData.GetString(63), autoName, strRest);
		zUIMan.Instance().FlashTip(tipStr);
	}
	
	/// <summary>
	/// Autos must be bought in index order: idx &gt; 0 needs the one before it bought already.
	/// Index 1 gets its own tip and later ones a shared one. A purchase sets level 1 and checks
	/// achievements.
	/// </summary>
	public bool BuyAuto(int farmId, int idx)
	{
		FarmData fd = GetFarmData(farmId);
		if(idx>0 && fd.autos[idx-1].lv == 0)
		{
			if(idx == 1)
			{
				zUIMan.Instance().FlashTip(zData.GetString(92));
			}
			else
			{
				zUIMan.Instance().FlashTip(zData.GetString(97));
			}
            return false;
		}

		AUTO_REAPER ar = fd.autos[idx];
		if(ar.lv>0)
		{
			zUIMan.Instance().FlashTip(zData.GetString(59));
			return false;
		}
		
		long price = GetAutoPrice(farmId, idx);
		if(money<price)
		{
			zUIMan.Instance().FlashTip(zData.GetString(9));
			return false;
		}
		DecMoney(price);
        zSDKManager.SendEvent(SDKDataEvents.cost_coin, new Dictionary<string, object>() { { "num", price }, { "type", "buy" } });
        ar.lv = 1;
        zEventManager.Instance.RaiseEvent(zEventManager.host_auto_number_change, null);

		string farmName = GetFarmName(farmId);
		zUIMan.Instance().FlashTip(string.Format(zData.GetString(64), farmName));

        bool bHasNotiDontcare;
        CheckAchievementNotify(out bHasNotiDontcare);
        return true;
	}
	
	/// <summary>
	/// Needs the host body level from EXP_FARM_HOSTLV; the previous-farm condition is always true.
	/// Nothing is charged, and a farm that is already unlocked just gets its flag set again.
	/// mFarmMap[farmId] throws for an id that was never created.
	/// </summary>
	public bool UnlockFarm(int farmId)
	{
		int needLv = 0;
		bool conditionLv = IsFarmUnlocked_ConditionLv(farmId, out needLv);
		bool condDirect = IsFarmUnlocked_ConditionPrev(farmId);
		if(!conditionLv || !condDirect)
		{
			zUIMan.Instance().FlashTip(zData.GetString(58));
			return false;
		}
		else
		{
			mFarmMap[farmId].unlocked = 1;
			string farmName = GetFarmName(farmId);
			zUIMan.Instance().FlashTip(string.Format(zData.GetString(65), farmName, farmName));
            zEventManager.Instance.RaiseEvent(zEventManager.got_new_farm, null);
            bool bHasNotiDontcare;
            CheckAchievementNotify(out bHasNotiDontcare);
            return true;
		}
	}
	
	/// <summary>
	/// Spends diamonds to end a transporter's cooldown at once. The guide event fires before the
	/// diamond check. If there are not enough diamonds nothing else happens and no tip is shown. A
	/// cost of 0, as during the guide or after the cooldown has already passed, recalls for free.
	/// </summary>
	public void FastRecallTransporter(int farmId, byte transIdx)
	{
		long cost = GetTransporterRecallCost(farmId, transIdx);
        if (IsInDiamondRecallGuide())
        {
            zEventManager.Instance.RaiseEvent(zEventManager.fast_recall_diamond, null);
        }
        if (diamond >= cost)
        {
            if (cost > 0)
            {
                DecDiamond(cost);
				zSDKManager.SendEvent(SDKDataEvents.cost_diamond, new Dictionary<string, object>() { { "num", cost }, { "type", "recall" } });
            }

			FarmData fd = GetFarmData(farmId);
            // Boxes already in the truck were paid for when they were loaded, so clearing the
            // count loses no coins.
            fd.transporters[transIdx].box_loaded_cnt = 0;
            fd.transporters[transIdx].TransReturn();
            zUIMan.Instance().FlashTip(string.Format(zData.GetString(70)));
        }
	}

	/// <summary>
	/// Takes boxCount full boxes of plants out of storage and counts them as being carried.
	/// Example: Plant2Box 50, one box, storage 120 gives storage 70 and loading_box_cnt + 1. If
	/// storage is short, it is set to 0 and the boxes are still counted.
	/// </summary>
	public void StartCarryingBox(int farmId, int boxCount)
	{
		FarmData fd = GetFarmData(farmId);
		int n = fd.Plant2Box() * boxCount;
		if(fd.cur_storage<n)
		{
			Debug.LogError("remain packs is less than n" + fd.cur_storage);
			fd.cur_storage = 0; 
		}
		else
		{
			fd.cur_storage -= n;
		}
		fd.loading_box_cnt += boxCount;
	}
	
	/// <summary>
	/// Negative amounts are ignored, and there is no floor at zero, so callers check money first.
	/// The event carries the change as a negative value.
	/// </summary>
	public void	DecMoney(long money)
	{
		if(money<0)
			return;
		this.money -= money;
        zUIMan.Instance().UISound(3006);
        zEventManager.Instance.RaiseEvent(zEventManager.money_changed, new Dictionary<string, object>{ {"type", "coin"}, { "value", -money }});
	}
	
	/// <summary>
	/// Negative amounts are ignored. Unlike DecMoney, no sound plays.
	/// </summary>
	public void AddMoney(long money)
	{
		if(money<0)
			return;
		this.money += money;
        zEventManager.Instance.RaiseEvent(zEventManager.money_changed, new Dictionary<string, object> { { "type", "coin" }, { "value", money }});
    }
	
	/// <summary>
	/// Same rules as AddMoney, tagged as diamond in the event payload.
	/// </summary>
	public void AddDiamond(long dmd)
	{
		if(dmd<0)
			return;
		this.diamond += dmd;
		zEventManager.Instance.RaiseEvent(zEventManager.money_changed, new Dictionary<string, object> { { "type", "diamond" }, { "value", dmd }});
	}
	/// <summary>
	/// Same rules as DecMoney, with its own sound id.
	/// </summary>
	public void DecDiamond(long dmd)
	{
		if(dmd<0)
			return;
		this.diamond -= dmd;
        zUIMan.Instance().UISound(3007);
        zEventManager.Instance.RaiseEvent(zEventManager.money_changed, new Dictionary<string, object> { { "type", "diamond" }, { "value", -dmd } });
    }

    /// <summary>
    /// No sign check, so a negative exp lowers host_exp.
    /// </summary>
    public void AddExp(long exp)
    {
        this.host_exp += exp;
		zEventManager.Instance.RaiseEvent(zEventManager.host_exp_changed, null);
    }

	/// <summary>
	/// Moves one box from the workers to the truck and pays for it at once, at the farm's current
	/// package price. The price is doubled while the double-price encourage is active.
	/// sold_box_online rises here, which also ends the 2-second guide load time on this farm.
	/// </summary>
	public void DoSellOneBoxToTransporter(int farmId, int transId)
	{
		FarmData fd = GetFarmData(farmId);
		TRANSPORTOR to = fd.transporters[transId];
		fd.loading_box_cnt--;
		to.box_loaded_cnt++;
        fd.sold_box_online++;
        long lvUpCost = 0;
        long price = 0;
		GetPackagePriceAndLvUpCost(farmId, out lvUpCost, out price);
		if(IsDoublePriceEncourageInEffect())
		{
			price *= 2;
		}
		AddMoney(price);
		zSDKManager.SendEvent(SDKDataEvents.gain_coin, new Dictionary<string, object>() { { "num", price }, { "type", "sell" } });

		Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("farmId", farmId);
		param.Add("transId", transId);
		param.Add("money", price);
        zEventManager.Instance.RaiseEvent(zEventManager.sell_box_on_trans, param);
    }

	/// <summary>
	/// Adds plants straight to storage with no cap check against PlantAmount.
	/// </summary>
	public void AddPlantToFarm(int farmId, int nPlant)
	{
        FarmData fd =  GetFarmData(farmId);
        fd.cur_storage += nPlant;
	}
	//-------------------------------------------------
	public void TickEncourage()
    {
        bool bChange = false;
		int totalValidCount = 0;
		double now = zTimeUtil.GetNowUtcTime();
		// defines the results fo all types
        for (int idx = 0; idx < results.Length; ++idx)
		{
			// results is a shared field reused on every tick, so every entry is cleared first,
			// including types left out of prior_list.
			results[idx] = false;
		}
		foreach(zEncourageReward.ENCOURAGE_TYPE type in zEncourageReward.prior_list)
		{
            bool cur = CheckEncourage(type);

            double cancelTime = GetTimeupCancelTime(type);
            // A cancel time above 0 means a timed auto-cancel has been set. Once the time has
            // passed, the encourage is cancelled and counts as not offered for this tick.
            if (cur && cancelTime > 0 && now > cancelTime)
            {
                cur = false;
                EncourageCancel(type);
                Debug.Log("TIME UP CANCEL ENCOURAGE " + type);
            }
            MarkTimeupCancel(type, cur);

			results[((int)type)] = cur;
			if(cur)
			{
				totalValidCount++;
				// Types later in prior_list are not checked on this tick and stay false.
				if(totalValidCount>=fix_max_encourage)
				{
					break;
				}
			}
		}

        {
            // special case
            zEncourageReward.ENCOURAGE_TYPE type = zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE;
            // DOUBLE_PRICE is always checked, whatever the cap and whatever the loop wrote for it.
            results[((int)type)] = CheckEncourage(type);
        }

		//
		for(int i = 0;i<results.Length;++i)
		{
			// Only a difference from the stored state counts as a change, so the event does not
			// fire on ticks where nothing moved.
			if(results[i]!=zEncourageReward.m_ConditionOkState[i])
			{
				bChange = true;
				zEncourageReward.m_ConditionOkState[i] = results[i];
			}
		}
		for(int i = 0;i<results.Length;++i)
		{
			// In-effect flags are checked for every type, independent of the cap above.
			bool curInEffect = IsEncourageInEffect((zEncourageReward.ENCOURAGE_TYPE)i);
			if(zEncourageReward.m_InEffectStates[i]!=curInEffect)
			{
				bChange = true;
				zEncourageReward.m_InEffectStates[i] = curInEffect;
			}
		}
		if(bChange)
		{
			zEventManager.Instance.RaiseEvent(zEventManager.encourage_changed, null);
		}
	}
	
	/// <summary>
	/// Clears the claim counters of every encourage; GetEncourageRewardCounts reads them back.
	/// </summary>
	public void Debug_ClearEncourageCount()
	{
		foreach(zEncourageReward se in mAllEncourages)
		{
			se.ClearAlreadyCount();
		}
	}
	/// <summary>
	/// HasGotRewardToday compares the time stored here with the current time.
	/// </summary>
	public void OnDailyReward()
	{
		++daily_reward_count;
		last_daily_reward_get_time = zTimeUtil.GetNowUtcTime();
	}
	//------------------------------------------------
	public void UnlockSkinDirectly(SKIN_TYPE skinType, byte resId)
	{
		List<byte> unlockLoc = host_skin_directly_unlock[(int)skinType];
		if(unlockLoc == null)
		{
			unlockLoc = new List<byte>();
			host_skin_directly_unlock[(int)skinType] = unlockLoc;
		}
		if(!unlockLoc.Contains(resId))
		{
			unlockLoc.Add(resId);
		}
	}
	/// <summary>
	/// Entries are written under their id as the key, each with both id and state. With no tasks
	/// the key "task_states" is left out entirely.
	/// </summary>
	private void SaveTask(JsonData saveData)
	{
		if(_taskStates.Count == 0)
		{
			return;
		}
		JsonData jdTask = new JsonData();
		saveData["task_states"] = jdTask;
		foreach(KeyValuePair<int, int> taskPair in _taskStates)
		{
			JsonData oneTask = new JsonData();
			oneTask["id"] = taskPair.Key;
			oneTask["state"] = taskPair.Value;
			jdTask[taskPair.Key.ToString()] = oneTask;
		}
	}
	/// <summary>
	/// Entries are read by position, not by key. A duplicate id would make Dictionary.Add throw,
	/// which the try/catch in LoadT catches.
	/// </summary>
	private void LoadTask(JsonData loadData)
	{
		_taskStates.Clear();
		if(loadData.ContainsKey("task_states"))
		{
			JsonData jdTask = loadData["task_states"];
			for(int i = 0;i<jdTask.Count;++i)
			{
				_taskStates.Add((int)jdTask[i]["id"], (int)jdTask[i]["state"]);
			}
		}
	}
	/// <summary>
	/// Overwrites any earlier state for the id.
	/// </summary>
	public void SetTaskState(int id, int state)
	{
		_taskStates[id] = state;
	}
	/// <summary>
	/// TryGetValue leaves state at 0 when the id is absent.
	/// </summary>
	public int GetTaskState(int id)
	{
		int state = 0;
		_taskStates.TryGetValue(id, out state);
		return state;
	}
	public void SetTaskJumpAutoOpenFarmPropPage(int page)
	{
		_taskJumpFarmPropPage = page;
	}
	public int GetTaskJumpAutoOpenFarmPropPage()
	{
		return _taskJumpFarmPropPage;
	}
	#region save_load
	/// <summary>
	/// A value of 0 on load is replaced by GenUserID.
	/// </summary>
	public long userID = 0;
	/// <summary>
	/// Index of the transporter that started the diamond recall guide; -1 means none is being
	/// tracked.
	/// </summary>
	public int diamond_guide_leave_transporter_idx = -1;
	
	/// <summary>
	/// Written into the save as "version"; LoadT does not read it back.
	/// </summary>
	const ushort version = 1;
	/// <summary>
	/// Default only. _lazyInitGuideData replaces it with the number of guide keys below 1000, and
	/// IsGuideFinished compares guide_step against that count.
	/// </summary>
	public int cfg_MaxGuideStep = 58;
	public int cfg_MaxChallengeSteps = 1003;
	/// <summary>
	/// Unlock thresholds: each feature opens once guide_step reaches its value, as the
	/// Is...Unlocked methods below compare.
	/// </summary>
	public int cfg_transporter_unlock = 19;
	public int cfg_autoreaper_unlock = 19;
	public int cfg_auto_manual_unlock = 36;
	public int cfg_home_unlock = 41;
	public int cfg_task_unlock = 52;

	/// <summary>
	/// Guide steps live in separate ranges, as routed by RecordGuideData: below 1000 for the main
	/// guide, 1000 to 1999 for the challenge guide, and 2000 to 3999 for the diamond recall guide.
	/// </summary>
	public int guide_step;
	public int challenge_guide_step;
	public int diamond_guide_step;
	public int ext_guide_mask;

	public long money;
	public long diamond;
	public long host_exp;
	public long extra_money_for_exp;
	public bool bShowAD;
	public double calc_acc_time;
	public double last_process_time;
	public double offline_time;
	public float acc_online_time;
	public double show_ad_time;
	public double manual_auto_acc;
	public double first_login_time;
	public double last_login_time;
	/// <summary>
	/// Set to the current time on load and saved as last_login, so the next load sees it as
	/// last_login_time.
	/// </summary>
	private double this_login_time;
	public double last_daily_reward_get_time;
	public int daily_reward_count;
	public float camera_dist;

	public double online_time;
	/// <summary>
	/// Time of the previous output tick. _TickFarmOutput uses it to fire the box-taken event only
	/// on the tick that crosses the moment.
	/// </summary>
	private double m_LastUpdateTimeOutput;
	/// <summary>
	/// Time of the last input tick, 0 before the first. Online moves it forward by the time spent
	/// offline, so the next input tick does not count that time.
	/// </summary>
	private double m_NextUpdateInputBeginTime;
	private double last_tick_input_time;
	/// <summary>
	/// Encourage, challenge and task checks run when more than 0.1 s has passed since this time.
	/// </summary>
	private double last_tick_encourage_time;
	/// <summary>
	/// Time of the last day-change check; 0 means no check has run yet.
	/// </summary>
	private double last_tick_day_time_time;
	/// <summary>
	/// At most this many encourages from prior_list are offered at once.
	/// </summary>
	private const int fix_max_encourage = 10;

	/// <summary>
	/// Rows of EXP_AUTO_BUY grouped by their "belong" farm id, in table order. The list length
	/// gives the number of auto slots per farm, and the list index gives the auto slot, for example
	/// for its price.
	/// </summary>
	System.Collections.Generic.Dictionary<int, List<JsonData>> cache_EXP_AUTO_BUY = new Dictionary<int, List<JsonData>>();
	/// <summary>
	/// Appends one config row to its farm's list and creates the list on first use.
	/// </summary>
	private void __addCache(JsonData oneData)
	{
		int belong = (int)oneData["belong"];
		List<JsonData> cached = null;
		if(cache_EXP_AUTO_BUY.ContainsKey(belong))
		{
			cached = cache_EXP_AUTO_BUY[belong];
		}
		else
		{
			cached = new List<JsonData>();
			cache_EXP_AUTO_BUY.Add(belong, cached);
		}
		cached.Add(oneData);
	}

    /// <summary>
    /// Only the first Online call records whether a channel task arrived.
    /// </summary>
    private bool m_isFirstTimeOnline = true;
	//--------------------------------------------
    bool [] results = new bool[(int)zEncourageReward.ENCOURAGE_TYPE.ENCOURAGE_MAX];
	/// <summary>
	/// A holder for one elapsed-time value.
	/// </summary>
	public class DeduceData
	{
		public double curStageElapsedTime;
	}
	//
	public class AUTO_REAPER
	{
		/// <summary>
		/// 0 means not bought. BuyAuto sets 1 and each LevelUpAuto adds one. As a byte it wraps
		/// past 255.
		/// </summary>
		public byte lv;
		/// <summary>
		/// 1 means resting, and _TickFarmInput then skips the auto.
		/// </summary>
		public byte rest;
		public double calc_acc_time;
		
		/// <summary>
		/// Saved under the keys lv, rest and calc_acc_time inside the farm's "auto"+index object.
		/// </summary>
		public void SaveT(JsonData jdAuto)
		{
			jdAuto["lv"] = lv;
			jdAuto["rest"] = rest;
			jdAuto["calc_acc_time"] = calc_acc_time;
		}
		/// <summary>
		/// lv and rest must be present or the cast throws. calc_acc_time falls back to 0 and passes
		/// through float, so it loses double precision.
		/// </summary>
		public void LoadT(JsonData jdAuto)
		{
			lv = (byte)((int)jdAuto["lv"]);
			rest = (byte)((int)jdAuto["rest"]);
			calc_acc_time = (float)_ReadDouble(jdAuto, "calc_acc_time", 0);
		}
	};
	/// <summary>
	/// Accepts a value stored as int, long or double and returns it as double. A missing key logs a
	/// warning and returns defaultVal.
	/// </summary>
	public static double _ReadDouble(JsonData loadedData, string key, double defaultVal=0)
	{
		JsonData data = null;
		if(loadedData.ContainsKey(key))
		{
			data = loadedData[key];
			if(data.IsInt)
			{
				return (int)data;
			}
			else if(data.IsLong)
			{
				return (long)data;
			}
			return (double)data;
		}
		Debug.LogWarning("key not found:" + key);
		return defaultVal;
	}
	/// <summary>
	/// A missing key logs a warning and returns a JsonData made from the int 0, so int casts of the
	/// result give 0.
	/// </summary>
	public static JsonData _Read(JsonData loadedData, string key)
	{
		if(loadedData.ContainsKey(key))
		{
			return loadedData[key];
		}
		Debug.LogWarning("key not found:" + key);
		return 0;
	}
	//
	public class TRANSPORTOR
	{
		/// <summary>
		/// _TickFarmOutput moves a transporter through these states: CAN_LOAD, then FETCHING_BOX,
		/// then PUT_BOX_IN_TRUCK, then either back to CAN_LOAD or, once full, CD and back to
		/// CAN_LOAD. INVALID and STATE_MAX are not set by any shown transition.
		/// </summary>
		public enum TRANSPORTER_STATE
		{
			INVALID = -1,
			CAN_LOAD = 0,
			FETCHING_BOX = 1,
			PUT_BOX_IN_TRUCK = 2,
			CD = 3,
			STATE_MAX = 4,
		};
		/// <summary>
		/// Changed only by the state methods below and by LoadT; cur_state is read-only from
		/// outside.
		/// </summary>
		protected TRANSPORTER_STATE _real_state = TRANSPORTER_STATE.CAN_LOAD;
		public TRANSPORTER_STATE cur_state
		{
			get { return _real_state; }
		}

		/// <summary>
		/// Leaves the timestamps and box_loaded_cnt alone; callers clear the count where needed.
		/// </summary>
		public void TransReturn()
		{
			_real_state = TRANSPORTER_STATE.CAN_LOAD;
		}
		/// <summary>
		/// The cooldown length comes from the transporter's current cd level through farmId and
		/// tranIdx, so both must be set first.
		/// </summary>
		public void LeaveAndEnterCD(double nowTime)
		{
			_real_state = TRANSPORTER_STATE.CD;
			state_begin_timestamp = nowTime;
			state_end_timestamp = nowTime+ Instance.GetTransporterCD(farmId, tranIdx);
		}
		/// <summary>
		/// Load length comes from GetTransporterLoadTime, including the 2-second guide case.
		/// </summary>
		public void BeginLoad(double nowTime)
		{
			_real_state = TRANSPORTER_STATE.PUT_BOX_IN_TRUCK;
			state_begin_timestamp = nowTime;
			state_end_timestamp = nowTime+ Instance.GetTransporterLoadTime(farmId, tranIdx);
		}
		/// <summary>
		/// Carrying a box takes the fixed zConfig.fix_worker_carry_box_to_truck seconds, whatever
		/// the levels.
		/// </summary>
		public void BeginFetchingBox(double nowTime)
		{
			_real_state = TRANSPORTER_STATE.FETCHING_BOX;
			state_begin_timestamp = nowTime;
			state_end_timestamp = nowTime + zConfig.fix_worker_carry_box_to_truck;
		}
		
		/// <summary>
		/// UTC seconds from zTimeUtil. The begin time is saved under the key s_b_t.
		/// </summary>
		public double state_begin_timestamp;
		public double state_end_timestamp;
		
		/// <summary>
		/// Levels start at 1; GetTransporters lists only transporters with cap_lv above 0.
		/// </summary>
		public int cap_lv = 1;
		public int load_lv = 1;
		public int cd_lv = 1;

		/// <summary>
		/// Boxes in the truck during the current trip. It is cleared when the cooldown ends or on a
		/// diamond recall.
		/// </summary>
		public int box_loaded_cnt = 0;

		/// <summary>
		/// The timing methods need the owning farm and index to find their table rows.
		/// </summary>
		public int farmId;
		public int tranIdx;

		public TRANSPORTOR(int farmID, int index)
		{
			cap_lv = 1;
			load_lv = 1;
			cd_lv = 1;
			farmId = farmID;
			tranIdx = index;
		}
	
		/// <summary>
		/// Saves the state as its int value together with both timestamps, so a trip in progress
		/// resumes on load.
		/// </summary>
		public void SaveT(JsonData jdTrans)
		{
			jdTrans["cap_lv"] = cap_lv;
			jdTrans["load_lv"] = load_lv;
			jdTrans["cd_lv"] = cd_lv;
			jdTrans["cur_state"] = (int)(cur_state);
			jdTrans["s_b_t"] = state_begin_timestamp;
			jdTrans["state_end_timestamp"] = state_end_timestamp;
			jdTrans["box_loaded_cnt"] = box_loaded_cnt;
		}
		
		/// <summary>
		/// Restores the fields and takes the farm id and index from the caller, not from the JSON.
		/// If a CD state was saved without a begin time, the begin time is rebuilt from the current
		/// cooldown: end 1000 with a 120 s cooldown gives begin 880.
		/// </summary>
		public void LoadT(JsonData jdTrans, int paramfarmId, int paramTransIdx)
		{
			farmId = paramfarmId;
			tranIdx = paramTransIdx;
			cap_lv = (int)jdTrans["cap_lv"];
			load_lv = (int)jdTrans["load_lv"];
			cd_lv = (int)jdTrans["cd_lv"];
			_real_state = (TRANSPORTER_STATE)((int)jdTrans["cur_state"]);
			state_begin_timestamp = zUtils.ReadJsonDouble(jdTrans, "s_b_t");
			state_end_timestamp = (double)jdTrans["state_end_timestamp"];
			box_loaded_cnt = (int)jdTrans["box_loaded_cnt"];
			if(cur_state == TRANSPORTER_STATE.CD && state_begin_timestamp == 0&&state_end_timestamp != 0)
			{
				state_begin_timestamp = state_end_timestamp - zUserData.Instance.GetTransporterCD(farmId, tranIdx);
			}
		}
	};
	//-------------------------------------
	public class FarmData
	{
		/// <summary>
		/// Farm id, 1-based, matching the mFarmMap key.
		/// </summary>
		public int farmId = 0;
		/// <summary>
		/// 0 means locked; locked farms are skipped by both farm ticks and by the offline gain.
		/// </summary>
		public byte unlocked = 0;
		public AUTO_REAPER[] autos;
		public TRANSPORTOR[] transporters;
		public double last_update_time = 0; 
		public double last_exit_time = 0; 
		public double last_generate_box = 0; 
		public int enter = 0; 
		/// <summary>
		/// Counted in plants. Boxes are cur_storage / Plant2Box, and bags are the leftover divided
		/// by Plant2Bag.
		/// </summary>
		public long cur_storage = 0;
		/// <summary>
		/// Boxes taken out of storage and not yet put in a truck. DoSellOneBoxToTransporter lowers
		/// it by one per sale.
		/// </summary>
		public int loading_box_cnt = 0;
		public int GetPackageSellLv()
		{
			return (int)package_sell_lv;
		}
		/// <summary>
		/// The package price level, which starts at 1 and is saved as a number.
		/// </summary>
		public short package_sell_lv = 1;
		/// <summary>
		/// Saved under "sold_box" and restored by LoadT, so the count carries across sessions.
		/// </summary>
		public int sold_box_online = 0;
		
		/// <summary>
		/// Defaults only; the constructor replaces all three with the farm's row from the plant
		/// tables.
		/// </summary>
		int _plant_2_box = 1;
		int _plant_2_bag = 1;
        int _plant_max = 4900;
		/// <summary>
		/// Builds the autos from cache_EXP_AUTO_BUY through GetMaxAutoReaperNum, so Load must have
		/// filled that cache first, or the lookup throws. It then creates the transporters and
		/// reads the per-farm plant ratios.
		/// </summary>
		public FarmData(int farmId)
		{
			this.farmId = farmId;
			int autoCount = zUserData.Instance.GetMaxAutoReaperNum(farmId);
			autos = new AUTO_REAPER[autoCount];
			for(int i = 0;i<autos.Length;++i)
			{
				autos[i] = new AUTO_REAPER();
			}
			// Every farm always has exactly 2 transporters; the save, load and tick loops
			// count on that.
			transporters = new TRANSPORTOR[zConfig.fix_transporter_count];
			for(int i = 0;i<transporters.Length;++i)
			{
				transporters[i] = new TRANSPORTOR(farmId, i);
			}
			JsonData tabData = zData.GetDataTable("EXP_FARM_PLANT");
			_plant_2_bag = (int)tabData[farmId.ToString()]["bag"];
			_plant_2_box = (int)tabData[farmId.ToString()]["box"];
            _plant_max = zUserData.Instance.GetFarmPlantAmount(farmId);
		}
		public int Plant2Box()
		{ 
			return _plant_2_box;
		}
		public int Plant2Bag()
		{
			return _plant_2_bag;
		}

        public int PlantAmount()
        {
            return _plant_max;
        }
		/// <summary>
		/// Integer division drops any partial box: storage 123 with Plant2Box 50 gives 2 boxes.
		/// </summary>
		public int GetBoxCnt()
		{
			return (int)(cur_storage / Plant2Box());
		}
		/// <summary>
		/// Bags inside the partial box only. Storage 123 with Plant2Box 50 and Plant2Bag 10 gives
		/// (123 % 50) / 10 = 2 bags.
		/// </summary>
		public int GetBagCnt()
		{
			return (int)((cur_storage % Plant2Box())/Plant2Bag());
		}
	 
		/// <summary>
		/// Autos are saved under auto0, auto1, and so on, and transporters under trans0, trans1,
		/// and so on, up to the current counts.
		/// </summary>
		public void SaveT(JsonData jdFarm)
		{
			jdFarm["farmId"] = farmId;
			jdFarm["unlocked"] = unlocked;
			jdFarm["last_update_time"] = last_update_time;
			jdFarm["last_exit_time"] = last_exit_time;
			jdFarm["last_generate_box"] = last_generate_box;
			jdFarm["cur_storage"] = cur_storage;
			jdFarm["loading_box_cnt"] = loading_box_cnt;
			jdFarm["package_sell_lv"] = package_sell_lv;
            jdFarm["sold_box"] = sold_box_online;
            jdFarm["enter"] = enter;
			int autoCount = zUserData.Instance.GetMaxAutoReaperNum(farmId);
			for(int i = 0;i<autoCount;++i)
			{
				JsonData jdAuto = new JsonData();
				autos[i].SaveT(jdAuto);
				jdFarm["auto"+i] = jdAuto;
			}
			for(int i = 0;i<zConfig.fix_transporter_count;++i)
			{
				JsonData jdTrans = new JsonData();
				transporters[i].SaveT(jdTrans);
				jdFarm["trans"+i] = jdTrans;
			}
		}
		
		/// <summary>
		/// Farm fields without a fallback throw when their key is missing. Auto entries are
		/// optional and keep their defaults. Every transporter key is required, and a missing one
		/// makes its LoadT throw on null data.
		/// </summary>
		public void LoadT(JsonData jdFarm)
		{
			farmId = (int)jdFarm["farmId"];
			unlocked = (byte)((int)jdFarm["unlocked"]);
			last_update_time = (double)jdFarm["last_update_time"];
			last_exit_time = (double)jdFarm["last_exit_time"];
			last_generate_box = (double)jdFarm["last_generate_box"];
			cur_storage = (long)_Read(jdFarm, "cur_storage");
			loading_box_cnt = (int)jdFarm["loading_box_cnt"];
			package_sell_lv = (short)(int)jdFarm["package_sell_lv"];
            sold_box_online = zUtils.ReadJsonInt(jdFarm, "sold_box");
            enter = zUtils.ReadJsonInt(jdFarm, "enter");
			int autoCount = zUserData.Instance.GetMaxAutoReaperNum(farmId);
			for(int i = 0;i<autoCount;++i)
			{
				string key = "auto"+i;
				if(jdFarm.ContainsKey(key))
				{
					JsonData jdAuto = jdFarm[key];
					autos[i].LoadT(jdAuto);
				}
			}
			for(int i = 0;i<zConfig.fix_transporter_count;++i)
			{
				JsonData jdTrans = jdFarm["trans"+i];
				transporters[i].LoadT(jdTrans, farmId, i);
			}
		}
		
        
        /// <summary>
        /// A constant 1, passed as the multiplier by every plain speed getter.
        /// </summary>
        public float GenCoef()
        {
            return 1.0f;
        }
		
		public float GenBoxSpeedAuto(int iAuto)
		{
			return GenBoxSpeedAutoEx(iAuto, GenCoef());
		}
		
		/// <summary>
		/// Boxes per unit time for one auto, or 0 if it is unbought. The table speed gets the
		/// speed-up encourage bonus, then the reaper buff scale, with both steps capped at
		/// fix_max_reaper_speed. It is then multiplied by multiplier × 0.8 × PlantAmount / (169 ×
		/// Plant2Box). With speed 2, PlantAmount 4900, Plant2Box 50 and multiplier 1, that is 1.6 ×
		/// 4900 / 8450 ≈ 0.93 boxes per second; a multiplier of 60 gives boxes per minute.
		/// </summary>
		public float GenBoxSpeedAutoEx(int iAuto, float multiplier)
		{
			AUTO_REAPER ar = autos[iAuto];
			if(ar.lv <= 0)
			{
				return 0;
			}
			float force;
			long cost;
			zUserData.Instance.GetAutoReaperSpeedEx(farmId, ar.lv, out force, out cost);
            if (zUserData.Instance.IsAutoSpeedUpInEffect())
            {
                force = Mathf.Min(zConfig.fix_max_reaper_speed, force + zConfig.fix_reaper_speed_up);
            }
			int scale = zUserData.Instance.GetBuff(BUFF_TYPE.ALL_REAPER_SPEEDUP).GetBuffScale();
			force = Mathf.Min(zConfig.fix_max_reaper_speed, force * scale);
			return multiplier * force * 0.8f * PlantAmount() / (169*Plant2Box());
		}

        /// <summary>
        /// Bags a challenge should ask for over the given seconds. It adds up the base table speed
        /// of every bought auto, without the encourage or buff, and divides by Plant2Bag instead of
        /// Plant2Box. The host reaper is not included.
        /// </summary>
        public double CalcChallengeTarget(int seconds, float multi)
        {
            float speed = 0;
            for (int i = 0; i < autos.Length; ++i)
            {
                AUTO_REAPER ar = autos[i];
                if (ar.lv > 0)
                {
                    float one = 0;
                    zUserData.Instance.GetAutoReaperSpeedEx(farmId, ar.lv, out one, out long cost);
                    speed += one * 0.8f * PlantAmount() / (169 * Plant2Bag());
                }
            }
            return seconds * multi * (GenCoef()) * speed;
        }

        public float GenBoxSpeedHost()
		{
			return GenBoxSpeedHostEx(GenCoef());
		}
		
		/// <summary>
		/// Host box rate: blade speed plus wheel speed minus the farm's plant resistance, raised to
		/// at least fix_min_reaper_speed. The same encourage and buff steps as the autos follow,
		/// capped at fix_max_reaper_speed. Unlike the autos there is no 0.8 factor.
		/// </summary>
		public float GenBoxSpeedHostEx(float multiplier)
		{
			float bladeforce = Instance.GetHostBladeSpeed();
			float wheelturnspeed = Instance.GetHostWheelSpeed();
			
			// plant resis
			float resis = Instance.GetPlantResis(farmId);
			
			// calc
			float final = Mathf.Max(zConfig.fix_min_reaper_speed, bladeforce + wheelturnspeed - resis);
            if (zUserData.Instance.IsAutoSpeedUpInEffect())
            {
                final = Mathf.Min(zConfig.fix_max_reaper_speed, final + zConfig.fix_reaper_speed_up);
            }
            int scale = zUserData.Instance.GetBuff(BUFF_TYPE.ALL_REAPER_SPEEDUP).GetBuffScale();
            final = Mathf.Min(zConfig.fix_max_reaper_speed, final * scale);
			return multiplier * final * PlantAmount() / (169*Plant2Box());
		}

		/// <summary>
		/// Builds a debug line with storage, boxes, carried boxes and the first two auto levels.
		/// For a farm that is not on screen it also shows each reaper's accumulated time against
		/// the seconds per box. It ends with each transporter's state and remaining seconds, cut to
		/// two decimals.
		/// </summary>
		public string GetDebugInfo()
		{
			double now = zTimeUtil.GetNowUtcTime();

			bool bCurFarm = zGameLogic.Instance().GetCurFarmID() == farmId;
			// autos[0] and autos[1] are read directly, so this needs at least two auto slots on
			// the farm.
			string debugInfo = string.Format("作物:{0},箱:{1},搬:{2},自动:{3}级,{4}级", cur_storage, GetBoxCnt(), loading_box_cnt, autos[0].lv, autos[1].lv);
			if(!bCurFarm)
			{
				if(Instance.host_reaper_in_farmId == farmId)
				{
					float nextPackT = 1/GenBoxSpeedHost();
		            debugInfo += string.Format("主:{0:0.0}/{1:0.0}|", Instance.calc_acc_time, nextPackT);
				}
				for(int i = 0;i<autos.Length;++i)
				{
					AUTO_REAPER auto = autos[i];
					if(auto.lv>0)
					{
						float nextPackT = 1/GenBoxSpeedAuto(i);
		            	debugInfo += string.Format("自动{0}:{1:0.0}/{2:0.0}|", i + 1, auto.calc_acc_time, nextPackT);
					}
				}
			}
	        
			for(int i = 0;i<transporters.Length;++i)
			{
				TRANSPORTOR trans = transporters[i];
				string oneT;
				if(trans.cur_state == TRANSPORTOR.TRANSPORTER_STATE.CAN_LOAD)
				{
					oneT = string.Format("\n   运{0}: 状态:{1} -> 结束: 直到有箱子", i + 1, zData.GetString(50001+(int)trans.cur_state));
				}
				else
				{
					oneT = string.Format("\n   运{0}: 状态:{1} -> 结束:{2}", i + 1, zData.GetString(50001+(int)trans.cur_state), ((int)((trans.state_end_timestamp - now)*100))/100.0f);
				}
				debugInfo += oneT;
			}
			return debugInfo;
		}
		//--------------------------------------
	}
    #endregion

    #region gameinterface
    /// <summary>
    /// Adds one input step of host harvesting. Boxes per second × deltaTime becomes plants, and the
    /// (long) cast drops the fraction. Example: 0.3 boxes × 50 = 15 plants, which takes storage
    /// from 95 to 110 and, with bags of 10, the bag count from 9 to 11. New bags spawn on screen
    /// for the current farm (-1 marks the host) and count toward an active challenge on a challenge
    /// farm. Exp is added for the full deltaTime even if no bag was finished.
    /// </summary>
    void __ProcessHostReaper(FarmData fd, double nowTime, bool isCurFarm, int plant2Bag, int plant2Box, float coef,
        CHALLENGE_STATE challenge_sta, double deltaTime, out double expAddFromHost)
    {
		expAddFromHost = 0;
		float hostBoxGain = fd.GenBoxSpeedHostEx(coef) * (float)deltaTime;
		int nPackOldHost = (int)(fd.cur_storage/plant2Bag);
		
		long newPlantHost = (long)(hostBoxGain * plant2Box);
		fd.cur_storage += newPlantHost;
		
		int nPackNowHost = (int)(fd.cur_storage/plant2Bag);
		if(nPackNowHost > nPackOldHost)
		{
			int delta = nPackNowHost - nPackOldHost;
			if(isCurFarm)
			{
				zFarmLand farm = zGameLogic.Instance().GetFarm();
				if(farm != null)
				{
					farm.Logic_AddBag(delta, -1);
				}
			}
			if(challenge_sta == zUserData.CHALLENGE_STATE.IN_PROCESS)
			{
				if(zUserData.Instance.challenge_farm1 == fd.farmId || zUserData.Instance.challenge_farm2 == fd.farmId)
				{
					Instance.AddChallenge(fd.farmId, delta);
				}
			}
            bool bHasDontKnow;
            Instance.CheckAchievementNotify(out bHasDontKnow);
        }
		
		int bladeLv = Instance.host_part_level[(int)SKIN_TYPE.BLADE];
		int wheelLv = Instance.host_part_level[(int)SKIN_TYPE.WHEEL];
		expAddFromHost = Instance.GetHostReaperPerSecond(bladeLv, wheelLv) * deltaTime;
    }

	/// <summary>
	/// One input step for a farm: host harvesting, then every bought auto that is not resting.
	/// Locked or missing farms give no plants and no exp.
	/// </summary>
	void _TickFarmInput(FarmData fd, double nowTime, bool isCurFarm, out double addExpInThisFarm)
	{
		addExpInThisFarm = 0;
		if(fd == null || fd.unlocked == 0)
		{
			return;
		}
		float coef = fd.GenCoef();
		CHALLENGE_STATE challenge_sta = Instance.GetChallengeState();
        int plant2Box = fd.Plant2Box();
        int plant2Bag = fd.Plant2Bag();
		// On the first step, when the field is still 0, one frame's deltaTime is used. After that
		// the step covers the whole gap since the last input tick, which is a little over one
		// second.
		double deltaTime = m_NextUpdateInputBeginTime > 0 ? nowTime - m_NextUpdateInputBeginTime : Time.deltaTime;
        if (Instance.host_reaper_in_farmId == fd.farmId)
        {
            double expAddFromHost = 0;
            if (Instance.host_reaper_cur_state == zUserData.REAPER_WORK_STATE.Working_Auto)
            {
                __ProcessHostReaper(fd, nowTime, isCurFarm, plant2Bag, plant2Box, coef, challenge_sta, deltaTime, out expAddFromHost);
            }
            else if(zGameLogic.Instance().IsHostReaperDoingValidMoveInCurrentScene())
            {
                __ProcessHostReaper(fd, nowTime, isCurFarm, plant2Bag, plant2Box, coef, challenge_sta, deltaTime, out expAddFromHost);
            }
			addExpInThisFarm += expAddFromHost;
        }
        //----------
        {
            // Loops up to the configured auto count, which is also the length the constructor gave
            // fd.autos.
            int nMaxAuto = Instance.GetMaxAutoReaperNum(fd.farmId);
            int i = 0;
            for (; i < nMaxAuto; ++i)
			{
				double expAuto = 0;
				AUTO_REAPER ar = fd.autos[i];
				if(ar.lv>0 && ar.rest == 0)
				{
					//
					float autoBoxGain = fd.GenBoxSpeedAutoEx(i, coef) * (float)deltaTime;
					int nPackOld = (int)(fd.cur_storage/plant2Bag);
					
					long newPlant = (long)(autoBoxGain * plant2Box);
					fd.cur_storage += newPlant;
					
					int nPackNow = (int)(fd.cur_storage/plant2Bag);
					if(nPackNow > nPackOld)
					{	
						int delta = nPackNow - nPackOld;
						if(challenge_sta == CHALLENGE_STATE.IN_PROCESS)
						{
							if(zUserData.Instance.challenge_farm1 == fd.farmId || zUserData.Instance.challenge_farm2 == fd.farmId)
							{
								Instance.AddChallenge(fd.farmId, delta);
							}
						}
                        if (isCurFarm)
                        {
							zFarmLand farm = zGameLogic.Instance().GetFarm();
							if(farm != null)
							{
								// The auto's index tells the farm scene which reaper produced the
								// bag.
								farm.Logic_AddBag(delta, i);
                            }
                        }
                        bool bHasDontKnow;
                        Instance.CheckAchievementNotify(out bHasDontKnow);
                    }
					// Exp per second comes from the auto table's "exp"+farmId column at the auto's
					// clamped level.
					expAuto = Instance.GetAutoReaperPerSecond(fd.farmId, ar.lv) * deltaTime;
				}
				addExpInThisFarm += expAuto;
			}
        }
	}
	
	/// <summary>
	/// Advances each transporter of an unlocked farm by at most one state per call, based on
	/// nowTime and the state's end timestamp. It raises a state-change event only for the farm on
	/// screen.
	/// </summary>
	void _TickFarmOutput(FarmData fd, double nowTime, bool isCurFarm)
	{
		if(fd == null || fd.unlocked == 0)
		{
			return;
		}
		for(int i = 0;i<zConfig.fix_transporter_count;++i)
		{
			TRANSPORTOR to = fd.transporters[i];
			TRANSPORTOR.TRANSPORTER_STATE originState = to.cur_state;
			switch(to.cur_state)
			{
			case TRANSPORTOR.TRANSPORTER_STATE.CAN_LOAD:
				{
					// Starts only when a full box is in storage, and takes exactly one box out at
					// once.
					if(fd.GetBoxCnt()>=1)
					{
						// 开始装载
						StartCarryingBox(fd.farmId, 1);
						to.BeginFetchingBox(nowTime);
					}
				}
				break;
			case TRANSPORTOR.TRANSPORTER_STATE.FETCHING_BOX:
				{
					// 如果搬箱子已经完成, 开始装货
					if(nowTime>=to.state_end_timestamp)
					{
						to.BeginLoad(nowTime);
					}
					else
					{
						// 1.75 s before the carry ends, the event fires once, on the tick whose
						// previous output tick was before that moment. With an end time of 10.0 it
						// fires on the first tick at or after 8.25.
						double showSoldBoxAtT = to.state_end_timestamp - 1.75;
						if(m_LastUpdateTimeOutput < showSoldBoxAtT && nowTime >= showSoldBoxAtT)
						{
							// should show sold box static change
							if(isCurFarm)
							{
								Dictionary<string, object> param = new Dictionary<string, object>();
								param.Add("transId", i);
								zEventManager.Instance.RaiseEvent(zEventManager.box_taken_by_worker, param);
							}
						}
					}
				}
				break;
			case TRANSPORTOR.TRANSPORTER_STATE.PUT_BOX_IN_TRUCK:
				{
					if(nowTime>=to.state_end_timestamp)
					{
						// sold
						DoSellOneBoxToTransporter(fd.farmId, i);
						int cap = GetTransporterCap(fd.farmId, i);
						if(to.box_loaded_cnt >= cap)
						{
							to.LeaveAndEnterCD(nowTime);
							if(isCurFarm)
							{
                                // The guide hook and the leave event fire only for the farm on
                                // screen, so a transporter leaving elsewhere cannot start the
                                // diamond recall guide.
                                Instance.OnTransporterLeave(i);
								zEventManager.Instance.RaiseEvent(zEventManager.transporter_leave, null);
							}
						}
						else
						{
							to.TransReturn();
                        }
					}
				}
				break;
			case TRANSPORTOR.TRANSPORTER_STATE.CD:
				{
					if(nowTime >= to.state_end_timestamp)
					{
						// At the end of the cooldown the truck comes back empty. Here the
						// on-screen check uses zGameLogic directly instead of isCurFarm.
						to.box_loaded_cnt = 0;
						to.TransReturn();
						{
							if(zGameLogic.Instance().GetCurFarmID() == fd.farmId)
							{
                                Instance.OnTransporterReturn(i);
								zEventManager.Instance.RaiseEvent(zEventManager.transporter_return, null);
							}
						}
					}
				}
				break;
			}
			// log all state change event
			if(originState!=to.cur_state&&isCurFarm)
			{
				Dictionary<string, object> param = new Dictionary<string, object>();
				param.Add("farmId", fd.farmId);
				param.Add("transId", i);
				zEventManager.Instance.RaiseEvent(zEventManager.transport_state_change_in_cur_scene, param);
			}
		}
	}
    
    /// <summary>
    /// Main per-frame update. While online, output steps run for every farm on every call, and
    /// input steps run only when more than 1 s has passed since the last one. Encourage, challenge
    /// and task checks run every 0.1 s. A day-change check runs every 10 s, even while offline.
    /// </summary>
    public void TickOnline()
    {
        double now = zTimeUtil.GetNowUtcTime();
        
		if(!bOffline)
		{
		 	int curFarmId = zGameLogic.Instance().GetCurFarmID();
			// Farms are numbered 1 to 9.
			for(int i = 0;i<zConfig.fix_farm_count;++i)
			{
				int farmId = i+1;
				//
				FarmData fd = GetFarmData(farmId);
				_TickFarmOutput(fd, now, curFarmId == farmId);
			}
			//
			if(now - m_NextUpdateInputBeginTime > 1)
            {
                double expAdd = 0;
                for (int i = 0; i < zConfig.fix_farm_count; ++i)
                {
                    double expByUpdate = 0;
                    int farmId = i + 1;
                    FarmData fd = GetFarmData(farmId);
                    _TickFarmInput(fd, now, farmId == curFarmId, out expByUpdate);
                    expAdd += expByUpdate;
                }
                if (expAdd > 0)
                {
                    // Exp from all farms is summed and then cut to a whole number, so a total of
                    // 2.9 adds 2.
                    Instance.AddExp((long)expAdd);
                }
                // Also the start of the next input step's deltaTime.
                m_NextUpdateInputBeginTime = now;
            }
			//
			m_LastUpdateTimeOutput = now;
			last_process_time = now;
            if(Instance.IsGuideFinished())
            {
                // Online time counts only after the main guide, while manual_auto_acc below always
                // counts.
                acc_online_time += Time.deltaTime;
            }
			manual_auto_acc += Time.deltaTime;
		}
		if(now - last_tick_encourage_time > 0.1f)
        {
            TickEncourage();
            TickChallenge();
            _TickChnTask(now);
            last_tick_encourage_time = now;
        }
		if(now - last_tick_day_time_time > 10)
		{
			// The first check only sets the baseline time.
			if(last_tick_day_time_time != 0)
			{
				System.DateTime date_now = zTimeUtil.s_dt_1970_utc + TimeSpan.FromSeconds(now);
				System.DateTime date_last = zTimeUtil.s_dt_1970_utc + TimeSpan.FromSeconds(last_tick_day_time_time);
				
				System.DateTime date_now_local = TimeZone.CurrentTimeZone.ToLocalTime(date_now); 
				System.DateTime date_last_local = TimeZone.CurrentTimeZone.ToLocalTime(date_last);
				
				// The two times are compared as local calendar days, so the refresh follows the
				// device's time zone and not UTC.
				if(date_now_local.DayOfYear != date_last_local.DayOfYear)
				{
					Instance.RefreshEncourageCrossDay();
				}
			}
			last_tick_day_time_time = now;
		}
    }

    /// <summary>
    /// Calls the encourage's debug trigger and passes on its result.
    /// </summary>
    public bool Debug_FastFillTrans(zEncourageReward.ENCOURAGE_TYPE encourageType)
    {
        return Instance.mAllEncourages[(int)encourageType].TakeEffectDebug();
    }
    //--------------------------------------------------
    public bool CheckEncourage(zEncourageReward.ENCOURAGE_TYPE encourageType)
    {
        if (!IsEncourageUnlocked())
            return false;

        return mAllEncourages[(int)encourageType].IsConditionOK();
    }

	public bool EncourageTakeEffect(zEncourageReward.ENCOURAGE_TYPE encourageType)
	{
		return mAllEncourages[(int)encourageType].TakeEffect();
	}
    /// <summary>
    /// The as-cast yields null if the DOUBLE_PRICE slot holds another reward type, and the method
    /// then returns false.
    /// </summary>
    public bool DoublePriceTakeEffectWithoutCost(long duration)
    {
        zEncourage_DoublePrice doublePrice = mAllEncourages[(int)zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE] as zEncourage_DoublePrice;
        if(doublePrice == null)
        {
            return false;
        }
        return doublePrice.TakeEffectWithoutCost(duration);
    }

	public void EncourageCancel(zEncourageReward.ENCOURAGE_TYPE encourageType)
	{
		mAllEncourages[(int)encourageType].Cancel();
	}

    public bool IsDoublePriceEncourageInEffect()
    {
        return mAllEncourages[(int)zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE].IsInEffect();
    }

	public bool IsEncourageInEffect(zEncourageReward.ENCOURAGE_TYPE nType)
	{
		return mAllEncourages[(int)nType].IsInEffect();
	}

    /// <summary>
    /// Returns 0 when the double price is not active. The offline gain formulas then treat it as
    /// ended before the offline window began.
    /// </summary>
    public double GetDoublePriceEndTime()
    {
        zEncourage_DoublePrice doublePrice = (zEncourage_DoublePrice)mAllEncourages[(int)zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE];
        if (doublePrice.IsInEffect())
        {
            return doublePrice.GetEndTime();
        }
        return 0;
    }
    /// <summary>
    /// Direct cast, so the AUTO_SPEED_UP slot must hold a zEncourage_AutoSpeedUp.
    /// </summary>
    public bool IsAutoSpeedUpInEffect()
    {
        zEncourage_AutoSpeedUp autoSpeedUp = (zEncourage_AutoSpeedUp)mAllEncourages[(int)zEncourageReward.ENCOURAGE_TYPE.AUTO_SPEED_UP];
        return autoSpeedUp.IsInEffect();
    }
    public double GetAutoSpeedUpEndTime()
    {
        zEncourage_AutoSpeedUp autoSpeedUp = (zEncourage_AutoSpeedUp)mAllEncourages[(int)zEncourageReward.ENCOURAGE_TYPE.AUTO_SPEED_UP];
        if (autoSpeedUp.IsInEffect())
        {
            return autoSpeedUp.GetEndTime();
        }
        return 0;
    }

    /// <summary>
    /// 0 or less means no timed cancel is set, as TickEncourage checks.
    /// </summary>
    public double GetTimeupCancelTime(zEncourageReward.ENCOURAGE_TYPE nType)
    {
        return mAllEncourages[(int)nType].GetAutoCancelTime();
    }
    public void MarkTimeupCancel(zEncourageReward.ENCOURAGE_TYPE nType, bool bMark)
    {
        mAllEncourages[(int)nType].MarkAutoCancel(bMark);
    }

    public void GetEncourageRewardCounts(zEncourageReward.ENCOURAGE_TYPE nType, out int nAlready, out int nMax)
    {
        nAlready = mAllEncourages[(int)nType].GetAlreadyCount();
        nMax = mAllEncourages[(int)nType].GetMaxCount();
    }

    //----------------------------------------------------------------------------
    public int GetMaxLimit(string limitKey)
    {
        // Reads the limitKey column from the first row the enumeration reaches, and returns 0 for
        // an empty table. Every level clamp in this class depends on these caps.
        JsonData cfgData = zData.GetDataTable("EXP_LV_LIMIT");                           
        foreach(string key in cfgData.Keys)
        {
            return (int)(cfgData[key][limitKey]);
        }
        return 0;
    }

    /// <summary>
    /// The number of EXP_AUTO_BUY rows for the farm. It throws for a farm with no rows or before
    /// Load has filled the cache.
    /// </summary>
    public int GetMaxAutoReaperNum(int farmId)
    {
        return cache_EXP_AUTO_BUY[farmId].Count; 
    }
    /// <summary>
    /// Host exp per second is the blade row's exp plus the wheel row's exp. The body level does not
    /// change it.
    /// </summary>
    public double GetHostReaperPerSecond(int bladeLv, int wheelLv)
    {
        double bladeExp = zUtils.JsonToDouble(zData.GetData("EXP_BLADE_LVUP", bladeLv.ToString(), "exp" ));
        double wheelExp = zUtils.JsonToDouble(zData.GetData("EXP_WHEEL_LVUP", wheelLv.ToString(), "exp" ));
        return bladeExp + wheelExp; 
    }
    /// <summary>
    /// Clamped the same way as the auto speed, reading "exp"+farmId.
    /// </summary>
    public double GetAutoReaperPerSecond(int farmId, int autoLv)
    {
        JsonData tableData = zData.GetDataTable("EXP_AUTO_LVUP");
        int maxLimit = GetMaxLimit("auto");
        if(autoLv > maxLimit)
        {
            autoLv = maxLimit;
        }
        return zUtils.JsonToDouble(tableData[autoLv.ToString()]["exp" + farmId]); 
    }
	public int GetDailyRewardGotCount()
	{
		return daily_reward_count;
	}
	/// <summary>
	/// True when the last claim and the current time fall on the same day, as zUtils.IsSameDay
	/// decides.
	/// </summary>
	public bool HasGotRewardToday()
	{
		return zUtils.IsSameDay(zTimeUtil.GetNowUtcTime(), last_daily_reward_get_time);
	}
	public float GetDoublePriceScale()
    {
        return double_price_scale;
    }
	public double GetLastLoginTime()
	{
		return last_login_time;
	}
    /// <summary>
    /// One login-reward row. Its "double" column is loaded into doublebuff.
    /// </summary>
    public class EXP_LOGIN_VAR
    {
        public int id;
        public string name;
        public string explain;
        public int gold;
        public int diamond;
        public int doublebuff;
        public int limit;
        public int hostskin;
        public int bladeskin;
        public int wheelskin;

        public void Load(JsonData data)
        {
            id = (int)data["id"];
            name = (string)data["name"];
            explain = (string)data["explain"];
            gold = (int)data["gold"];
            diamond = (int)data["diamond"];
            doublebuff = (int)data["double"];
            limit = (int)data["limit"];
            hostskin = (int)data["hostskin"];
            bladeskin = (int)data["bladeskin"];
            wheelskin = (int)data["wheelskin"];
        }
    }
    private Dictionary<int, EXP_LOGIN_VAR> _expLoginCache = new Dictionary<int, EXP_LOGIN_VAR>();

	/// <summary>
	/// Each day id is read from the table once and then served from the cache.
	/// </summary>
	public EXP_LOGIN_VAR GetExpLogin(int dayID)
    {
        EXP_LOGIN_VAR v = null;
        if(!_expLoginCache.TryGetValue(dayID, out v))
        {
            JsonData cfgData = zData.GetDataTable("EXP_LOGIN");
            v = new EXP_LOGIN_VAR();
            v.Load(cfgData[dayID.ToString()]);
            _expLoginCache[dayID] = v;
        }
        return v;
    }

    /// <summary>
    /// The guide counts as finished at steps 2005 to 2999 (the branch started at 2001 for
    /// transporter 0) or at 3006 to 3999 (the branch started at 3001). For example, 2004 is
    /// unfinished, 2005 is finished, and 0 counts as unfinished.
    /// </summary>
    public bool IsDiamondRecallGuideFinished()
    {
        if (diamond_guide_step < 3000 && diamond_guide_step >= 2005)
        {
            return true;
        }
        if (diamond_guide_step < 4000 && diamond_guide_step >= 3006)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only while a started branch has not yet reached its finishing step.
    /// </summary>
    public bool IsInDiamondRecallGuide()
    {
        // not started
        if(diamond_guide_step == 0)
        {
            return false;
        }
        return !IsDiamondRecallGuideFinished();
    }

    /// <summary>
    /// Starts the diamond recall guide when a transporter leaves the current farm. The guide must
    /// not have started yet, no transporter may be tracked, the main and challenge guides must be
    /// finished, and the 7-day login panel must not be showing. Transporter 0 starts at step 2001
    /// and any other at 3001.
    /// </summary>
    public void OnTransporterLeave(int transIdx)
    {
        if (diamond_guide_step == 0 && diamond_guide_leave_transporter_idx < 0 && IsGuideFinished() && ChallengeGuideStep() == CHALLENGE_GUIDE_STEP.CHALLENGE_GUIDE_FINISHED
            && !zUIMan.Instance().IsShow("ui/prefabs/ui_login_7days"))
		{
            diamond_guide_leave_transporter_idx = transIdx;
            if (transIdx == 0)
            {
                diamond_guide_step = 2001;
            }
            else
            {
                diamond_guide_step = 3001;
            }
			zUIGuideMan.Instance.StartGuide(diamond_guide_step);
        }
    }

    /// <summary>
    /// If the tracked transporter comes back while the guide is unfinished, the step goes back to 0
    /// and the guide stops, so it can start again on the next departure.
    /// </summary>
    public void OnTransporterReturn(int transIdx)
    {
        if(diamond_guide_leave_transporter_idx == transIdx)
		{
			diamond_guide_leave_transporter_idx = -1;
			if(IsInDiamondRecallGuide())
			{
				diamond_guide_step = 0;
				zUIGuideMan.Instance.ForceStopGuide();
			}
		}
    }


    /// <summary>
    /// True when the current main step's "key" contains "home", ignoring case. Without guide data
    /// it is false.
    /// </summary>
    public bool IsHomeStep()
    {
        if(mGuideData != null)
        {
            string key = guide_step.ToString();
            if(mGuideData.ContainsKey(key))
            {
                JsonData oneCfg = mGuideData[key];
				if(oneCfg.ContainsKey("key") && oneCfg["key"].ToString().ToLower().Contains("home"))
				{
					return true;
				}
            }
        }
        return false;
    }

    /// <summary>
    /// If the config row for curStep has a non-empty "tokey", returns the first step whose "key"
    /// matches it; otherwise it returns curStep unchanged. Needs mGuideData, which Load loads
    /// before LoadT. int.Parse throws if a matching step key is not a number.
    /// </summary>
    private int TryAdjustCurStep(int curStep)
    {
        // if previous step is not jump , then no need to jump
        string previousJumpKey = "";
        string key = curStep.ToString();
        if(mGuideData.ContainsKey(key))
        {
            JsonData oneCfg = mGuideData[key];
            if(oneCfg.ContainsKey("tokey"))
            {
                previousJumpKey = oneCfg["tokey"].ToString();
                if(previousJumpKey.Length > 0)
                {
                    foreach(string tmpKey in mGuideData.Keys)
                    {
                        JsonData tmpCfg = mGuideData[tmpKey];
                        if(tmpCfg.ContainsKey("key") && tmpCfg["key"].ToString() == previousJumpKey)
                        {
                            Debug.LogWarning(string.Format("Jump from {0} to {1}", curStep, tmpKey));
                            return int.Parse(tmpKey);
                        }
                    }
                }
            }
        }
        return curStep;
    }
    /// <summary>
    /// Runs after loading, so a save resumes at a step's jump target. An unfinished diamond guide
    /// is cleared to 0 and can start again.
    /// </summary>
    private void AdjustSavedGuideStep()
    {
        this.guide_step = this.TryAdjustCurStep(this.guide_step);
        this.challenge_guide_step = this.TryAdjustCurStep(this.challenge_guide_step);
        if(!this.IsDiamondRecallGuideFinished())
        {
            this.diamond_guide_step = 0;
        }
    }

    /// <summary>
    /// Loads the guide table from Resources once. It counts keys below 1000 as the main guide's
    /// length and stores the last key in 1000 to 1999 that the enumeration reaches as the challenge
    /// finish step. int.Parse throws on a key that is not a number.
    /// </summary>
    private void _lazyInitGuideData()
    {
        if(this.mGuideData == null)
        {
            TextAsset textAsset = Resources.Load("data/guide") as TextAsset;
            this.mGuideData = JsonMapper.ToObject(textAsset.text)["EXP_GUIDE_CFG"];            
            this.cfg_MaxGuideStep = 0;
			this.cfg_MaxChallengeSteps = 0;
            foreach(string key in mGuideData.Keys)
            {
                int s = int.Parse(key);
                if(s < 1000)
                {
                    this.cfg_MaxGuideStep++;
                }
				else if(s < 2000)
				{
					this.cfg_MaxChallengeSteps = s;
				}
            }
        }
    }
    
    /// <summary>
    /// Stores the step in the field for its range. Steps of 4000 and above only log an error, and
    /// the event fires in every case.
    /// </summary>
    public void RecordGuideData(int guideIdx)
    {
        if(guideIdx < 1000)
        {
            guide_step = guideIdx;
        }
        else if(guideIdx < 2000)
        {
            challenge_guide_step = guideIdx;
        }
        else if(guideIdx < 4000)
        {
            diamond_guide_step = guideIdx;
        }
        else
        {
            Debug.LogError("not found step" + guideIdx);
        }
        zEventManager.Instance.RaiseEvent(zEventManager.guide_state_changed, null);
    }

    JsonData mGuideData;
    public JsonData GetGuideData()
    {
        this._lazyInitGuideData();
        return this.mGuideData;
    }

	/// <summary>
	/// Body level must first reach challenge_unlock_min_lv. With bGoon true, any unfinished state,
	/// not triggered or in progress, may show; with bGoon false, only a guide that has never
	/// started. In both cases the challenge must be open to join.
	/// </summary>
	public bool ShouldShowChallengeGuide(bool bGoon)
	{
		if(host_part_level[(int)SKIN_TYPE.BODY] < zConfig.challenge_unlock_min_lv)
		{
			return false;
		}
		if(bGoon)
		{
			if(ChallengeGuideStep()==CHALLENGE_GUIDE_STEP.CHALLENGE_GUIDE_FINISHED)
				return false;
		}
		else
		{
			if(ChallengeGuideStep()!=CHALLENGE_GUIDE_STEP.CHALLENGE_GUIDE_NOT_TRIG)
				return false;
		}

		if(GetChallengeState() == CHALLENGE_STATE.CAN_ATTEND)
		{
			return true;
		}
		return false;
	}

	//----------------------------------------------
	public bool IsGuideFinished()
    {
        return guide_step >= cfg_MaxGuideStep;
    }

    public bool IsEncourageUnlocked()
    {
        return IsGuideFinished();
    }
    public bool IsSettingUnlocked()
    {
        return true;
    }

    public bool IsHomeUnlocked()
    {
        return guide_step >= cfg_home_unlock;
    }
    public bool IsBoxUnlock()
    {
        // A fixed step threshold, not one of the cfg_ fields.
        return guide_step >= 7;
    }
    public bool IsTransporterUnlocked()
    { 
        return guide_step >= cfg_transporter_unlock;
    }
    public bool IsAutoUnlocked()
    {
        return guide_step >= cfg_autoreaper_unlock;
    }
    public bool IsOfflineGainUnlocked()
    {
        return IsGuideFinished();
    }
    public bool IsAutoManuallySwitchUnlocked()
    {
		return guide_step >= cfg_auto_manual_unlock;
    }
    public bool IsHostReaperUIUnlock()
    {
        // A fixed step threshold, like IsBoxUnlock.
        return this.guide_step >= 10;
    }
    public bool IsTaskUIUnlock()
    {
        return guide_step >= cfg_task_unlock;
    }
	
    public bool IsAchievementUnlock()
    {
        return IsGuideFinished();
    }
	
	public CHALLENGE_GUIDE_STEP ChallengeGuideStep()
	{
		if(challenge_guide_step == 0)
		{
			return CHALLENGE_GUIDE_STEP.CHALLENGE_GUIDE_NOT_TRIG;
		}
		if(challenge_guide_step >= cfg_MaxChallengeSteps)
		{
			return CHALLENGE_GUIDE_STEP.CHALLENGE_GUIDE_FINISHED;
		}
		return CHALLENGE_GUIDE_STEP.CHALLENGE_GUIDE_ING;
	}
	//------------------------------------------------
    private long GenUserID()
    {
        return 1000000000 + UnityEngine.Random.Range(100, 99999999);
    }

    /// <summary>
    /// Sets up a new player: all parts at level 1 wearing the first skin of each table, zero
    /// currency, every farm created, and only farm 1 unlocked. mFarmMap.Add throws if farms already
    /// exist, so this runs once, on a fresh map.
    /// </summary>
    void LoadDefaultData()
    {
        host_part_level[0] = 1;
        host_part_level[1] = 1;
        host_part_level[2] = 1;
        host_part_skin[0] = init_res_id[0]; 
        host_part_skin[1] = init_res_id[1]; 
        host_part_skin[2] = init_res_id[2]; 
		
        userID = GenUserID();

        money = 0;
		diamond = 0;
        host_exp = 0;
        this.extra_money_for_exp = 0; 
        host_reaper_in_farmId = 1;
        this.first_login_time = zTimeUtil.GetNowUtcTime();
        last_process_time = zTimeUtil.GetNowUtcTime();

        last_scene_id = 1;

        calc_acc_time = 0;

        for (int i = 0; i < zConfig.fix_farm_count; ++i)
        {
            int farmId = i + 1;
            FarmData fd = new FarmData(farmId);
            mFarmMap.Add(farmId, fd);
        }
        mFarmMap[1].unlocked = 1;

        if(zUtils.g_showOnGUI_DebugInfo)
		{
			debug_test();
		}
    }

    /// <summary>
    /// Startup order matters here. First the skin caches and the auto-buy cache are built, because
    /// FarmData and the default skins read them. Then the guide data and achievement config load.
    /// Then the save file is read, or defaults are created and saved at once. Returns true in every
    /// case shown, since load errors are only logged.
    /// </summary>
    public bool Load()
    {
		__BuildOneLvUp("EXP_HOST_LVUP", SKIN_TYPE.BODY);
		__BuildOneLvUp("EXP_BLADE_LVUP", SKIN_TYPE.BLADE);
		__BuildOneLvUp("EXP_WHEEL_LVUP", SKIN_TYPE.WHEEL);
		{
			JsonData loadedData = zData.GetDataTable("EXP_AUTO_BUY");
			// Reads rows "1" to "100" and stops at the first missing key, so rows past a gap or
			// past 100 are ignored.
			for (int i = 0; i < 100; ++i)
		    {
		        string key = (i + 1).ToString();
		        if(!loadedData.ContainsKey(key))
		        {
		            // already read all
		            break;
		        }
		        JsonData oneData = loadedData[key];
				__addCache(oneData);
		    }
		}


        Debug.Log("performing UserData.Load");
        string savePath = zConfig.user_save_file();
        this._lazyInitGuideData();
		_PrepareAchievementCfg();
        // try to load
        if (!File.Exists(savePath))
        {
            LoadDefaultData();
			Save();
        }
        else
        {
            LoadT();
        }
        // The debug switch forces all three guides past their end after loading.
        if (zConfig.debug_skip_guide)
        {
            this.guide_step = 63;
            this.challenge_guide_step = 1004;
            this.diamond_guide_step = 3006;
        }
        Debug.Log("performing UserData.Loaded");
        return true;
    }

    /// <summary>
    /// Writes the full state into one JSON object and then replaces the save file. Any exception
    /// before the write is logged and leaves the old file as it was.
    /// </summary>
    public void SaveT()
    {
        JsonData saveData = new JsonData();
        try
        {
            saveData["version"] = version;
            saveData["host_part_level_0"] = (int)host_part_level[0];
            saveData["host_part_level_1"] = (int)host_part_level[1];
            saveData["host_part_level_2"] = (int)host_part_level[2];
            saveData["host_part_skin_0"] = (int)host_part_skin[0];
            saveData["host_part_skin_1"] = (int)host_part_skin[1];
            saveData["host_part_skin_2"] = (int)host_part_skin[2];
            SaveBuff(saveData);
            SaveTask(saveData);
            SaveChnTask(saveData);

            // directly unlocks
            for (int i = 0; i < host_skin_directly_unlock.Length; ++i)
            {
                // Empty or null lists are left out, and LoadT then leaves those slots as they are.
                if (host_skin_directly_unlock[i] != null && host_skin_directly_unlock[i].Count > 0)
                {
                    JsonData jdDirectUnlocks = new JsonData();
                    for (int j = 0; j < host_skin_directly_unlock[i].Count; ++j)
                    {
                        // Ids are stored under the keys "0", "1", and so on, and read back by
                        // position.
                        jdDirectUnlocks[j.ToString()] = (int)host_skin_directly_unlock[i][j];
                    }
                    saveData["host_skin_directly_unlock_" + i] = jdDirectUnlocks;
                }
            }
            saveData["host_exp"] = host_exp;
            saveData["money"] = money;
			saveData["diamond"] = diamond;
			saveData["extra_money_for_exp"] = extra_money_for_exp;
            saveData["host_reaper_in_farmId"] = host_reaper_in_farmId;
            saveData["host_reaper_cur_state"] = (int)host_reaper_cur_state;
            saveData["host_rest"] = (int)host_rest;
            saveData["last_process_time"] = last_process_time;
            saveData["offline_time"] = offline_time;
            saveData["last_scene_id"] = last_scene_id;
            saveData["calc_acc_time"] = calc_acc_time;
            saveData["id"] = userID;
            // While bShowAD is set, the volume keys are left out, so the next load falls back to 1
            // for both.
            if(!bShowAD)
            {
                saveData["bgm"] = (double)setting_bgm;
                saveData["sfx"] = (double)setting_sfx;
            }
            saveData["shake"] = setting_shake;
            saveData["notify"] = setting_notify;
            saveData["mode_acc"] = manual_auto_acc;
            saveData["init_tm"] = first_login_time;
			saveData["last_login"] = this_login_time;
			saveData["daily_cnt"] = daily_reward_count;
			saveData["daily_time"] = last_daily_reward_get_time;
            saveData["double_price_scale"] = (double)double_price_scale;
			saveData["camdist"] = (double)camera_dist;

            // Every farm id from 1 to fix_farm_count must be in mFarmMap, or the indexer throws
            // and nothing is written.
            for (int i = 0; i < zConfig.fix_farm_count; ++i)
            {
                int farmId = i + 1;
                FarmData fd = mFarmMap[farmId];
                JsonData jdFarm = new JsonData();
                fd.SaveT(jdFarm);
                saveData["farm" + farmId] = jdFarm;
            }
			for(int i = 0;i<mAllEncourages.Length;++i)
			{
				JsonData jdEncourage = new JsonData();
				mAllEncourages[i].SaveT(jdEncourage);
				saveData["encourage" + i] = jdEncourage;
			}
			
            saveData["c_start"] = challenge_last_start_time;
            saveData["c_end"] = challenge_last_end_time;
            saveData["c_next"] = challenge_next_ready_time;
            saveData["c_f1"] = challenge_farm1;
            saveData["c_f2"] = challenge_farm2;
            saveData["c_c1"] = challenge_cur1;
            saveData["c_c2"] = challenge_cur2;
            saveData["c_n1"] = challenge_need1;
            saveData["c_n2"] = challenge_need2;
            saveData["c_coin"] = challenge_reward_coin;
            saveData["c_diamond"] = challenge_reward_diamond;
            saveData["guide"] = guide_step;
            saveData["guide2"] = challenge_guide_step;
            saveData["guide3"] = diamond_guide_step;
            SaveAchievement(saveData);

            string saveStr = saveData.ToJson();
            File.WriteAllText(zConfig.user_save_file(), saveStr);
        }
        catch (System.Exception exp)
        {
            Debug.LogError("error when save:" + exp);
        }
    }

    /// <summary>
    /// Reads the save back field by field. The first exception, such as a required key missing,
    /// stops loading, leaves the later fields at their current values, and is only logged.
    /// </summary>
    public void LoadT()
    {
        try
        {
            string saveStr = File.ReadAllText(zConfig.user_save_file());
            JsonData loadedData = JsonMapper.ToObject(saveStr);
            // A key that an older save lacks keeps its default, so the farms below are still read.
            host_part_level[0] = (byte)zUtils.ReadJsonInt(loadedData, "host_part_level_0", host_part_level[0]);
            host_part_level[1] = (byte)zUtils.ReadJsonInt(loadedData, "host_part_level_1", host_part_level[1]);
            host_part_level[2] = (byte)zUtils.ReadJsonInt(loadedData, "host_part_level_2", host_part_level[2]);
            host_part_skin[0] = (byte)zUtils.ReadJsonInt(loadedData, "host_part_skin_0", host_part_skin[0]);
            host_part_skin[1] = (byte)zUtils.ReadJsonInt(loadedData, "host_part_skin_1", host_part_skin[1]);
            host_part_skin[2] = (byte)zUtils.ReadJsonInt(loadedData, "host_part_skin_2", host_part_skin[2]);

            LoadBuff(loadedData);
            LoadTask(loadedData);
            LoadChnTask(loadedData);

            // directly unlocks
            for (int i = 0; i < host_skin_directly_unlock.Length; ++i)
            {
                string key = "host_skin_directly_unlock_" + i;
                if (loadedData.ContainsKey(key))
                {
                    JsonData jdDirectUnlocks = loadedData[key];
                    host_skin_directly_unlock[i] = new List<byte>(jdDirectUnlocks.Count);
                    for (int j = 0; j < jdDirectUnlocks.Count; ++j)
                    {
                        host_skin_directly_unlock[i].Add((byte)((int)jdDirectUnlocks[j]));
                    }
                }
            }
            host_exp = zUtils.ReadJsonLong(loadedData, "host_exp", host_exp);
            money = zUtils.ReadJsonLong(loadedData, "money", money);
			diamond = zUtils.ReadJsonLong(loadedData, "diamond", diamond);
            extra_money_for_exp = zUtils.ReadJsonLong(loadedData, "extra_money_for_exp", extra_money_for_exp);
            host_reaper_in_farmId = zUtils.ReadJsonInt(loadedData, "host_reaper_in_farmId", host_reaper_in_farmId);
            host_reaper_cur_state = (REAPER_WORK_STATE)((int)_Read(loadedData, "host_reaper_cur_state"));
            host_rest = (byte)((int)_Read(loadedData, "host_rest"));
            last_process_time = _ReadDouble(loadedData, "last_process_time");
            offline_time = zUtils.ReadJsonDouble(loadedData, "offline_time");
            last_scene_id = (int)_Read(loadedData, "last_scene_id");
            calc_acc_time = (float)_ReadDouble(loadedData, "calc_acc_time");
            setting_bgm = (float)zUtils.ReadJsonDouble(loadedData, "bgm", 1);
            setting_sfx = (float)zUtils.ReadJsonDouble(loadedData, "sfx", 1);
            setting_shake = zUtils.ReadJsonInt(loadedData, "shake", 1);
            setting_notify = zUtils.ReadJsonInt(loadedData, "notify");
            manual_auto_acc = zUtils.ReadJsonDouble(loadedData, "mode_acc");
            this.first_login_time = zUtils.ReadJsonDouble(loadedData, "init_tm");
            // An old save without init_tm takes the current time as its first login.
            if (this.first_login_time == 0)
            {
                this.first_login_time = zTimeUtil.GetNowUtcTime();
            }
			this.last_login_time = zUtils.ReadJsonInt(loadedData, "last_login");
			this.this_login_time = zTimeUtil.GetNowUtcTime();
			this.daily_reward_count = zUtils.ReadJsonInt(loadedData, "daily_cnt");
			this.last_daily_reward_get_time = zUtils.ReadJsonDouble(loadedData, "daily_time");
            this.double_price_scale = (float)zUtils.ReadJsonDouble(loadedData, "double_price_scale", 1.0);
			this.camera_dist = (float)zUtils.ReadJsonDouble(loadedData, "camdist");
            // A stored scale below 1 is raised to 1.
            if (this.double_price_scale < 1.0)
            {
                this.double_price_scale = 1.0f;
            }
            userID = zUtils.ReadJsonLong(loadedData, "id");
            // Saves without an id get a new random one.
            if(userID == 0)
            {
                userID = GenUserID();
            }
            for (int i = 0; i < zConfig.fix_farm_count; ++i)
            {
               
                int farmId = i+1;
                JsonData jdFarm = loadedData["farm" + farmId];
                // Farms are reused when LoadDefaultData or an earlier load already created them;
                // otherwise they are created here before loading.
                if (mFarmMap.ContainsKey(farmId))
                {
                    mFarmMap[farmId].LoadT(jdFarm);
                }
                else
                {
                    FarmData fd = new FarmData(farmId);
                    mFarmMap.Add(farmId, fd);
                    fd.LoadT(jdFarm);
                }
            }
            for(int i = 0;i<mAllEncourages.Length;++i)
            {
                // Missing encourage entries keep their constructed state.
                if(loadedData.ContainsKey("encourage"+i))
				{
					mAllEncourages[i].LoadT(loadedData["encourage"+i]);
				}
            }
            this.challenge_last_start_time = zUtils.ReadJsonDouble(loadedData, "c_start");
			this.challenge_last_end_time_real = zUtils.ReadJsonDouble(loadedData, "c_end");
			this.challenge_next_ready_time = zUtils.ReadJsonDouble(loadedData, "c_next");
            
			//compatible
			if(challenge_last_end_time != 0 && challenge_next_ready_time == 0)
			{
				// For saves without c_next, the ready time is rebuilt as the end time plus the
				// finish cooldown.
				challenge_next_ready_time = challenge_last_end_time + this.cfg_Challenge_cd_time_finish;
			}
            this.challenge_farm1 = zUtils.ReadJsonInt(loadedData, "c_f1");
            this.challenge_farm2 = zUtils.ReadJsonInt(loadedData, "c_f2");
            this.challenge_cur1 = zUtils.ReadJsonInt(loadedData, "c_c1");
            this.challenge_cur2 = zUtils.ReadJsonInt(loadedData, "c_c2");
            this.challenge_need1 = zUtils.ReadJsonInt(loadedData, "c_n1");
            this.challenge_need2 = zUtils.ReadJsonInt(loadedData, "c_n2");
            this.challenge_reward_coin = zUtils.ReadJsonInt(loadedData, "c_coin");
            this.challenge_reward_diamond = zUtils.ReadJsonInt(loadedData, "c_diamond");
            this.guide_step = zUtils.ReadJsonInt(loadedData, "guide");
            this.challenge_guide_step = zUtils.ReadJsonInt(loadedData, "guide2");
            this.diamond_guide_step = zUtils.ReadJsonInt(loadedData, "guide3");
            // Runs after all three guide fields are read; the guide data it needs was loaded by
            // Load before LoadT.
            this.AdjustSavedGuideStep();
            this._lazyInitGuideData();
			
			LoadAchievement(loadedData);
        }
        catch (System.Exception exp)
        {
            Debug.LogError("error when load:" + exp);
        }
    }

    /// <summary>
    /// Saving goes through SaveT, so the same exception handling applies.
    /// </summary>
    public void Save()
    {
        SaveT();
    }
	#endregion
    //
    #region OFF_ONLINE
    bool bOffline = false;
    public bool IsOffline()
    {
        return bOffline;
    }
    /// <summary>
    /// Stops the farm updates in TickOnline, records when the app went offline, and saves.
    /// </summary>
    public void Offline()
    {
        bOffline = true;
        offline_time = zTimeUtil.GetNowUtcTime();
        Save();
    }
    /// <summary>
    /// Called when the app comes back. After more than 30 s away, with offline gain unlocked and no
    /// ad shown, it queues the offline panel with an estimate capped at fix_max_offline_time; the
    /// coins are not added here but passed to the panel. It then moves the input timer past the
    /// offline span, checks the 7-day reward and checks for a channel task.
    /// </summary>
    public void Online()
    {
        double now = zTimeUtil.GetNowUtcTime();
		online_time = now;
        if(offline_time != 0 && offline_time < now && Instance.show_ad_time == 0.0)
        {
            double deltaTime = now - offline_time;
            // Absences of 30 s or less produce no panel.
            if(deltaTime > 30)
            {
                if(IsOfflineGainUnlocked())
                {
                    double cappedDeltaTime = Math.Min(zConfig.fix_max_offline_time, deltaTime);
                    long moneyGain = (long)(Offline_GetCalcMoneyWithTime(cappedDeltaTime));
                    ui_mainmenu_hud.AddLoadedCallback(()=>{
                        string path = "ui/prefabs/ui_offline";
                        zUIMan.Instance().ShowUIExQueue(path, () => {
                        zUIMan.Instance().ShowUIEx(path, new zUIMan.UILoadedCallback((ui_base ui) =>
                        {
                            (ui as ui_offline).SetParam(deltaTime, moneyGain);
                            }));
                        });
                    });
                }
          
            }
        }
        // Cleared after every return, so an ad only suppresses the offline panel once.
        Instance.show_ad_time = 0.0;
        CheckToShow7DayReward();
        bOffline = false;

        if(m_NextUpdateInputBeginTime > 0 && online_time > offline_time)
        {
            // Moving the start forward by the time away means the next input step covers only
            // online time.
            m_NextUpdateInputBeginTime += online_time - offline_time;
        }

        bool bNewTask = _TryCheckChnTask();
        if(this.m_isFirstTimeOnline)
        {
            this.m_bIsChannelTaskUser = bNewTask;
        }
        this.m_isFirstTimeOnline = false;
    }

    /// <summary>
    /// Looks for a channel token in two places. Clipboard text wrapped in '#' is handled once: the
    /// last handled text is kept in a file, and the same text again is skipped. Then a file holding
    /// open-url content is handled and always deleted. Returns true if either source produced a
    /// task.
    /// </summary>
    private bool _TryCheckChnTask()
    {
        string content = zUtils.GetSystemClipBoard();
        if (content.Length > 1 && content.StartsWith("#") && content.EndsWith("#"))
        {
            string path = UnityEngine.Application.persistentDataPath + "/last_clip_board_info";
            string lastContent = "";
            if (File.Exists(path))
            {
                lastContent = System.IO.File.ReadAllText(path);
            }
            if (!lastContent.Equals(content))
            {
                System.IO.File.WriteAllText(path, content);
                // Strips the leading and trailing '#' before the text is parsed.
                string strTrimmed = content.Substring(1, content.Length - 2);
                if (_tryHandleChnTextInner(strTrimmed, true))
                {
                    return true;
                }
            }
            else
            {
                Debug.Log("already handled this content");
            }
        }
        string openUrlPath = UnityEngine.Application.persistentDataPath + "/on_open_url_content";
        if (File.Exists(openUrlPath))
        {
            string strContent = System.IO.File.ReadAllText(openUrlPath);
            bool bRecv = _tryHandleChnTextInner(strContent, false);
            System.IO.File.Delete(openUrlPath);
            if (bRecv)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Accepts text containing the scheme prefix in either capitalisation. The "?token=" prefix is
    /// removed and the rest is passed to OnChannelTask. Text with the prefix in any other form is
    /// passed on unchanged.
    /// </summary>
    private bool _tryHandleChnTextInner(string content, bool bClipBoard)
    {
        if (content.Contains("Gecaobigsale://") || content.Contains("gecaobigsale://"))
        {
            string sToken = content.Replace("Gecaobigsale://?token=", "");
            sToken = sToken.Replace("gecaobigsale://?token=", "");
            Instance.OnChannelTask(sToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the 7-day login panel after the main guide, when no guide is running, fewer than 7
    /// rewards have been claimed, and either none was ever claimed or none was claimed today.
    /// </summary>
    public void CheckToShow7DayReward()
    {
		if(!Instance.IsGuideFinished() || zUIGuideMan.Instance.IsGuiding())
		{
			return;
		}
        int count = this.GetDailyRewardGotCount();
        if (count < 7)
        {
            if (count == 0 || !this.HasGotRewardToday())
            {
                ui_mainmenu_hud.AddLoadedCallback(()=>{
                    string path = "ui/prefabs/ui_login_7days";
                    zUIMan.Instance().ShowUIExQueue(path, () => {
                    zUIMan.Instance().ShowUI(path);
                    });
                });
            }
        }
    }
	
    /// <summary>
    /// Production limit for one farm while offline. The coin rate is the price per second, doubled
    /// for the part of the window before the double price ended. Example: price 10, 100 s, double
    /// price ending 40 s in, gives 40 × 20 + 60 × 10 = 1400. That figure is multiplied by the box
    /// rate of every bought auto (resting or not), plus the host's if it is on this farm, and by
    /// fix_offline_coef.
    /// </summary>
    public double Offline_GetFarmCoinGain(int farmId, double deltaTime)
    {
        FarmData fd = GetFarmData(farmId);
        if(fd.unlocked == 0)
        {
            return 0;
        }
		// The window starts at the moment of going offline.
		double fromT = this.offline_time;
        double toT = fromT + deltaTime;
        double gainByPackageLv;
        {
            int lv = fd.GetPackageSellLv();
            long cost;
            long price;
            GetPackagePriceAndLvUpCost(lv, farmId, out cost, out price);
			
			double doublePriceEndTime = this.GetDoublePriceEndTime();
			if(doublePriceEndTime > fromT)
			{
				if(doublePriceEndTime > toT)
				{
					gainByPackageLv = price * 2 * deltaTime;
				}
				else
				{
					gainByPackageLv = ((doublePriceEndTime - fromT)) * price * 2.0 + (toT - doublePriceEndTime) * price;
				}
			}
			else
			{
            	gainByPackageLv = price * deltaTime;
			}
        }
        double genSpeed = 0;
        {
            for (int i = 0; i < fd.autos.Length; ++i)
            {
                AUTO_REAPER ar = fd.autos[i];
                if (ar.lv > 0)
                {
                    genSpeed += fd.GenBoxSpeedAutoEx(i, 1);
                }
            }
			if(this.host_reaper_in_farmId == farmId)
			{
				genSpeed += fd.GenBoxSpeedHostEx(1);
			}
        }
        return fd.GenCoef()*zConfig.fix_offline_coef * gainByPackageLv * genSpeed;
    }

    /// <summary>
    /// Transport limit for one farm. The window ends now. Each transporter delivers cap boxes every
    /// cap × load time + cooldown seconds: cap 5, load 4 s (including the extra 3 s) and a 30 s
    /// cooldown give 5 / 50 = 0.1 boxes per second. The coin rate is worked out the same way as in
    /// the production limit.
    /// </summary>
    public double Offline_GetFarmTransportGain(int farmId, double deltaTime)
    {
        FarmData fd = GetFarmData(farmId);
        if(fd.unlocked == 0)
        {
            return 0;
        }
        double toT = zTimeUtil.GetNowUtcTime();
        double fromT = toT - deltaTime;
        long cost;
        long price;
        GetPackagePriceAndLvUpCost(farmId, out cost, out price);
        double gainByPackageLv;
        {
			double doublePriceEndTime = this.GetDoublePriceEndTime();
			if(doublePriceEndTime > fromT)
			{
				if(doublePriceEndTime > toT)
				{
					gainByPackageLv = price * 2 * deltaTime;
				}
				else
				{
					gainByPackageLv = ((doublePriceEndTime - fromT)) * price * 2.0 + (toT - doublePriceEndTime) * price;
				}
			}
			else
			{
            	gainByPackageLv = price * deltaTime;
			}
        }
        //
        double genSpeed = 0;
        for(int i = 0;i<fd.transporters.Length;++i)
		{
			int transCap = GetTransporterCap(farmId, i);
			float loadtime = GetTransporterLoadTime_ForDisplay(farmId, i);
			float cd = GetTransporterCD(farmId, i);
			// loadtime is a float, so the division is not done in integers. A cap of 0 adds 0.
			genSpeed += transCap/(transCap*loadtime + cd);
		}
        
        return zConfig.fix_offline_coef*gainByPackageLv * genSpeed;
    }
    
    /// <summary>
    /// The farm earns the smaller of the two limits, whichever of production and transport is the
    /// bottleneck.
    /// </summary>
    public double Offline_GetFarmGain(int farmId, double seconds)
    {
        double coinGain = Offline_GetFarmCoinGain(farmId, seconds);
        double transportGain = Offline_GetFarmTransportGain(farmId, seconds);
        return Math.Min(coinGain, transportGain);
    }
    /// <summary>
    /// Locked farms add nothing, and each unlocked farm uses the same capped seconds.
    /// </summary>
    public double Offline_GetCalcMoneyWithTime(double seconds)
    {
        double total = 0;
        for (int i = 0; i < zConfig.fix_farm_count; ++i)
        {
            int farmId = i + 1;
            if (GetFarmData(farmId).unlocked != 0)
            {
                total += Offline_GetFarmGain(farmId, seconds);
            }
        }
        return total;
    }
    #endregion

    #region extension
    /// <summary>
    /// Logs the auto prices and one load-time cell per farm. LoadDefaultData runs it when
    /// zUtils.g_showOnGUI_DebugInfo is set.
    /// </summary>
    void debug_test()
    {
        for (int i = 0; i < zConfig.fix_farm_count; ++i)
        {
            int farmId = i + 1;
            for (int j = 0; j < 2; ++j)
            {
                Debug.Log("xx" + GetAutoPrice(farmId, j));
                string key = "t" + farmId;
                JsonData number = zData.GetData("EXP_TRANSPORT_LOAD_TIME", "3", key);
                if (number.IsDouble)
                {
                    Debug.Log("double" + (float)(double)number);
                }
                else
                {
                    Debug.Log("int" + (float)(int)number);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Speed column of the blade table at the current blade level; GenBoxSpeedHostEx adds it to the
    /// wheel speed.
    /// </summary>
    public float GetHostBladeSpeed()
    {
        int bladeLv = Instance.host_part_level[(int)SKIN_TYPE.BLADE];
        return zUtils.JsonToFloat(zData.GetData("EXP_BLADE_LVUP", bladeLv.ToString(), "speed"));
    }
    public float GetHostWheelSpeed()
    {
        int wheelLv = Instance.host_part_level[(int)SKIN_TYPE.WHEEL];
        return zUtils.JsonToFloat(zData.GetData("EXP_WHEEL_LVUP", wheelLv.ToString(), "speed"));
    }
    /// <summary>
    /// Plant resistance, stored as an int or a double, which GenBoxSpeedHostEx subtracts.
    /// </summary>
    public float GetPlantResis(int farmId)
    {
        JsonData data = zData.GetData("EXP_FARM_PLANT", farmId.ToString(), "resis");
        if(data.IsDouble)
        {
            return (float)(double)data;
        }
        return (int)data;
    }
    /// <summary>
    /// Reads the farm's "rebirth" value, stored as an int or a double.
    /// </summary>
    public float GetPlantRebirthCD(int farmId)
    {
        JsonData data = zData.GetData("EXP_FARM_PLANT", farmId.ToString(), "rebirth");
        if (data.IsDouble)
        {
            return (float)(double)data;
        }
        return (int)data;
    }

    /// <summary>
    /// Boxes per minute for one transporter: 60 × cap / (load time × cap + cooldown). Cap 5, load 4
    /// s and a 30 s cooldown give 300 / 50 = 6.
    /// </summary>
    public float Display_GetTransportSpeed(int farmId, int transId)
    {
        int transCap = GetTransporterCap(farmId, transId);
        float loadtime = GetTransporterLoadTime_ForDisplay(farmId, transId);
        // GetTransporterCD already applies the CD buff.
        float cd = GetTransporterCD(farmId, transId);
        return 60f * transCap / (loadtime * transCap + cd);
    }

    /// <summary>
    /// The multiplier 60 turns the box rate into boxes per minute.
    /// </summary>
    public float Display_GetAutoReapSpeed(int farmId, int autoId)
    {
        return GetFarmData(farmId).GenBoxSpeedAutoEx(autoId, 60f);
    }

    /// <summary>
    /// Every auto slot is added in, and unbought ones give 0. The host counts only when it is on
    /// this farm and working as in _TickFarmInput.
    /// </summary>
    public float Display_GetFarmReapSpeed(int farmId)
    {
        FarmData fd = GetFarmData(farmId);
        if (fd == null)
        {
            return 0;
        }
        float speed = 0;
        for (int i = 0; i < fd.autos.Length; ++i)
        {
            speed += fd.GenBoxSpeedAutoEx(i, 60f);
        }
        if (Instance.host_reaper_in_farmId == farmId)
        {
            if (Instance.host_reaper_cur_state == REAPER_WORK_STATE.Working_Auto)
            {
                speed += fd.GenBoxSpeedHostEx(60f);
            }
            else if (zGameLogic.Instance().IsHostReaperDoingValidMoveInCurrentScene())
            {
                speed += fd.GenBoxSpeedHostEx(60f);
            }
        }
        return speed;
    }

    public float Display_GetFarmTransportSpeed(int farmId)
    {
        float speed = 0;
        for (int i = 0; i < zConfig.fix_transporter_count; ++i)
        {
            speed += Display_GetTransportSpeed(farmId, i);
        }
        return speed;
    }

    /// <summary>
    /// Coins per minute, limited by transport only: the box rate times the price, times 2 ×
    /// double_price_scale while the double price is active.
    /// </summary>
    public float Display_GetFarmGainSpeed(int farmId)
    {
        float transSpeed = Display_GetFarmTransportSpeed(farmId);
        long cost;
        long price;
        GetPackagePriceAndLvUpCost(farmId, out cost, out price);
        float scale = 1;
        if (IsDoublePriceEncourageInEffect())
        {
            scale = 2f * GetDoublePriceScale();
        }
        return price * transSpeed * scale;
    }

    /// <summary>
    /// expCur is this level's exp and expNext is the next level's, or the same value at the cap.
    /// Returns true at the cap, which LevelUpHost treats as no further upgrade.
    /// </summary>
    public bool GetExpToNext(int curLevel, out long expCur, out long expNext)
    {
        JsonData tabData = zData.GetDataTable("EXP_HOST_LVUP");
        int maxLimit = this.GetMaxLimit("host");
        if (curLevel > maxLimit)
        {
            curLevel = maxLimit;
        }
        JsonData jdThis = tabData[curLevel.ToString()];
        expCur = zUtils.ReadJsonLong(jdThis, "exp");
        if (curLevel >= maxLimit)
        {
            expNext = expCur;
        }
        else
        {
            JsonData jdNext = tabData[(curLevel + 1).ToString()];
            expNext = zUtils.ReadJsonLong(jdNext, "exp");
        }
        return curLevel >= maxLimit;
    }
    /// <summary>
    /// Returns 0 and true at the cap. Otherwise it gives the current row's "cost" and false.
    /// </summary>
    public bool GetLevelToLevelGainCoin(int curLevel, out long gainCoin)
    {
        JsonData tabData = zData.GetDataTable("EXP_HOST_LVUP");
        int maxLimit = this.GetMaxLimit("host");
        if (curLevel > maxLimit)
        {
            curLevel = maxLimit;
        }
        if (curLevel == maxLimit)
        {
            gainCoin = 0;
            return true;
        }
        JsonData jdThis = tabData[curLevel.ToString()];
        gainCoin = zUtils.ReadJsonLong(jdThis, "cost");
        return false;
    }

    /// <summary>
    /// Same cap rule as GetExpToNext, but expToNext is the next row's exp value itself, not a
    /// difference, read as int or long. The cost always comes from the current row.
    /// </summary>
    public bool GetExpAndCostToNext(int curLevel, out long expToNext, out long costToNextLevel)
    {
        JsonData tabData = zData.GetDataTable("EXP_HOST_LVUP");
        int maxLimit = this.GetMaxLimit("host");
        if (curLevel > maxLimit)
        {
            curLevel = maxLimit;
        }
        JsonData jdThis = tabData[curLevel.ToString()];
        JsonData jdExpValue = jdThis["exp"];
        if (curLevel >= maxLimit)
        {
            expToNext = (jdExpValue.IsLong ? (long)jdExpValue : (int)jdExpValue);
        }
        else
        {
            JsonData jdNext = tabData[(curLevel + 1).ToString()];
            JsonData jdNextExp = jdNext["exp"];
            expToNext = (jdNextExp.IsLong ? (long)jdNextExp : (int)jdNextExp);
        }
        costToNextLevel = zUtils.ReadJsonLong(jdThis, "cost");
        return curLevel >= maxLimit;
    }

    /// <summary>
    /// Cost to leave curLevel, taken from its own row, with true at the "blade" cap.
    /// </summary>
    public bool GetBladeNextCost(int curLevel, out long cost)
    {
        JsonData tabData = zData.GetDataTable("EXP_BLADE_LVUP");
        int maxLimit = this.GetMaxLimit("blade");
        if (curLevel > maxLimit)
        {
            curLevel = maxLimit;
        }
        JsonData jdThis = tabData[curLevel.ToString()];
        cost = zUtils.ReadJsonLong(jdThis, "cost");
        return curLevel >= maxLimit;
    }

    /// <summary>
    /// Same as GetBladeNextCost for the wheel table and the "wheel" cap.
    /// </summary>
    public bool GetWheelNextCost(int curLevel, out long cost)
    {
        JsonData tabData = zData.GetDataTable("EXP_WHEEL_LVUP");
        int maxLimit = this.GetMaxLimit("wheel");
        if (curLevel > maxLimit)
        {
            curLevel = maxLimit;
        }
        JsonData jdThis = tabData[curLevel.ToString()];
        cost = zUtils.ReadJsonLong(jdThis, "cost");
        return curLevel >= maxLimit;
    }

    /// <summary>
    /// Reads the "force" column; GetHostBladeSpeed reads "speed" instead.
    /// </summary>
    public bool GetBladeForce(int curLevel, out float force)
    {
        JsonData tabData = zData.GetDataTable("EXP_BLADE_LVUP");
        int maxLimit = this.GetMaxLimit("blade");
        if (curLevel > maxLimit)
        {
            curLevel = maxLimit;
        }
        JsonData jdThis = tabData[curLevel.ToString()];
        force = (float)zUtils.ReadJsonDouble(jdThis, "force");
        return curLevel >= maxLimit;
    }

    /// <summary>
    /// A speed that is not a double is read as long and converted to float.
    /// </summary>
    public bool GetWheelSpeed(int curLevel, out float speed)
    {
        JsonData tabData = zData.GetDataTable("EXP_WHEEL_LVUP");
        int maxLimit = this.GetMaxLimit("wheel");
        if (curLevel > maxLimit)
        {
            curLevel = maxLimit;
        }
        JsonData jdThis = tabData[curLevel.ToString()];
        JsonData jdSpeed = jdThis["speed"];
        if (jdSpeed.IsDouble)
        {
            speed = (float)((double)jdSpeed);
        }
        else
        {
            speed = ((long)jdSpeed);
        }
        return curLevel >= maxLimit;
    }

    /// <summary>
    /// needLv is set from the table even when the check fails, so callers can show it.
    /// </summary>
    public bool IsFarmUnlocked_ConditionLv(int farmId, out int needLv)
    {
        JsonData data = zData.GetDataTable("EXP_FARM_HOSTLV");
        needLv = (int)data[farmId.ToString()]["hostlv"];
        return host_part_level[(int)SKIN_TYPE.BODY] >= needLv;
    }


    public bool IsFarmUnlocked_ConditionPrev(int farmId)
    {
        return true;
    }

    /// <summary>
    /// Throws for a farm id that is not in mFarmMap.
    /// </summary>
    public bool IsFarmUnlocked(int farmId)
    {
        return mFarmMap[farmId].unlocked != 0;
    }
    /// <summary>
    /// Counts unlocked farms rather than finding the highest unlocked id.
    /// </summary>
    public int GetFarmMaxUnlocked()
    {
        int ret = 0;
		for(int i = 0;i<zConfig.fix_farm_count;++i)
		{
			int farmId = i + 1;
			if(zUserData.Instance.GetFarmData(farmId).unlocked > 0)
			{
				++ret;
			}
		}
		return ret;
    }

    /// <summary>
    /// Outside CD it logs an error but still returns the stored end time.
    /// </summary>
    public double GetTransporterNextReadyTime(int farmId, int transId)
    {
        FarmData fd = GetFarmData(farmId);
        if (fd.transporters[transId].cur_state != TRANSPORTOR.TRANSPORTER_STATE.CD)
        {
            Debug.LogError("wrong state to call GetTransporterNextReadyTime");
        }
        return fd.transporters[transId].state_end_timestamp;
    }

    public void GetTransporterCDBeginEndTime(int farmId, int transId, out double beginTime, out double endTime)
    {
        FarmData fd = GetFarmData(farmId);
        TRANSPORTOR transData = fd.transporters[transId];
        if (transData.cur_state != TRANSPORTOR.TRANSPORTER_STATE.CD)
        {
            Debug.LogError("wrong state to call GetTransporterNextReadyTime");
        }
        beginTime = transData.state_begin_timestamp;
        endTime = transData.state_end_timestamp;
    }

    public TRANSPORTOR GetTransporterOfFarm(int farmId, int transId)
    {
        return GetFarmData(farmId).transporters[transId];
    }

    public TRANSPORTOR.TRANSPORTER_STATE GetTransporterState(int farmId, int transId)
    {
        FarmData fd = GetFarmData(farmId);
        return fd.transporters[transId].cur_state;
    }
    /// <summary>
    /// Diamonds needed to end a cooldown: one per started minute left. 61 s left gives (61 + 59) /
    /// 60 = 2. It is free once the end time has passed or while the diamond recall guide runs.
    /// </summary>
    public long GetTransporterRecallCost(int farmId, int transId)
    {
        double recallTime = GetTransporterNextReadyTime(farmId, transId);
        double now = zTimeUtil.GetNowUtcTime();
        if (now > recallTime)
        {
            return 0;
        }
		if(zUserData.Instance.IsInDiamondRecallGuide())
		{
			return 0;
		}
        return ((long)(recallTime - now)+59)/60;
    }
    public int GetTransporterLoadedCount(int farmId, int transId)
    {
        FarmData fd = GetFarmData(farmId);
        return fd.transporters[transId].box_loaded_cnt;
    }
    /// <summary>
    /// Counts transporters present at the farm, meaning any state other than CD, INVALID or
    /// STATE_MAX.
    /// </summary>
    public int GetTransporterExistCount(int farmId)
    {
        FarmData fd = GetFarmData(farmId);
        int count = 0;
        for (int i = 0; i < fd.transporters.Length; ++i)
        {
            TRANSPORTOR.TRANSPORTER_STATE st = fd.transporters[i].cur_state;
            if (st != TRANSPORTOR.TRANSPORTER_STATE.CD && st != TRANSPORTOR.TRANSPORTER_STATE.INVALID && st != TRANSPORTOR.TRANSPORTER_STATE.STATE_MAX)
            {
                ++count;
            }
        }
		return count;
    }
    /// <summary>
    /// Returns null for an unknown id. Many callers index the result without checking.
    /// </summary>
    public FarmData GetFarmData(int farmId)
    {
        if (mFarmMap.ContainsKey(farmId))
        {
            return mFarmMap[farmId];
        }
        return null;
    }
    /// <summary>
    /// Looks up the name by the string form of 1000 + farmId.
    /// </summary>
    public string GetFarmName(int farmId)
    {
        int sid = 1000 + farmId;
        return zData.GetString(sid.ToString());
    }

    /// <summary>
    /// autoId is the position within the farm's cached EXP_AUTO_BUY rows.
    /// </summary>
    public long GetAutoPrice(int farmId, int autoId)
    {
        return zUtils.ReadJsonLongByJson(this.cache_EXP_AUTO_BUY[farmId][autoId]["price"]);
    }

    public int GetBoxCountInFarm(int farmId)
    {
        return GetFarmData(farmId).GetBoxCnt();
    }

    public int GetBagCountInFarm(int farmId)
    {
        return GetFarmData(farmId).GetBagCnt();
    }
	//----------------
    public AUTO_REAPER[] GetSubReapers(int farmId)
    {
        return GetFarmData(farmId).autos;
    }

    public static bool IsCDState(TRANSPORTOR.TRANSPORTER_STATE st)
    {
        return st == TRANSPORTOR.TRANSPORTER_STATE.CD;
    }

    /// <summary>
    /// Always hands back a new list, which stays empty for an unknown farm. Only transporters with
    /// cap_lv above 0 are added.
    /// </summary>
    public void GetTransporters(int farmId, out List<TRANSPORTOR> list)
    {
        list = new List<TRANSPORTOR>();
        FarmData fd = GetFarmData(farmId);
        if (fd == null)
        {
            Debug.LogWarning("farm not found " + farmId);
            return;
        }

        foreach (var one in fd.transporters)
        {
			if(one.cap_lv>0)
			{
	            list.Add(one);
			}
        }
        return;
    }

    /// <summary>
    /// Farm id 0 gets one sound id and every other id another; the resource name comes from zData.
    /// </summary>
    public string GetSceneBGM(int farmId)
    {
        int soundId = 0;
        if (farmId == 0)
        {
            soundId = 1002;
        }
        else
        {
            soundId = 1001;
        }
        return zData.GetSoundInfo(soundId).res;
    }

    public int GetReaperMoveSound(int farmId)
    {
        return 2010;
    }

    public int GetReaperCutSound(int farmId)
    {
        // The cut sound id is 2000 + farmId, so each farm needs its own entry.
        return 2000 + farmId;
    }

    public string GetTransporterPath(int idx)
    {
        return zConfig.path_transporters[idx];
    }

	public string GetWorkerPath(int idx)
    {
        return zConfig.path_workers[idx];
    }
	
    public string GetHostReaperBodyPath()
    {
        // Skin ids are 1-based, so they index the path array at resId - 1.
        return zConfig.path_host_reaper_body[host_part_skin[(int)SKIN_TYPE.BODY] - 1];
    }

    public string GetHostReaperBladePath()
    {
        return zConfig.path_host_reaper_blade[host_part_skin[(int)SKIN_TYPE.BLADE] - 1];
    }

    public string GetHostReaperWheelPath()
    {
        return zConfig.path_host_reaper_wheel[host_part_skin[(int)SKIN_TYPE.WHEEL] - 1];
    }
    /// <summary>
    /// Same 1-based indexing for the icons; a type outside the three parts logs an error and
    /// returns an empty string.
    /// </summary>
    public string GetReaperPartIconByResId(SKIN_TYPE st, byte resId)
    {
        switch (st)
        {
            case SKIN_TYPE.BODY:
                {
                    return zConfig.path_icon_body[resId - 1];
                }
            case SKIN_TYPE.BLADE:
                {
                    return zConfig.path_icon_blade[resId - 1];
                }
            case SKIN_TYPE.WHEEL:
                {
                    return zConfig.path_icon_wheel[resId - 1];
                }
        }
        Debug.LogError("invalid st" + st);
        return "";
    }

    public string GetAutoReaperPath(int index)
    {
        return zConfig.path_auto_reaper[index];
    }

	public string GetOverviewMapPath()
	{
        return  zConfig.path_overview_prefab;
    }

    public string GetFarmMapPath(int farmId)
    {
        // Farm ids are 1-based and index the scene list at farmId - 1.
        return zConfig.path_scene_map_list[farmId - 1];
    }

    public long GetMoney()
    {
        return money;
    }

    public long GetDiamond()
    {
        return diamond;
    }

    public string GetFarmParticleFxPath(int farmId)
    {
        // Same 1-based indexing as GetFarmMapPath.
        return zConfig.path_scene_cut_fx[farmId - 1];
    }
}
