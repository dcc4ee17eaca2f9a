/*
 * Drives the main HUD: it looks up its buttons and panels by fixed child paths, wires their click
 * handlers, and registers game-event handlers through a cleaner so that each event refreshes only
 * the part of the display it affects. RefreshUI runs the full set of refresh methods. OnShow runs
 * RefreshUI, then sets a static ready flag and flushes the callbacks that AddLoadedCallback queued
 * before that point. Update animates the auto speed-up progress fill and the auto-mode image, and
 * every half second it rebuilds the buff icons by moving buttons between an activated group and a
 * disabled group. Two zTimer tasks, one for money-up and one for the challenge, are started once
 * from _RefreshButtons and stopped in OnDestroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// Implements pointer down and up so the coin background shows only while the gold image is
/// pressed. Awake publishes the static Instance and OnDestroy clears it.
/// </summary>
public class ui_mainmenu_hud : ui_base
	, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// These references are filled by InitButtons from fixed paths under Widget. They stay null
	/// until it runs, so every refresh method depends on OnCreate having run first.
	/// </summary>
	private Button Btn_Honor;
	private Button Btn_Challenge1;
	private Button Btn_Challenge2;
	private Button Btn_Challenge3;
	private Button Btn_Home;
	private Button Btn_Setting;
	private Button Btn_HostLevelUp;
	private Transform SFX_Btn_HostLevelUp;
	private Button Btn_Mode;
	private Button Btn_Summon;
	/// <summary>
	/// The RawImage child of Btn_Mode. _RefreshBtnMode shows it only in auto mode, and Update spins
	/// it while auto is on.
	/// </summary>
	private Transform Btn_ModelActiveImg;
	private Button Btn_BoxLevel;
	private Button Btn_Transporter;
	private Button Btn_Auto;
	private Button Btn_HostReaper;
    private Transform HostInfoPanel;
    /// <summary>
    /// Each buff button sits under one of these two groups. UpdateBuffIcons moves the buttons back
    /// and forth by reparenting them.
    /// </summary>
    private Transform GroupBuffActivated;
    private Transform GroupBuffDisabled;

	/// <summary>
	/// Holds every event handler registered in OnCreate. OnDestroyed disposes it so no handler
	/// outlives the HUD.
	/// </summary>
	private zUtils.zCleaner mCleaner = new zUtils.zCleaner();
	/// <summary>
	/// Loads the host reaper model shown on Btn_HostReaper. OnDestroyed cleans it up and sets it to
	/// null.
	/// </summary>
	private zModelViewModel mModel = new zModelViewModel();

	/// <summary>
	/// Created on first use, holds callbacks queued before the HUD is ready, and is set to null
	/// again after they are flushed.
	/// </summary>
	private static List<System.Action> m_LoadedCallback = null;
	/// <summary>
	/// Static, so it survives this instance. It turns true on the first OnShow call, whether bShow
	/// is true or false, and nothing in this class sets it back to false.
	/// </summary>
	private static bool isReady = false;

	private Button Btn_PriceUp_Enc;
	private Button Btn_GainMoney_Enc;
	private Button Btn_ReapAll_Enc;
	private Button Btn_ReaperSpeedUp_Enc;
	private Button Btn_FillTrans_Enc;
	private Button Btn_TransportRecall_Enc;
	/// <summary>
	/// The container that holds both the speed-up button and its progress image. The encourage
	/// layout moves this container rather than the button inside it.
	/// </summary>
	private Transform m_TransReaperSpeedUp;
	private Transform m_EncourageGroupUp;
	private Transform m_EncourageGroupDown;

	private double[] m_EncourageBtn_ShowTime = new double[6];

	private Transform Img_Gold;
	private Transform Img_Diamond;
	private Transform InfoPanel_Total;
	private Transform InfoPanel_Challenge;

    /// <summary>
    /// Reused every buff tick. It is cleared, filled with the buffs whose scale is above 1, and
    /// then sorted.
    /// </summary>
    private List<zUserData.Buff> mActiveBuffData = new List<zUserData.Buff>();
    /// <summary>
    /// Orders buffs by BeginTime with the earliest first, and breaks ties by the lower BuffType.
    /// For example, buffs that began at 100 and at 50 sort with the 50 one first.
    /// </summary>
    private class BuffSortCompare : IComparer<zUserData.Buff>
    {
        public int Compare(zUserData.Buff l, zUserData.Buff r)
        {
            if (l.BeginTime != r.BeginTime)
            {
                if(l.BeginTime < r.BeginTime)
                {
                    return -1;
                }
                return 1;
            }
            else
            {
                if(l.BuffType < r.BuffType)
                {
                    return -1;
                }
                return 1;
            }
        }
    }
    /// <summary>
    /// One shared comparer instance serves every sort call.
    /// </summary>
    private static BuffSortCompare mSorter = new BuffSortCompare();

	/// <summary>
	/// Once the HUD is ready, the callback runs at once on the caller's stack. Before that it is
	/// queued. A callback added twice is queued twice and runs twice.
	/// </summary>
	public static void AddLoadedCallback(System.Action cb)
	{
		if (isReady)
		{
			cb();
			return;
		}
		if (m_LoadedCallback == null)
			m_LoadedCallback = new List<System.Action>();
		m_LoadedCallback.Add(cb);
	}
	
	/// <summary>
	/// Runs the queued callbacks in the order they were added, then drops the list. If a callback
	/// throws, the exception leaves the foreach, so the remaining callbacks don't run and the list
	/// is not cleared.
	/// </summary>
	public static void InvokeLoadedCallback()
	{
		if (m_LoadedCallback != null)
		{
			foreach (System.Action cb in m_LoadedCallback)
			{
				cb();
			}
			m_LoadedCallback.Clear();
			m_LoadedCallback = null;
		}
	}

    void Awake()
    {
		// Clears the inherited m_bPlayPopSFX flag for this HUD before it publishes itself as the
		// singleton.
		m_bPlayPopSFX = false;
		Instance = this;
    }

	/// <summary>
	/// The UTC end time of the active auto speed-up, or 0 when none is active. RefreshAutoSpeedUp
	/// sets it.
	/// </summary>
	private double m_SpeedUpEndTime;

	/// <summary>
	/// Sets the progress image to the fraction of the effect still left. The start time is derived
	/// by subtracting the configured duration from the end time. For example, with a duration of
	/// 600, an end time of 1000 and a current time of 700, the start is 400 and the fill is 1 -
	/// 300/600 = 0.5. After the end time the fill is left at its last value until
	/// RefreshAutoSpeedUp resets the state.
	/// </summary>
	private void _TickAutoSpeedUpProgress()
	{
		if(m_SpeedUpEndTime > 0)
		{
			double nowTime = zTimeUtil.GetNowUtcTime();
			if(nowTime <= m_SpeedUpEndTime)
			{
				double duration = zConfig.fix_encourage_auto_speedup_effect_time;
				double beginTime = m_SpeedUpEndTime - duration;
				// The child is found again on every frame that updates the fill.
				Image img = m_TransReaperSpeedUp.Find("Img_ReaperSpeedUp/Progress").GetComponent<Image>();
				img.fillAmount = 1f - (float)((nowTime - beginTime) / duration);
			}
		}
	}

	/// <summary>
	/// The progress image is hidden first, so only the branch that applies turns it back on.
	/// </summary>
	private void RefreshAutoSpeedUp(bool bCondition)
	{
		int farmid = zGameLogic.Instance().GetCurFarmID();
		m_TransReaperSpeedUp.Find("Img_ReaperSpeedUp").gameObject.SetActive(false);
		// While the effect is running, the progress image replaces the button whatever bCondition
		// says. Otherwise the end time is reset to 0 so the per-frame tick stops.
		if(zUserData.Instance.IsAutoSpeedUpInEffect())
		{
			m_SpeedUpEndTime = zUserData.Instance.GetAutoSpeedUpEndTime();
			m_TransReaperSpeedUp.Find("Btn_ReaperSpeedUp").gameObject.SetActive(false);
			m_TransReaperSpeedUp.Find("Img_ReaperSpeedUp").gameObject.SetActive(true);
		}
		else
		{
			m_SpeedUpEndTime = 0;
			_SetEncourageButton(zEncourageReward.ENCOURAGE_TYPE.AUTO_SPEED_UP, bCondition);
            m_TransReaperSpeedUp.Find("Btn_ReaperSpeedUp").gameObject.SetActive(bCondition);
		}
	}

    private float elapsedTime = 0;
    /// <summary>
    /// The realtimeSinceStartup stamp of the last buff-icon rebuild.
    /// </summary>
    private float last_tick_buff_time = 0;
    // Update is called once per frame
    void Update()
    {
		// Real time does not depend on Time.timeScale, so the buff refresh keeps its half-second
		// pace even when the game is slowed or paused.
		float realTime = Time.realtimeSinceStartup;
        elapsedTime += Time.deltaTime;
        if (elapsedTime > 0.1f)
        {
            elapsedTime = 0;
        }
        _TickAutoSpeedUpProgress();
		if(zUserData.Instance.host_reaper_cur_state == zUserData.REAPER_WORK_STATE.Working_Auto)
		{
			// Turns the image 60 degrees per scaled second around its z axis.
			Btn_ModelActiveImg.transform.Rotate(Vector3.forward, Time.deltaTime * 60);
		}
        // The buff icons are rebuilt at most about twice a second. The buff_state_changed event
        // also rebuilds them at once.
        if(realTime - last_tick_buff_time > 0.5f)
        {
            UpdateBuffIcons();
            last_tick_buff_time = realTime;
        }
    }
    /// <summary>
    /// Works in two passes. The first pass collects the active buffs and sends every buff button
    /// back to the disabled group. The second pass moves the active ones into the activated group
    /// in sorted order. SetParent appends each button as the last child, so the sibling order
    /// follows the sort.
    /// </summary>
    private void UpdateBuffIcons()
    {
        mActiveBuffData.Clear();
        // all buns disabled
        for (int nType = 0; nType < (int)zUserData.BUFF_TYPE.MAX_BUFF; nType++)
        {
            // Button names are 1-based, so buff type 0 maps to Btn_Buff1.
            int btnIndex = nType + 1;
            zUserData.BUFF_TYPE eType = (zUserData.BUFF_TYPE)nType;
            zUserData.Buff buff = zUserData.Instance.GetBuff(eType);
            if(buff.GetBuffScale() > 1)
            {
                mActiveBuffData.Add(buff);
            }
            Transform tBtn = GroupBuffActivated.Find("Btn_Buff" + btnIndex);
            // Buttons that already sit in the disabled group are not found here and are skipped.
            if (tBtn != null)
                tBtn.SetParent(GroupBuffDisabled);
        }
        mActiveBuffData.Sort(mSorter);
        int activeCount = mActiveBuffData.Count;
        if (activeCount > 0)
        {
            double curTime = zTimeUtil.GetNowUtcTime();
            for (int i = 0; i < activeCount; i++)
            {
                zUserData.Buff currBuff = mActiveBuffData[i];
                int btnIndex = (int)currBuff.BuffType + 1;
                Transform tBtn = GroupBuffDisabled.Find("Btn_Buff" + btnIndex);
                tBtn.SetParent(GroupBuffActivated);
                double leftTime = currBuff.EndTime - curTime;
                // Clamped so that a buff whose scale is still above 1 after its end time shows
                // zero instead of a negative time.
                if (leftTime < 0) leftTime = 0;
                tBtn.Find("RawImg_BgTime/Text").GetComponent<Text>().text = zUtils.FormatTimeShort(leftTime);
            }
        }
    }

	public void OnPointerDown(PointerEventData eventData)
	{
		if(eventData.pointerCurrentRaycast.gameObject != null)
		{
			// Reacts only when the raycast hit the gold image itself, not one of its children.
			// Pointer up hides the background in every case.
			if(eventData.pointerCurrentRaycast.gameObject == Img_Gold.gameObject)
			{
				Img_Gold.Find("bg_coin").gameObject.SetActive(true);
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		Img_Gold.Find("bg_coin").gameObject.SetActive(false);
	}

	/// <summary>
	/// Opens the encouragement popup. Confirming calls EncourageTakeEffect and cancelling calls
	/// EncourageCancel for the same type.
	/// </summary>
	private static void _TryShowEncourage(string reason, string desc, string detailDesc, bool bCoin, zEncourageReward.ENCOURAGE_TYPE nType)
	{
		zUIMan.Instance().ShowUIEx("ui/prefabs/ui_encouragement", (ui_base ui) => {
            (ui as ui_encouragement).SetParams(reason, desc, detailDesc, nType, () => {
                zUserData.Instance.EncourageTakeEffect(nType);
                Debug.Log("-- encourage -- takeeffect   " + nType.ToString());
            }, ()=>{
                zUserData.Instance.EncourageCancel(nType);
                Debug.Log("-- encourage -- cancel   " + nType.ToString());
            });
         });
	}

	/// <summary>
	/// Static so that other code can open an encourage popup without a HUD reference. Types not
	/// listed in the switch do nothing.
	/// </summary>
	public static void _HandleEncourage(zEncourageReward.ENCOURAGE_TYPE nType)
	{
		switch(nType)
		{
		case zEncourageReward.ENCOURAGE_TYPE.GAIN_MONEY: 
			{
				// Previews the money that Offline_GetCalcMoneyWithTime reports for the configured
				// coin span. The cast to long drops any fraction.
				long lessTimeMoney = (long)zUserData.Instance.Offline_GetCalcMoneyWithTime(zConfig.fix_encourage_coin_time);
				_TryShowEncourage(zData.GetString(511), zData.GetString(512), "+"+zUtils.FormatMoney(lessTimeMoney), true, nType);
			}
			break;
		// This popup stays open after it takes effect, so it can be used again. It shows an
		// "used/max" counter and a countdown of the remaining double-price time.
		case zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE:
            zUIMan.Instance().ShowUIEx("ui/prefabs/ui_encouragement", (ui_base ui) =>
            {
                int nAlready, nMax;
                zUserData.Instance.GetEncourageRewardCounts(nType, out nAlready, out nMax);
                ui_encouragement uiLogic = (ui as ui_encouragement);
                uiLogic.SetCloseOnTakeEffect(false);
                uiLogic.SetParamsEx(zData.GetString(515), zData.GetString(513), zData.GetString(515), nType, true,
                    string.Format("{0}/{1}", nAlready, nMax),
                    () => {
                        zUserData.Instance.EncourageTakeEffect(nType);
                        // The counts captured when the popup opened are stale after the effect is
                        // applied, so they are read again here.
                        zUserData.Instance.GetEncourageRewardCounts(nType, out nAlready, out nMax);
                        // The popup is looked up again because the user may have closed it before
                        // this callback runs.
                        ui_base t = zUIMan.Instance ().GetUI ("ui/prefabs/ui_encouragement");
                        if (t != null)
                            (t as ui_encouragement).SetCount(string.Format("{0}/{1}", nAlready, nMax));
                        else
                            Debug.Log("already closed");
                        }, 
                    () => {
                        zUserData.Instance.EncourageCancel(nType);
                    });
                uiLogic.SetRefreshTimer((int timer) => {
                    double endTime = zUserData.Instance.GetDoublePriceEndTime();
                    double curTime = zTimeUtil.GetNowUtcTime();
                    // An end time of 0 means no double price is running. Both that case and an
                    // expired end time clear the countdown text.
                    if(endTime == 0 || curTime > endTime)
                    {
                        uiLogic.SetTimeString("");
                        return;
                    }
                    string strTime = zUtils.FormatTime(endTime - curTime);
                    uiLogic.SetTimeString(string.Format(zData.GetString(514), strTime));
                });
            });
			break;
		case zEncourageReward.ENCOURAGE_TYPE.REAP_ALL: 
			_TryShowEncourage(zData.GetString(502), zData.GetString(510), zData.GetString(506), false, nType);
			break;
		case zEncourageReward.ENCOURAGE_TYPE.AUTO_SPEED_UP: 
			_TryShowEncourage(zData.GetString(500), zData.GetString(509), zData.GetString(505), false, nType);
			break;
		case zEncourageReward.ENCOURAGE_TYPE.FILL_TRANS: 
			_TryShowEncourage(zData.GetString(499), zData.GetString(507), zData.GetString(503), false, nType);
			break;
		case zEncourageReward.ENCOURAGE_TYPE.RECALL_TRANS: 
			_TryShowEncourage(zData.GetString(498), zData.GetString(508), zData.GetString(504), false, nType);
			break;
		}
	}
	public override void OnShow(bool bShow)
	{
		// The UI refresh happens only when the HUD is shown, but the ready flag and the callback
		// flush also happen on a hide.
		base.OnShow(bShow);
		if(bShow)
		{
			RefreshUI();
		}
		// The flag is set before the flush. A callback that calls AddLoadedCallback during the
		// flush then runs at once instead of adding to the list while foreach walks it, which
		// would throw.
		isReady = true;
		InvokeLoadedCallback();
	}
    public void RefreshDebug()
    {
        // The DEBUG panel follows the global debug flag each time this is called.
        transform.Find("DEBUG").gameObject.SetActive(zUtils.g_bDebugModeOpen);
    }

    private void OpenChallengeUI()
    {
        int farm1, farm2;
        // The challenge UI opens only when GetChallengeFarm succeeds. Otherwise a tip is flashed.
        if(!zUserData.Instance.GetChallengeFarm(out farm1, out farm2))
        {
            zUIMan.Instance().FlashTip(zData.GetString(632));
            return;
        }
        zUIMan.Instance().ShowUI("ui/prefabs/ui_challenge");
    }
    /// <summary>
    /// Every Find here uses a fixed path. If a child is missing, Find returns null and the
    /// GetComponent call on it throws NullReferenceException, so prefab changes must keep these
    /// paths.
    /// </summary>
    void InitButtons()
    {
        RefreshDebug();

		Btn_Honor = transform.Find("Widget/LT/Btn_Honor").GetComponent<Button>();
        Btn_Challenge1 = transform.Find("Widget/LT/Btn_Challenge1").GetComponent<Button>();
        Btn_Challenge2 = transform.Find("Widget/LT/Btn_Challenge2").GetComponent<Button>();
        Btn_Challenge3 = transform.Find("Widget/LT/Btn_Challenge3").GetComponent<Button>();
        Btn_Home = transform.Find("Widget/LT/Btn_Home").GetComponent<Button>();
		Btn_Setting = transform.Find("Widget/CT/Btn_Setting").GetComponent<Button>();
		Btn_HostLevelUp = transform.Find("Widget/CT/HostReaperInfo/Btn_HostLevelUp").GetComponent<Button>();
        SFX_Btn_HostLevelUp = transform.Find("Widget/CT/HostReaperInfo/Btn_HostLevelUp/fx_ui_anniu_shengji");
        Btn_Mode = transform.Find("Widget/LT/Btn_Mode").GetComponent<Button>();
        Btn_Summon = transform.Find("Widget/LT/Btn_Summon").GetComponent<Button>();
        Btn_ModelActiveImg = Btn_Mode.transform.Find("RawImage");
        Btn_BoxLevel = transform.Find("Widget/CB/Btn_BoxLevel").GetComponent<Button>();
        Btn_Transporter = transform.Find("Widget/CB/Btn_Transporter").GetComponent<Button>();
        Btn_Auto = transform.Find("Widget/CB/Btn_Auto").GetComponent<Button>();
        Btn_HostReaper = transform.Find("Widget/CB/Btn_HostReaper").GetComponent<Button>();
		HostInfoPanel = transform.Find("Widget/CT/HostReaperInfo");
		Img_Gold = transform.Find("Widget/CT/Img_Gold");
		Img_Diamond = transform.Find("Widget/CT/Img_Diamond");
        InfoPanel_Total = transform.Find("Widget/CT/InfoPanel_Total");
        InfoPanel_Challenge = transform.Find("Widget/CT/InfoPanel_Challenge");

		m_EncourageGroupUp = transform.Find("Widget/RT/Encourages");
		m_EncourageGroupDown = transform.Find("Widget/RB/Encourages");
		Btn_PriceUp_Enc = transform.Find("Widget/RT/Encourages/Btn_PriceUp").GetComponent<Button>();
		Btn_GainMoney_Enc = transform.Find("Widget/RT/Encourages/Btn_GainMoney").GetComponent<Button>();
		Btn_ReapAll_Enc = transform.Find("Widget/RT/Encourages/Btn_ReapAll").GetComponent<Button>();
		Btn_ReaperSpeedUp_Enc = transform.Find("Widget/RT/Encourages/ReaperSpeedUp/Btn_ReaperSpeedUp").GetComponent<Button>();
		Btn_FillTrans_Enc = transform.Find("Widget/RT/Encourages/Btn_FillTrans").GetComponent<Button>();
		Btn_TransportRecall_Enc = transform.Find("Widget/RT/Encourages/Btn_TransportRecall").GetComponent<Button>();
		m_TransReaperSpeedUp = transform.Find("Widget/RT/Encourages/ReaperSpeedUp");
        GroupBuffActivated = transform.Find("Widget/LB/BuffActivated");
        GroupBuffDisabled = transform.Find("Widget/LB/BuffDisabled");

        for (int nType = 0; nType < (int)zUserData.BUFF_TYPE.MAX_BUFF; nType++)
        {
            int btnIndex = nType + 1;
            GroupBuffDisabled.Find("Btn_Buff" + btnIndex).gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
            });
        }
		Btn_Home.onClick.AddListener(()=>{
			// A current farm id of 0 gives a tip instead of a stage change.
			if( zGameLogic.Instance().GetCurFarmID() == 0 )
			{
				zUIMan.Instance().FlashTip(zData.GetString(91));
				return;
			}

			zGameLogic.Instance().ChangeGameStage(zGameLogic.GAME_WORLD_STATE.BIGWORD_OVERVIEW, 0);
			// While the guide is unfinished, ask_go_home is raised after the stage change.
			if(!zUserData.Instance.IsGuideFinished()) {
				zEventManager.Instance.RaiseEvent(zEventManager.ask_go_home, null);
			}
		});

        transform.Find("DEBUG/Button_DebugCmd").GetComponent<Button>().onClick.AddListener(()=>
        {
            zUIMan.Instance().ShowUI("ui/prefabs/ui_debug_cmd");
        });

        Btn_HostReaper.onClick.AddListener(()=>{
            if (zUserData.Instance.IsHostReaperUIUnlock ())
            {
                zUIMan.Instance ().ShowUI ("ui/prefabs/ui_reaper_main");
            }
            else
            {
                zUIMan.Instance ().FlashTip (zData.GetString (660));
            }
        });

		// These three farm panels open only outside the overview. Each button passes its own fixed
		// index to ShowFarmProps.
		Btn_BoxLevel.GetComponent<Button>().onClick.AddListener(()=>{
			if(!isOverview()) {
				zUIMan.Instance().ShowFarmProps(0);
			}
		});
		Btn_Auto.onClick.AddListener(()=>{
			if(!isOverview()) {
				zUIMan.Instance().ShowFarmProps(3);
			}
		});
		Btn_Transporter.onClick.AddListener(()=>{
			if(!isOverview()) {
				zUIMan.Instance().ShowFarmProps(1);
			}
		});

		Btn_GainMoney_Enc.onClick.AddListener(()=>{
			_HandleEncourage(zEncourageReward.ENCOURAGE_TYPE.GAIN_MONEY);
		});
		Btn_PriceUp_Enc.onClick.AddListener(()=>{
			_HandleEncourage(zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE);
		});
		Btn_ReaperSpeedUp_Enc.onClick.AddListener(()=>{
			_HandleEncourage(zEncourageReward.ENCOURAGE_TYPE.AUTO_SPEED_UP);
		});
		Btn_ReapAll_Enc.onClick.AddListener(()=>{
			_HandleEncourage(zEncourageReward.ENCOURAGE_TYPE.REAP_ALL);
		});
		Btn_TransportRecall_Enc.onClick.AddListener(()=>{
			_HandleEncourage(zEncourageReward.ENCOURAGE_TYPE.RECALL_TRANS);
		});
		Btn_FillTrans_Enc.onClick.AddListener(()=>{
			_HandleEncourage(zEncourageReward.ENCOURAGE_TYPE.FILL_TRANS);
		});
        // Challenge1 and Challenge2 are visible in different challenge states but open the same
        // UI. Challenge3 only flashes a tip.
        Btn_Challenge1.onClick.AddListener(OpenChallengeUI);
        Btn_Challenge2.onClick.AddListener(OpenChallengeUI);
        Btn_Challenge3.onClick.AddListener(() =>
        {
            zUIMan.Instance().FlashTip(zData.GetString(629));
        });
        Btn_Mode.onClick.AddListener(()=>{
			if(!zUserData.Instance.IsAutoManuallySwitchUnlocked()) {
				zUIMan.Instance().FlashTip(zData.GetString(660));
				return;
			}
			
			zUIMan.Instance().UISound(3005);

			// Auto switches to manual. Any other state, including one that is neither, switches to
			// auto.
			if(zUserData.Instance.host_reaper_cur_state == zUserData.REAPER_WORK_STATE.Working_Auto)
				zUserData.Instance.ChangeHostReaperWorkState(zUserData.REAPER_WORK_STATE.Working_Manually);
			else
				zUserData.Instance.ChangeHostReaperWorkState(zUserData.REAPER_WORK_STATE.Working_Auto);

			int farmId = zUserData.Instance.host_reaper_in_farmId;
			string farmName = zUserData.Instance.GetFarmName(farmId);
			string state;
			// The tip reads the state after the change. The third text appears only when the new
			// state is neither manual nor auto.
			if(zUserData.Instance.host_reaper_cur_state == zUserData.REAPER_WORK_STATE.Working_Manually)
				state = string.Format(zData.GetString(17), farmName );
			else if(zUserData.Instance.host_reaper_cur_state == zUserData.REAPER_WORK_STATE.Working_Auto)
				state = string.Format(zData.GetString(16), farmName );
			else
				state = zData.GetString(15);

			zUIMan.Instance().FlashTip(state);
		});
		Btn_Summon.onClick.AddListener(()=>{
			int currFarmId = zGameLogic.Instance().GetCurFarmID();
			// Summoning needs a current farm and a reaper that is in a different farm. Otherwise
			// the click does nothing.
			if(currFarmId != 0 && zUserData.Instance.host_reaper_in_farmId != currFarmId) 
			{
				// set data
				int lastFarmId = zUserData.Instance.host_reaper_in_farmId;
				// The farm id is written before the summon is tried and restored if the summon
				// fails, so a failure leaves the saved data as it was.
				zUserData.Instance.host_reaper_in_farmId = zGameLogic.Instance().GetCurFarmID();
                zUIMan.Instance().UISound(3011);

				// summon prefab resource
				zFarmLand farmLand = zGameLogic.Instance().GetFarm();
				// With no loaded farm, the summon is skipped but the event and tip still go out. A
				// failed summon leaves the reaper where it was.
				if(farmLand && !farmLand.TrySummonHostReaper()) {
					zUserData.Instance.host_reaper_in_farmId = lastFarmId;
					Debug.LogWarning("Failed to summon host reaper");
					return;
				}
				// In this class the event reaches _RefreshBtnMode, which hides Summon now that the
				// reaper is in the current farm.
				zEventManager.Instance.RaiseEvent(zEventManager.host_state_changed, null );

				// tip
				string hostName = zData.GetString(54);
				string farmName = zUserData.Instance.GetFarmName(currFarmId);
				zUIMan.Instance().FlashTip( string.Format(zData.GetString(73), hostName, farmName ) );
			}
		});
        Btn_Honor.GetComponent<Button>().onClick.AddListener(()=>{
            // Opens the achievement UI with its first toggle selected.
            zUIMan.Instance ().ShowUIEx ("ui/prefabs/ui_achievement", 
                (ui_base ui) => {
                    (ui as ui_achievement).SelectToggle(0);
            });
		});
		Btn_Setting.onClick.AddListener(()=>{
            zUIMan.Instance().ShowUI("ui/prefabs/ui_setting");
        });
		Btn_HostLevelUp.onClick.AddListener(()=>{
			zUIMan.CommonBodyLevelUpRoutine();
		});

		// add handler for money numbers
		touchHandler handler = Img_Gold.gameObject.AddComponent<touchHandler>();
		// Lets presses on the gold image's own GameObject toggle the coin background, in the same
		// way as OnPointerDown and OnPointerUp.
		handler.PointDown = (PointerEventData data)=>{
			Img_Gold.Find("bg_coin").gameObject.SetActive(true);
		};
		handler.PointUp = (PointerEventData data)=>{
			Img_Gold.Find("bg_coin").gameObject.SetActive(false);
		};
		// The background starts hidden until the first press.
		Img_Gold.Find("bg_coin").gameObject.SetActive(false);
    }
	
    private void AdjustUIByDevice()
	{
		float addHeight = 0;
		// When zUtils.HasLiuhai returns true, the three top anchors get the returned height as
		// their y position.
		if(zUtils.HasLiuhai(out addHeight))
		{
			AdjustTopPartHeight("Widget/LT", addHeight);
			AdjustTopPartHeight("Widget/RT", addHeight);
			AdjustTopPartHeight("Widget/CT", addHeight);
		}
    }

    /// <summary>
    /// Overwrites the anchored y rather than adding to it, so calling it twice gives the same
    /// result.
    /// </summary>
    private void AdjustTopPartHeight(string path, float newY)
    {
        RectTransform t = transform.Find(path).GetComponent<RectTransform>();
        Vector2 aP = t.anchoredPosition;
        aP.y = newY;
        t.anchoredPosition = aP;
    }

    /// <summary>
    /// Order matters: InitButtons must fill the references before any handler or RefreshUI can
    /// touch them. AdjustUIByDevice runs before the first refresh.
    /// </summary>
    public override void OnCreate()
    {
		base.OnCreate();
        InitButtons();

        // A farm_ready event goes through OnShow(true), so it also sets the ready flag and flushes
        // the queued callbacks.
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.farm_ready,
            (zEventManager.zGameEvent e) => {
                OnShow(true);
            }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_reaper_skin_changed,
            (zEventManager.zGameEvent e) => {
                RefreshHostReaper();
            }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.money_changed,
            (zEventManager.zGameEvent e) => {
				// The event content must hold a string under "type" and a boxed long under
				// "value". Unboxing any other numeric type to long throws InvalidCastException.
				string mtype = e.content["type"] as string;
				long value = (long)(e.content["value"]);
				// Only positive amounts get a floating "+" text. Any change still refreshes the
				// displayed totals.
				if(value > 0) {
					if( mtype == "coin" ) {
                        // The doubled float style needs both a multiplier above 1 and an active
                        // double-price encourage.
                        zUIMan.UP_TYPE eUPType = (zUserData.Instance.double_price_scale > 1f && zUserData.Instance.IsDoublePriceEncourageInEffect()) ? zUIMan.UP_TYPE.UP_DOUBLE : zUIMan.UP_TYPE.UP_NORMAL;
						zUIMan.Instance().PlayFloatUpText(Img_Gold.GetComponent<RectTransform>(), new Vector2(0, -100), "+" + zUtils.FormatMoney(value), 100, 1f, eUPType, 1f);
					} else if(mtype == "diamond") {
						zUIMan.Instance().PlayFloatUpText(Img_Diamond.GetComponent<RectTransform>(), new Vector2(0, -100), "+" + zUtils.FormatMoney(value), 100, 1f, zUIMan.UP_TYPE.UP_DIAMOND, 1f);
					}
				}
                _RefreshMoney();
            }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_exp_changed,
            (zEventManager.zGameEvent e) => {
                _RefreshExpLevel();
            }, mCleaner);
        // A level change affects gain rates, experience, the farm-unlock red dot and which buttons
        // are unlocked.
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_level_changed,
            (zEventManager.zGameEvent e) => {
                _RefreshGainData();
                _RefreshExpLevel();
				_RefreshHomeRedSpot();
				_RefreshButtons();
            }, mCleaner);
		zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.transport_levelup_event,
			(zEventManager.zGameEvent e)=> {
				_RefreshGainData();
			}, mCleaner);
		zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_auto_changed,
			(zEventManager.zGameEvent e)=> {
				_RefreshGainData();
			}, mCleaner);
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_auto_number_change,
            (zEventManager.zGameEvent e) => {
				_RefreshGainData();
				_RefreshHomeRedSpot();
            }, mCleaner);
		zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_state_changed,
			(zEventManager.zGameEvent e)=> {
                Debug.Log("change!");
                _RefreshGainData();
				_RefreshBtnMode();
			}, mCleaner);
		zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.cur_scene_host_reaper_move_state,
			(zEventManager.zGameEvent e)=> {
				_RefreshGainData();
			}, mCleaner);
		// An encourage can change the money multiplier, the displayed rates and which encourage
		// buttons appear.
		zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.encourage_changed,
			(zEventManager.zGameEvent e)=> {
                _RefreshMoney();
				_RefreshGainData();
				_RefreshEncourageButtonsOneForOnce();
            }, mCleaner);
		// Guide progress can unlock buttons and encourages.
		zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.guide_state_changed,
			(zEventManager.zGameEvent e)=> {
				_RefreshButtons();
				_RefreshEncourageButtonsOneForOnce();
			}, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.challenge_changed,
          (zEventManager.zGameEvent e) => {
              _RefreshChallengeTimer();
          }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.challenge_prgs_changed,
          (zEventManager.zGameEvent e) => {
              _RefreshChallengeTimer();
          }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.achievement_reward_event, 
			(zEventManager.zGameEvent e)=>{
				_RefreshAchievement();
		}, mCleaner);
		zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.achievement_red_spot,
			(zEventManager.zGameEvent e)=>{
				_RefreshAchievement();
		}, mCleaner);

		zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.reap_all_start,
			(zEventManager.zGameEvent e)=> {
				_RefreshGainData();
			}, mCleaner);
		zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.reap_all_finish,
			(zEventManager.zGameEvent e)=> {
				_RefreshGainData();
			}, mCleaner);
        // Buff changes update the rates and rebuild the buff icons at once instead of waiting for
        // the half-second tick.
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.buff_state_changed,
            (zEventManager.zGameEvent e) => {
                _RefreshGainData();
                UpdateBuffIcons();
            }, mCleaner);


        AdjustUIByDevice();
        RefreshUI();
    }

    /// <summary>
    /// Loads the body, blade and wheel parts. In the completion callback it moves the whole model
    /// onto the UIModel layer and hands it to the zModelView on the reaper button.
    /// </summary>
    void RefreshHostReaper()
    {
        mModel.SetModel(zUserData.Instance.GetHostReaperBodyPath(), zUserData.Instance.GetHostReaperBladePath(), zUserData.Instance.GetHostReaperWheelPath(),
            () => {
                GameObject model = mModel.GetModelRoot();
                zUtils.RecursiveSetLayer(model, LayerMask.NameToLayer("UIModel"), true);
                Btn_HostReaper.transform.Find("RawImg_Reaper").GetComponent<zModelView>().SetModel(model);
            }
        );
    }

    /// <summary>
    /// Timer ids of 0 mean "not scheduled". Each timer is stopped and its id reset, so later code
    /// sees it as stopped.
    /// </summary>
    public override void OnDestroyed()
    {
        if (mModel != null)
            mModel.CleanUp();
        mModel = null;
        base.OnDestroyed();

        mCleaner.DisposeCleaner();
		if(mChallengeTimer != 0)
        {
			zTimer.Instance.StopScheduleTask(mChallengeTimer);
			mChallengeTimer = 0;
		}
		if(mMoneyUpTimer != 0)
		{
			zTimer.Instance.StopScheduleTask(mMoneyUpTimer);
			mMoneyUpTimer = 0;
		}
    }

	/// <summary>
	/// With a multiplier above 1, a second line is added to the coin text and the text box is sized
	/// for two lines. For example, with a font size of 30 each line is 34 high, so the box is 34 or
	/// 68 high.
	/// </summary>
	private void _RefreshMoney()
	{
		string strMoney = zUserData.Instance.money.ToString();
		bool isX2 = (zUserData.Instance.double_price_scale > 1f);
		if(isX2)
        {
            strMoney = strMoney + "\n"+zData.GetString(8001);
        }

        // size look ugly
        Text money_text = Img_Gold.Find("bg_coin/Text").GetComponent<Text>();
        float currHeight = money_text.fontSize + 4;
        money_text.text = strMoney;
        RectTransform t = money_text.transform.GetComponent<RectTransform>();
        Vector2 s = t.sizeDelta;
        s.y = strMoney.Contains("\n") ? currHeight * 2 : currHeight;
        t.sizeDelta = s;

        
        bool inEffect = zUserData.Instance.IsDoublePriceEncourageInEffect();
        bool show2 = isX2 && inEffect;
        // The indicators follow two flags, the multiplier and the encourage. When both are on,
        // only Up2 shows. When exactly one is on, only Up1 shows. When neither is on, both are
        // hidden.
        bool show1 = !show2 && (isX2 || inEffect);
        Img_Gold.Find("RawImg_Up1").gameObject.SetActive(show1);
        Img_Gold.Find("RawImg_Up2").gameObject.SetActive(show2);
        Img_Gold.Find("Fx").gameObject.SetActive(isX2);
        // The visible label uses FormatMoney, while the pressed-state background shows the raw
        // number.
        Img_Gold.Find("Text").GetComponent<Text>().text = zUtils.FormatMoney(zUserData.Instance.money);
		Img_Diamond.Find("Text").GetComponent<Text>().text = zUtils.FormatMoney(zUserData.Instance.diamond);
	}

	private void _RefreshExpLevel()
	{
		// The host level is the level of the BODY part.
		int hostLevel = zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BODY];
		long pre_level_exp;
		long next_level_exp;
		bool isMax = zUserData.Instance.GetExpToNext(hostLevel, out pre_level_exp, out next_level_exp);
		string strHostLevel = "";
		if(isMax)
			strHostLevel = "MAX";
		else
			strHostLevel = string.Format(zData.GetString(4), hostLevel );
		HostInfoPanel.Find("Txt_HostLevel").GetComponent<Text>().text = strHostLevel;
		long level_exp = zUserData.Instance.host_exp - pre_level_exp;
		long total = next_level_exp - pre_level_exp;
		// Progress is measured within the current level. For example, with pre = 100, next = 300
		// and 200 experience, this gives 100/200 and a slider value of 0.5. At max level the
		// slider is full and the text is empty.
		double nRatio = (isMax)? 1.0 : ((double)level_exp / (double)total);
		HostInfoPanel.Find("Slider").GetComponent<Slider>().value = (float)nRatio;
		string strTip = "";
		if(isMax)
			strTip = "";
		else
			strTip = string.Format(@"{0}/{1}", level_exp, total);
		HostInfoPanel.Find("Slider/bg_exp/Text").GetComponent<Text>().text = strTip;

		// The level-up button becomes interactable and shakes only when the experience has reached
		// the next threshold below max level.
		bool bShowLevelupBtn = zUserData.Instance.host_exp >= next_level_exp && !isMax;

		zUIMan.Instance().SetButtonInteractable(Btn_HostLevelUp, bShowLevelupBtn);
        SFX_Btn_HostLevelUp.gameObject.SetActive(false);
        Btn_HostLevelUp.GetComponent<encourage_button_shake>().enabled = bShowLevelupBtn;
		string sUI = "";
		if (isMax)
			sUI = zData.GetString(7);
		else
			sUI = zData.GetString(430);
		Btn_HostLevelUp.transform.Find("Text (1)").gameObject.SetActive(false);
		Btn_HostLevelUp.transform.Find("RawImage").gameObject.SetActive(false);
		Btn_HostLevelUp.transform.Find("Text").GetComponent<Text>().text = sUI;
    }

	/// <summary>
	/// True only while the game state is BIGWORD_OVERVIEW. The state parameter is ignored.
	/// </summary>
	private bool isOverview()
	{
		zGameLogic.GAME_WORLD_STATE state;int nParam;
        zGameLogic.Instance().GetGameState(out state, out nParam);
        return (state == zGameLogic.GAME_WORLD_STATE.BIGWORD_OVERVIEW);
	}

	/// <summary>
	/// Maps each encourage type to its button. Any other value returns null, and callers that use
	/// the result directly would throw.
	/// </summary>
	private Button GetEncourageBtnByType(zEncourageReward.ENCOURAGE_TYPE nType) {
		switch(nType) {
		case zEncourageReward.ENCOURAGE_TYPE.AUTO_SPEED_UP: return Btn_ReaperSpeedUp_Enc;
		case zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE: return Btn_PriceUp_Enc;
		case zEncourageReward.ENCOURAGE_TYPE.FILL_TRANS: return Btn_FillTrans_Enc;
		case zEncourageReward.ENCOURAGE_TYPE.REAP_ALL: return Btn_ReapAll_Enc;
		case zEncourageReward.ENCOURAGE_TYPE.RECALL_TRANS: return Btn_TransportRecall_Enc;
		case zEncourageReward.ENCOURAGE_TYPE.GAIN_MONEY: return Btn_GainMoney_Enc;
		}
		return null;
	}
	private void _SetEncourageButton(zEncourageReward.ENCOURAGE_TYPE nType, bool bShow)
    {
		// The double-price button is skipped here because _RefreshButtons sets its visibility from
		// IsEncourageUnlocked.
		if (nType == zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE)
		{
			return;
		}
		GetEncourageBtnByType(nType).gameObject.SetActive(bShow);
    }

	// call it after all button shown
	private void _RefreshEncourageButtonsLayout()
	{
		// Walks prior_list and places each visible entry. The first two go into the upper group at
		// y = -(87.5 + 175 * (index + 1)), which gives -262.5 and then -437.5. Later ones go into
		// the lower group at y = 87.5 + 175 * (index - 2), which gives 87.5 and then 262.5.
		// Entries that are not visible are not moved.
		int nIndex = 0;
		for(int i = 0; i < zEncourageReward.prior_list.Length; i++)
		{
			zEncourageReward.ENCOURAGE_TYPE currType = zEncourageReward.prior_list[i];
			bool bCondition = zEncourageReward.m_ConditionOkState[(int)currType];
			// The speed-up slot counts as visible while its effect runs, matching
			// RefreshAutoSpeedUp, which then shows the progress image in place of the button.
			if(!bCondition && currType == zEncourageReward.ENCOURAGE_TYPE.AUTO_SPEED_UP)
				bCondition = zUserData.Instance.IsAutoSpeedUpInEffect();

			if(bCondition)
			{
				Transform t;
				if(currType == zEncourageReward.ENCOURAGE_TYPE.AUTO_SPEED_UP)
					t = m_TransReaperSpeedUp;
				else
					t = GetEncourageBtnByType(currType).transform;
				RectTransform rt = t.gameObject.GetComponent<RectTransform>();
				if(nIndex >= 2) // push to bottom
				{
					int downIndex = nIndex - 2;
					t.transform.SetParent(m_EncourageGroupDown, false);
					rt.anchoredPosition = new Vector2(80, 87.5f + 175 * downIndex);
				}
				else
				{
					int upIndex = nIndex + 1;
					t.transform.SetParent(m_EncourageGroupUp, false);
					rt.anchoredPosition = new Vector2(80, -(87.5f + 175 * upIndex));
				}
				nIndex++;
			}
		}
	}
	private void _RefreshEncourageButtonsOneForOnce()
	{
		_SetEncourageButton(zEncourageReward.ENCOURAGE_TYPE.GAIN_MONEY, zEncourageReward.m_ConditionOkState[(int)zEncourageReward.ENCOURAGE_TYPE.GAIN_MONEY]);
		_SetEncourageButton(zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE, zEncourageReward.m_ConditionOkState[(int)zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE]);
		_SetEncourageButton(zEncourageReward.ENCOURAGE_TYPE.REAP_ALL, zEncourageReward.m_ConditionOkState[(int)zEncourageReward.ENCOURAGE_TYPE.REAP_ALL]);
		_SetEncourageButton(zEncourageReward.ENCOURAGE_TYPE.FILL_TRANS, zEncourageReward.m_ConditionOkState[(int)zEncourageReward.ENCOURAGE_TYPE.FILL_TRANS]);
		// Auto speed-up goes through RefreshAutoSpeedUp because its slot can show either the
		// button or the progress image.
		RefreshAutoSpeedUp(zEncourageReward.m_ConditionOkState[(int)zEncourageReward.ENCOURAGE_TYPE.AUTO_SPEED_UP]);
		_SetEncourageButton(zEncourageReward.ENCOURAGE_TYPE.RECALL_TRANS, zEncourageReward.m_ConditionOkState[(int)zEncourageReward.ENCOURAGE_TYPE.RECALL_TRANS]);

		_RefreshEncourageButtonsLayout();
	}

	private void _RefreshButtons() {
		// In the overview the farm-only buttons are hidden whatever their unlock state.
		bool isFarmOverview = isOverview();
		int farmid = zGameLogic.Instance().GetCurFarmID();
		Btn_Auto.gameObject.SetActive(!isFarmOverview && zUserData.Instance.IsAutoUnlocked());
		Btn_Transporter.gameObject.SetActive(!isFarmOverview && zUserData.Instance.IsTransporterUnlocked());
        Btn_BoxLevel.gameObject.SetActive(!isFarmOverview && zUserData.Instance.IsBoxUnlock());
		Btn_PriceUp_Enc.gameObject.SetActive(zUserData.Instance.IsEncourageUnlocked());
		Btn_Setting.gameObject.SetActive(zUserData.Instance.IsSettingUnlocked());

		if(!isFarmOverview) {
			Transform tBtnImg = Btn_BoxLevel.transform.Find("RawImg_Icon");
			RawImage rImg = tBtnImg.GetComponent<RawImage>();
			// The old texture is cleared so the previous farm's icon does not stay while the new
			// one loads.
			if(rImg.texture != null)
				rImg.texture = null;
			// The icon table is indexed with farmid - 1, since farm ids start at 1.
			zResourceManager.Instance.LoadSync(zConfig.path_factory_stuff_jiagongchang[farmid-1], (Object o)=>{
				rImg.texture = o as Texture;
			});
		}

		Btn_Home.gameObject.SetActive(!isOverview() && zUserData.Instance.IsHomeUnlocked());

		_RefreshBtnMode();

		Btn_Honor.gameObject.SetActive(zUserData.Instance.IsAchievementUnlock());

		// Each timer is scheduled only once and its id kept. The direct call right after it
		// updates the display at once instead of waiting for the timer.
		if(mMoneyUpTimer == 0)
		{
			mMoneyUpTimer = zTimer.Instance.RunScheduleTask(1.0f,  -1, (int timer)=>{
				_RefreshMoneyUpTimer();
			});
		}
		_RefreshMoneyUpTimer();

        if (mChallengeTimer == 0)
        {
            mChallengeTimer = zTimer.Instance.RunScheduleTask(1.0f, -1, (int timer) => {
                _RefreshChallengeTimer();
            });
        }
        _RefreshChallengeTimer();
    }

    string _GetChallengeString(int farmId, int cur, int need)
    {
        // The farm label uses string 1301 + farmId - 1, so farm 1 uses 1301. The shown count is
        // capped at need: cur 12 and need 10 show 10/10 in the finished color.
        string color = cur >= need ? ui_challenge.l_finish_color : ui_challenge.l_ing_color;

        return string.Format(@"<color={3}>{0}{1}/{2}</color>", zData.GetString(1301 + farmId - 1)
                                                        , Mathf.Min(cur, need), need, color);
    }

    int mChallengeTimer = 0;
    void _RefreshChallengeTimer()
    {
        double nowTime = zTimeUtil.GetNowUtcTime();
        zUserData.CHALLENGE_STATE eState = zUserData.Instance.GetChallengeState();

        Btn_Challenge1.gameObject.SetActive(eState == zUserData.CHALLENGE_STATE.CAN_ATTEND || eState == zUserData.CHALLENGE_STATE.IN_PROCESS);
        // Each button maps to its own group of challenge states. In any other state all three are
        // hidden.
        Btn_Challenge2.gameObject.SetActive(eState == zUserData.CHALLENGE_STATE.TIMEUP_AND_CAN_GETREWARD || eState == zUserData.CHALLENGE_STATE.IN_PROCESS_CAN_GETREWARD);
        Btn_Challenge3.gameObject.SetActive(eState == zUserData.CHALLENGE_STATE.WAIT_FOR_START);
        // Whether the panel was visible before this refresh. It lets the reward tip fire only on
        // the first refresh after the challenge leaves IN_PROCESS.
        bool isActive = InfoPanel_Challenge.gameObject.activeSelf;
        if (eState == zUserData.CHALLENGE_STATE.WAIT_FOR_START)
        {
            double nextOpenTime = zUserData.Instance.GetNextChallengeOpenTime();
            Btn_Challenge3.transform.Find("Text").GetComponent<Text>().text = zUtils.FormatTimeShort(nextOpenTime - nowTime);
        }

        if(eState == zUserData.CHALLENGE_STATE.IN_PROCESS)
        {
            InfoPanel_Challenge.gameObject.SetActive(true);
            // Remaining time is the start time plus the configured duration minus now.
            double resTime = zUserData.Instance.challenge_last_start_time + zUserData.Instance.cfg_Challenge_process_duration - nowTime;

            InfoPanel_Challenge.Find("Txt_Time").GetComponent<Text>().text = string.Format(zData.GetString(620), zUtils.FormatTime(resTime));

            int farm1 = zUserData.Instance.challenge_farm1;
            int farm2 = zUserData.Instance.challenge_farm2;
            int cur1 = zUserData.Instance.challenge_cur1;
            int need1 = zUserData.Instance.challenge_need1;
            int cur2 = zUserData.Instance.challenge_cur2;
            int need2 = zUserData.Instance.challenge_need2;

            InfoPanel_Challenge.Find("Txt_Info1").GetComponent<Text>().text = _GetChallengeString(farm1, cur1, need1);
            InfoPanel_Challenge.Find("Txt_Info2").GetComponent<Text>().text = _GetChallengeString(farm2, cur2, need2);
            // Only the in-process state keeps the panel visible. Every other state falls through
            // and hides it.
            return;
        }
        else if (eState == zUserData.CHALLENGE_STATE.IN_PROCESS_CAN_GETREWARD || eState == zUserData.CHALLENGE_STATE.TIMEUP_AND_CAN_GETREWARD)
        {
            if (isActive)
            {
                // The panel is hidden below, so on the next tick isActive is false and the tip
                // does not open again.
                zUIMan.Instance().ShowUIEx("ui/prefabs/ui_challenge_tip", (ui_base ui) => {
                    (ui as ui_challenge_tip).SetUsage(ui_challenge_tip.USAGE.SUCC);
                });
            }
        }

        InfoPanel_Challenge.gameObject.SetActive(false);
    }

	int mMoneyUpTimer = 0;
	private void _RefreshMoneyUpTimer() 
	{
		string strTime = "";
		// Fx shows for the whole time the double price is active. The countdown text appears only
		// in its last 300 seconds; for example, with 120 seconds left it shows that time.
		if(zUserData.Instance.IsDoublePriceEncourageInEffect())
        {
			double nowTime = zTimeUtil.GetNowUtcTime();
			double endTime = zUserData.Instance.GetDoublePriceEndTime();
			// 300s show txt
			if(endTime - nowTime < 300)
				strTime = zUtils.FormatTimeShort(endTime - nowTime);
            Btn_PriceUp_Enc.transform.Find("Fx").gameObject.SetActive(true);
        }
		else {
            Btn_PriceUp_Enc.transform.Find("Fx").gameObject.SetActive(false);
        }
		if(strTime.Length > 0)
		{
			Btn_PriceUp_Enc.transform.Find("RawImg_BgTime").gameObject.SetActive(true);
			Btn_PriceUp_Enc.transform.Find("RawImg_BgTime/Text").GetComponent<Text>().text = strTime;
		}
		else
			Btn_PriceUp_Enc.transform.Find("RawImg_BgTime").gameObject.SetActive(false);

	}

	/// <summary>
	/// The full refresh used by OnShow and OnCreate. _RefreshButtons runs first because it also
	/// starts the two timers.
	/// </summary>
	private void RefreshUI()
	{
		_RefreshButtons();
        RefreshHostReaper();
		_RefreshMoney();
		_RefreshExpLevel();
        _RefreshGainData();
		_RefreshEncourageButtonsOneForOnce();
		_RefreshAchievement();
		_RefreshHomeRedSpot();
    }
    private void _RefreshHomeRedSpot()
	{
		bool bCanUnlockNextFarm = false;
		
		// Checks farms 1 to fix_farm_count and stops at the first locked farm that meets both the
		// level condition and the previous-farm condition.
		for(int i = 0; i < zConfig.fix_farm_count; i++)
		{
			int nCurrFarmId = i + 1;
			if( zUserData.Instance.GetFarmData(nCurrFarmId).unlocked == 0 )
			{
				int nLevel;
				bool isLevelOk = zUserData.Instance.IsFarmUnlocked_ConditionLv(nCurrFarmId, out nLevel);
				bool isPrevOk = zUserData.Instance.IsFarmUnlocked_ConditionPrev(nCurrFarmId);
				if( isLevelOk && isPrevOk )
				{
					bCanUnlockNextFarm = true;
					break;
				}
			}
		}
		// 可解锁新农场
		Btn_Home.transform.Find("RawImg_New").gameObject.SetActive(bCanUnlockNextFarm);
    }
    /// <summary>
    /// With no current farm (an id of 0 or below) the rates of every unlocked farm are summed.
    /// Otherwise the current farm's rates are shown.
    /// </summary>
    private void _RefreshGainData()
	{
		int farmId = zGameLogic.Instance().GetCurFarmID();
		double nGainSpeed = 0;
		float nReapSpeed = 0;
		float nTransportSpeed = 0;
		if(farmId <= 0) { // overview
			for(int i = 0; i < zConfig.fix_farm_count; i++)
			{
				if(zUserData.Instance.GetFarmData(i+1).unlocked > 0) {
					nGainSpeed += zUserData.Instance.Display_GetFarmGainSpeed(i + 1);
					nReapSpeed += zUserData.Instance.Display_GetFarmReapSpeed(i + 1);
					nTransportSpeed += zUserData.Instance.Display_GetFarmTransportSpeed(i + 1);
				}
			}
		} else {
			nGainSpeed = zUserData.Instance.Display_GetFarmGainSpeed(farmId);
			nReapSpeed = zUserData.Instance.Display_GetFarmReapSpeed(farmId);
			nTransportSpeed = zUserData.Instance.Display_GetFarmTransportSpeed(farmId);

			// adjust speed during DoReapAll
			zFarmLand farm = zGameLogic.Instance().GetFarm();
			// During a reap-all in the loaded farm, 3 is added to the displayed reap speed.
			if(farm != null && farm.IsReapingAll())
				nReapSpeed += 3;
		}

		// The gain speed is cast to long before formatting, which drops any fraction.
		InfoPanel_Total.Find("Img_Bg1/Text").GetComponent<Text>().text = string.Format(zData.GetString(401), zUtils.FormatMoney((long)nGainSpeed));
		InfoPanel_Total.Find("Img_Bg2/Text").GetComponent<Text>().text = string.Format(zData.GetString(402), zUtils.FormatFloat(nReapSpeed, 2));
		InfoPanel_Total.Find("Img_Bg3/Text").GetComponent<Text>().text = string.Format(zData.GetString(403), zUtils.FormatFloat(nTransportSpeed, 2));
	}

	private void _RefreshAchievement()
	{
		bool bRedDot = false;
		// CheckAchievementNotify decides whether the red dot on the honor button shows.
		zUserData.Instance.CheckAchievementNotify(out bRedDot);
		Btn_Honor.transform.Find("RawImg_New").gameObject.SetActive(bRedDot);
	}

	private void _RefreshBtnMode()
	{
		int farmid = zGameLogic.Instance().GetCurFarmID();
		// When the reaper is in another farm, only Summon can show, and only inside a farm. When
		// it is in this farm, Summon hides and Mode follows the unlock state.
		if(zUserData.Instance.host_reaper_in_farmId != farmid) {
			Btn_Summon.gameObject.SetActive(farmid != 0);
			Btn_Mode.gameObject.SetActive(false);
			return;
		}
		Btn_Summon.gameObject.SetActive(false);

		// switch between F-A
		zUserData.REAPER_WORK_STATE currState = zUserData.Instance.host_reaper_cur_state;
		Btn_ModelActiveImg.gameObject.SetActive(currState == zUserData.REAPER_WORK_STATE.Working_Auto);

		Btn_Mode.gameObject.SetActive(zUserData.Instance.IsAutoManuallySwitchUnlocked());
	}

    /// <summary>
    /// Only the singleton reference is cleared. The static ready flag and the callback queue keep
    /// their values.
    /// </summary>
    void OnDestroy()
    {
		Instance = null;
    }

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other code should check it for null.
	/// </summary>
	public static ui_mainmenu_hud Instance = null;

}
