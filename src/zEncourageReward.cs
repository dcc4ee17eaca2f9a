/*
 * Serves as the base for the encourage rewards, with Create picking and initializing the subclass
 * for each ENCOURAGE_TYPE. Each instance tracks when it was last used, how many times today, its
 * cooldown length and an auto-cancel deadline, but SaveT and LoadT persist only the last-use time.
 * TakeEffect and Cancel both stamp the current UTC time, which starts the cooldown that IsInCD
 * measures, and CheckCrossDay zeroes the daily count once that stamp falls on another day. The two
 * static bool arrays hold one slot per type and are shared by every instance.
 */
using LitJson;

public abstract class zEncourageReward
{
    public enum ENCOURAGE_TYPE
    {
        INVALID = -1,
        GAIN_MONEY = 0,
        DOUBLE_PRICE = 1,
        REAP_ALL = 2,
        AUTO_SPEED_UP = 3,
        FILL_TRANS = 4,
        RECALL_TRANS = 5,
        ENCOURAGE_MAX = 6,
    }

    public const double fix_encourage_auto_cancel_duration = 300;
    /// <summary>
    /// Sized by ENCOURAGE_MAX, so valid indexes are the type values 0 to 5; INVALID (-1) is out of
    /// range.
    /// </summary>
    public static bool[] m_InEffectStates = new bool[(int)ENCOURAGE_TYPE.ENCOURAGE_MAX];
    public static bool[] m_ConditionOkState = new bool[(int)ENCOURAGE_TYPE.ENCOURAGE_MAX];
    protected ENCOURAGE_TYPE mType = ENCOURAGE_TYPE.INVALID;
    protected int mMaxCountToday = 20;
    protected int mAlreadyCountToday = 0;
    protected double mLastTakeEffectTime = 0;
    /// <summary>
    /// At 0, IsInCD is true only while the current time has not passed mLastTakeEffectTime.
    /// </summary>
    protected double cfg_CDDuration = 0;
    protected double mAutoCancelTime = 0;
    protected double mForceConditionOKEndTime = 0;

    /// <summary>
    /// Lists five types; DOUBLE_PRICE is absent.
    /// </summary>
    public static ENCOURAGE_TYPE[] prior_list = new ENCOURAGE_TYPE[]
        {ENCOURAGE_TYPE.REAP_ALL, ENCOURAGE_TYPE.FILL_TRANS, ENCOURAGE_TYPE.GAIN_MONEY, ENCOURAGE_TYPE.AUTO_SPEED_UP, ENCOURAGE_TYPE.RECALL_TRANS};

    public abstract bool IsConditionOK();

    public virtual bool TakeEffectDebug()
    {
        return false;
    }

    public virtual bool TakeEffect()
    {
        mLastTakeEffectTime = zTimeUtil.GetNowUtcTime();
        ++mAlreadyCountToday;
        return true;
    }

    public virtual bool CheckCrossDay()
    {
        bool bSameDay = zUtils.IsSameDay(mLastTakeEffectTime, zTimeUtil.GetNowUtcTime());
        if (!bSameDay)
        {
            mAlreadyCountToday = 0;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Also stamps the current time, so cancelling starts the cooldown just as using does.
    /// </summary>
    public virtual void Cancel()
    {
        mLastTakeEffectTime = zTimeUtil.GetNowUtcTime();
        mAutoCancelTime = 0;
    }

    public virtual void SaveT(JsonData toJsonData)
    {
        toJsonData["last_time"] = mLastTakeEffectTime;
    }

    public virtual void LoadT(JsonData fromJsonData)
    {
        mLastTakeEffectTime = (double) fromJsonData["last_time"];
    }

    public virtual void OnInit()
    {
    }

    public virtual bool IsInEffect()
    {
        return false;
    }

    /// <summary>
    /// With cfg_CDDuration 300 and a last use at 1000, time 1250 is in cooldown (1250 &lt;= 1300)
    /// and 1301 is not; while acc_online_time is below 300, the reward stays in cooldown whatever
    /// the clock says.
    /// </summary>
    public virtual bool IsInCD()
    {
        if (zUserData.Instance.acc_online_time < cfg_CDDuration)
            return true;
        return zTimeUtil.GetNowUtcTime() <= cfg_CDDuration + mLastTakeEffectTime;
    }

    protected bool IsInForceConditionOKTime()
    {
        return zTimeUtil.GetNowUtcTime() < mForceConditionOKEndTime;
    }

    /// <summary>
    /// The deadline is set only once: marking at 500 gives 800, and marking again at 600 keeps 800
    /// until a false mark clears it.
    /// </summary>
    public void MarkAutoCancel(bool bMark)
    {
        if (bMark && 0 == mAutoCancelTime)
        {
            mAutoCancelTime = zTimeUtil.GetNowUtcTime() + fix_encourage_auto_cancel_duration;
        }
        else if(!bMark)
        {
            mAutoCancelTime = 0;
        }
    }

    public double GetAutoCancelTime()
    {
        return mAutoCancelTime;
    }

    public int GetMaxCount()
    {
        return mMaxCountToday;
    }

    public int GetAlreadyCount()
    {
        return mAlreadyCountToday;
    }

    public void ClearAlreadyCount()
    {
        mAlreadyCountToday = 0;
    }

    /// <summary>
    /// INVALID, ENCOURAGE_MAX and any other unlisted value all produce a GainMoney reward; OnInit
    /// runs before the object is returned.
    /// </summary>
    public static zEncourageReward Create(ENCOURAGE_TYPE type)
    {
        zEncourageReward newT = null;
        switch (type)
        {
            case ENCOURAGE_TYPE.GAIN_MONEY:
                newT = new zEncourage_GainMoney();
                break;

            case ENCOURAGE_TYPE.DOUBLE_PRICE:
                newT = new zEncourage_DoublePrice();
                break;

            case ENCOURAGE_TYPE.REAP_ALL:
                newT = new zEncourage_ReapAll();
                break;

            case ENCOURAGE_TYPE.AUTO_SPEED_UP:
                newT = new zEncourage_AutoSpeedUp();
                break;

            case ENCOURAGE_TYPE.FILL_TRANS:
                newT = new zEncourage_FillTrans();
                break;

            case ENCOURAGE_TYPE.RECALL_TRANS:
                newT = new zEncourage_RecallTrans();
                break;
            default:
                newT = new zEncourage_GainMoney();
                break;
        }

        newT.OnInit();
        return newT;
    }
}
