/*
 * Keeps one timed Buff per BUFF_TYPE in mBuffs, indexed by the enum value; InitBuffs must fill the
 * array before the other methods use it. BuffTakeEffect picks the normal or ad duration from
 * config and starts or extends the buff. It also rescales the end times of trucks already in the
 * affected state, so the speedup applies to work in progress. SaveBuff and LoadBuff store each
 * buff's times and double flag under the keys buff1, buff2 and buff3.
 */
using UnityEngine;
using LitJson;

public partial class zUserData
{
	//---------------------------------------------
	public enum BUFF_TYPE
	{
		ALL_REAPER_SPEEDUP,
		ALL_TRANSPORTS_LOAD_SPEEDUP,
		ALL_TRANSPORTS_CD_SPEEDUP,
		/// <summary>
		/// MAX_BUFF is only the count used to size mBuffs, not a buff of its own.
		/// </summary>
		MAX_BUFF
	};

	
	/// <summary>
	/// A timed buff; while the current time is inside [begin, end] it doubles the speed it affects.
	/// </summary>
	public class Buff
	{
		private double endTime = 0;
		private double beginTime = 0;
		private BUFF_TYPE mType;
		/// <summary>
		/// Records whether the last activation came through the ad path. It does not change the
		/// speed factor, which GetBuffScale always sets to 2 while the buff is active.
		/// </summary>
		public bool mIsDoubleEffect = false;
		public double BeginTime
		{
			set
			{
				beginTime = value;
			}
			get { return beginTime;}
		}

		public double EndTime
		{
			set
			{
				endTime = value;
			}
			get
			{
				return endTime;
			}
		}
		public BUFF_TYPE BuffType
		{
			get
			{
				return mType;
			}
		}

		public Buff(BUFF_TYPE type)
		{
			mType = type;
		}
		/// <summary>
		/// Returns the fraction of the buff's span already elapsed, or -1 outside it. Example:
		/// begin 100, end 200 and now 150 give 0.5.
		/// </summary>
		public float GetRatio()
		{
			double cur = zTimeUtil.GetNowUtcTime();
			if(cur>=beginTime&&cur<=endTime)
			{
				return (((float)(cur-beginTime)))/((float)(endTime-beginTime));
			}
			return -1;
		}
		public void TakeEffect(double duration, bool bDouble)
		{
			mIsDoubleEffect = bDouble;
			double cur = zTimeUtil.GetNowUtcTime();
			// A buff that is still active is extended from its current end; an expired one
			// restarts now.
			if(cur<endTime)
			{
				endTime += duration;
			}
			else
			{
				beginTime = cur;
				endTime = beginTime + duration;
			}
			switch(mType)
			{
				case BUFF_TYPE.ALL_REAPER_SPEEDUP:
                    zSDKManager.SendEvent(bDouble ? SDKDataEvents.ad_buff_speedup : SDKDataEvents.buff_speedup, null);
                    break;
				case BUFF_TYPE.ALL_TRANSPORTS_CD_SPEEDUP:
                    zSDKManager.SendEvent(bDouble ? SDKDataEvents.ad_buff_recall : SDKDataEvents.buff_recall, null);
                    break;
				case BUFF_TYPE.ALL_TRANSPORTS_LOAD_SPEEDUP:
                    zSDKManager.SendEvent(bDouble ? SDKDataEvents.ad_buff_fill : SDKDataEvents.buff_fill, null);
                    break;
			}
			// The tip string id is 50010 plus the type number, so each buff type uses its own
			// consecutive string.
			zUIMan.Instance().FlashTip(zData.GetString(50010+(int)mType));
		}
		public int GetBuffScale()
		{
			double cur = zTimeUtil.GetNowUtcTime();
			if(cur>=beginTime&&cur<=endTime)
			{
				return 2;
			}
			return 1;
		}
	}
	//---------------------------------------------
    Buff[] mBuffs = new Buff[(int)BUFF_TYPE.MAX_BUFF];
	void InitBuffs()
	{
		for(int i = 0;i<mBuffs.Length;++i)
		{
			mBuffs[i] = new Buff((BUFF_TYPE)i);
		}
	}
	void SaveBuff(JsonData saveData)
	{
		for(int i = 0;i<mBuffs.Length;++i)
		{
			Buff buff = mBuffs[i];
			JsonData oneBuff = new JsonData();
			oneBuff["b"] = buff.BeginTime;
			oneBuff["e"] = buff.EndTime;
			oneBuff["d"] = (buff.mIsDoubleEffect?1:0);
			saveData["buff"+(i+1)] = oneBuff;
		}
	}
	void LoadBuff(JsonData loadData)
	{
		for(int i = 0;i<mBuffs.Length;++i)
		{
			Buff buff = mBuffs[i];
			string key = "buff" + (i+1);
			if(loadData.ContainsKey(key))
			{
				JsonData oneBuff = loadData[key];
                buff.BeginTime = zUtils.ReadJsonDouble(oneBuff, "b");	
				buff.EndTime = zUtils.ReadJsonDouble(oneBuff, "e");
                buff.mIsDoubleEffect = zUtils.ReadJsonInt(oneBuff, "d", 0) == 1;
			}
		}
	}
	public Buff GetBuff(BUFF_TYPE type)
	{
		return mBuffs[(int)type];
	}
	public void BuffTakeEffect(BUFF_TYPE bt, bool bDouble)
	{
		double duration = bDouble ? zConfig.buff_time_ad[(int)bt] : zConfig.buff_time[(int)bt];
		Buff buff = mBuffs[(int)bt];
		// The scale is read before activation so that the truck rescaling below knows the factor
		// the trucks were running at.
		int oldScale = buff.GetBuffScale();
		buff.TakeEffect(duration, bDouble);
		for(int i = 0;i<zConfig.fix_farm_count;++i)
		{
			int farmId = i+1;
			FarmData fd = GetFarmData(farmId);
			for(int j = 0;j<fd.transporters.Length;++j)
			{
				TRANSPORTOR transporter = fd.transporters[j];
				// Trucks already loading or in CD have their end time shortened at once, by the new
				// scale over the one their duration already has.
				if((bt == BUFF_TYPE.ALL_TRANSPORTS_LOAD_SPEEDUP&&
				   transporter.cur_state == TRANSPORTOR.TRANSPORTER_STATE.PUT_BOX_IN_TRUCK)||
				   (bt == BUFF_TYPE.ALL_TRANSPORTS_CD_SPEEDUP&&
				   transporter.cur_state == TRANSPORTOR.TRANSPORTER_STATE.CD))
				{
					double total = transporter.state_end_timestamp - transporter.state_begin_timestamp;
					int scale = buff.GetBuffScale();
					// Example: a 60-second load that started without the buff has oldScale 1 and
					// new scale 2, so it now ends 30 seconds after its begin. If the buff was
					// already active, both scales are 2 and the end time stays the same.
					double end = transporter.state_begin_timestamp + total*oldScale/scale;
					transporter.state_end_timestamp = end;
				}
			}
		}
        zEventManager.Instance.RaiseEvent(zEventManager.buff_state_changed, null);
	}
	void TickBuff()
	{
	}
}
