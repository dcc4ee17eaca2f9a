/*
 * Detail panel for the task that zTaskMgr is tracking. Each Update calls Refresh, which redraws
 * the buttons, icon, texts and reward only when the tracked task or its state changes, but updates
 * the progress bar every frame. The buttons either claim the reward, directly or after an ad
 * through zSDKManager, or go to the task through DoJump, which picks a target by jump mode. Hiding
 * the panel releases both icons and clears the cached task, so the next show redraws everything.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Task;

public class ui_taskinfo : ui_base {
	/// <summary>
	/// Set in Awake to the latest instance; nothing in this class clears it.
	/// </summary>
	public 	static ui_taskinfo Instance = null;

	public 	Button 		btnBlack;
	public 	Button 		btnClose;
	public 	Button 		btnGo;
	public 	Button 		btnGet;
	public 	Button 		btnWatch;
	
	public 	RawImage	taskIcon;
	public 	RawImage	rewardIcon;

	public 	Image		sliderFill;
	public 	Text		taskTitle;
	public 	Text		taskDesc;
	public 	Text		sliderValue;
	public 	Text		rewardValue;

	/// <summary>
	/// Path of the texture now in taskIcon, with empty meaning none. It is what gets released when
	/// the icon changes or the panel hides.
	/// </summary>
	private	string 		_strPathIcon = string.Empty;
	private	string 		_strPathRewardIcon = string.Empty;

	private	zTask		_curTask = null;
	/// <summary>
	/// State seen on the last Refresh; together with _curTask it decides whether the full redraw
	/// runs.
	/// </summary>
	private TASK_STATE	_lastState;

	private static string TASK_UI_INFO_PATH = "ui/prefabs/ui_taskinfo";
	private static string HOST_REAPER_ICON_PATH = @"ui/art/icon_zhushougeji2_chengjiu";
	private static string ICON_GOLD_PATH = @"ui/art/zidongshougeji_jinbi";
	private static string ICON_DIAMOND_PATH = @"ui/art/icon_zuanshi";


	// ugui event fun
	void Awake() {
		Instance = this;
	}

	public override void OnCreate() {
		base.OnCreate();
		btnBlack.onClick.AddListener(OnClickClose);
		btnClose.onClick.AddListener(OnClickClose);
		btnGo.onClick.AddListener(OnClickGo);
		btnGet.onClick.AddListener(OnClickGet);
		btnWatch.onClick.AddListener(OnClickWatch);
	}

	public override void OnShow(bool bShow) {
		base.OnShow(bShow);
		if (bShow) {
			Refresh();
			zEventManager.Instance.RaiseEvent(zEventManager.ui_open_taskinfo, null);
		} else {
			// Clearing the cached task forces a full redraw the next time the panel shows.
			_curTask = null;
			zResourceManager.Instance.ReleaseResource(_strPathIcon);
			zResourceManager.Instance.ReleaseResource(_strPathRewardIcon);
			_strPathIcon = string.Empty;
			_strPathRewardIcon = string.Empty;
		}
	}

	private void Refresh() {
		zTask curTask = zTaskMgr.instance.curTrackingTask;
		if(curTask == null) return;	// the task manager closed this panel; it goes at the end of the frame
		// Full redraw only when the tracked task is a different object or its state has moved, for
		// example to DONE.
		if(curTask != _curTask || _lastState != curTask.curState) {
            
			// 功能按钮
			if(curTask.curState == TASK_STATE.DONE) {
				btnGet.gameObject.SetActive(true);
				btnGo.gameObject.SetActive(false);
			} else {
				btnGet.gameObject.SetActive(false);
				// Go shows only when the task's jump mode is not the zero value.
				btnGo.gameObject.SetActive(curTask.GetJumpMode() != 0);
			}

			// 任务图标
			if(curTask.farmID != 0) {
				// farmID is 1-based here: farm 1 uses index 0 of path_overview_icon, and a farmID
				// of 0 falls back to the host reaper icon.
				SetIcon(zConfig.path_overview_icon[curTask.farmID-1], true);
			} else {
				SetIcon(HOST_REAPER_ICON_PATH, true);
			}

			// 任务描述
			taskDesc.text = curTask.explain;

			// 任务名称
			taskTitle.text = curTask.name;

			// 奖励
			if(curTask.gold > 0) {
				SetRewardIcon(ICON_GOLD_PATH, true);
				// The gold reward is run through Offline_GetCalcMoneyWithTime before it is shown.
				long nMoney = (long)zUserData.Instance.Offline_GetCalcMoneyWithTime(curTask.gold);
				rewardValue.text = "+" + zUtils.FormatMoney(nMoney);
			} else if(curTask.diamond > 0) {
				SetRewardIcon(ICON_DIAMOND_PATH, true);
				rewardValue.text = "+" + curTask.diamond;
			}
		}
		_curTask = curTask;
		_lastState = curTask.curState;

		float process, totalProcess;
		curTask.GetProgress(out process, out totalProcess);
		// With process 3 of 10 the bar fills to 0.3 and reads 3/10.
		sliderFill.fillAmount = process / totalProcess;
		sliderValue.text = process + "/" + totalProcess;
	}

	void Update() {
		Refresh();
	}

	void OnClickClose() {
		DestroyPanel();
	}

	void OnClickGo() {
		if (_curTask == null) return;
		DoJump();
	}

	void OnClickGet() {
		if (_curTask == null) return;
		// Passes false here, where the ad path in OnClickWatch passes true.
		zTaskMgr.instance.CompleteTask(_curTask.id, false);
		zUIMan.Instance().UISound(3005);
		zUIMan.Instance().PlayFullScreenFxGainMoney();
		DestroyPanel();
	}

	void OnClickWatch() {
		if (_curTask == null) return;
		// The claim and the close happen only in the callback given to LoadAndShow, and _curTask
		// is read when that callback runs, not when the button was pressed.
		zSDKManager.Instance.LoadAndShow(()=>{
			zTaskMgr.instance.CompleteTask(_curTask.id, true);
			zUIMan.Instance().UISound(3005);
			zUIMan.Instance().PlayFullScreenFxGainMoney();
			DestroyPanel();
		});
	}

	public void SetIcon(string pathIcon, bool bNativeSize) {
		// Skips loading when this path is already shown. The old texture is released inside the
		// callback after the new one arrives, and only then is the new path stored.
		if(!_strPathIcon.Equals(pathIcon)) {
			zResourceManager.Instance.LoadSync(pathIcon, o => {
				taskIcon.texture = null;
				zResourceManager.Instance.ReleaseResource(_strPathIcon);
				taskIcon.texture = o as Texture;
				if(bNativeSize) taskIcon.SetNativeSize();
				_strPathIcon = pathIcon;
			});
		}
	}

	public void SetRewardIcon(string pathIcon, bool bNativeSize) {
		if(!_strPathRewardIcon.Equals(pathIcon)) {
			zResourceManager.Instance.LoadSync(pathIcon, o => {
				rewardIcon.texture = null;
				zResourceManager.Instance.ReleaseResource(_strPathRewardIcon);
				rewardIcon.texture = o as Texture;
				if(bNativeSize) rewardIcon.SetNativeSize();
				_strPathRewardIcon = pathIcon;
			});
		}
	}

	public void DoJump() {
		if (_curTask == null || _curTask.GetJumpMode() == TASK_JUMP_MODE.NOT_AVAILABLE) return;
		List<float> jumpParameters = _curTask.GetJumpParams();
		TASK_JUMP_MODE jumpMode = _curTask.GetJumpMode();

        switch (jumpMode) {
            case TASK_JUMP_MODE.HOME: {
					// Current farm 0 gets only tip 91; any other farm switches to the
					// BIGWORD_OVERVIEW stage with ID 0.
					if (zGameLogic.Instance().GetCurFarmID()==0) {
                        zUIMan.Instance().FlashTip(zData.GetString(91));
						DestroyPanel();
					} else {
						zGameLogic.Instance().ChangeGameStage(zGameLogic.GAME_WORLD_STATE.BIGWORD_OVERVIEW, 0);
						DestroyPanel();
					}
					break;
			}
            case TASK_JUMP_MODE.FARM: case TASK_JUMP_MODE.FARM_UPGRADE: {
					// The first jump parameter is the farm ID. Null parameters or ID 0 end the
					// jump with the panel still open.
					int farm_id = jumpParameters != null ? (int)jumpParameters[0] : 0;
					if (farm_id == 0) return; 
					if (zUserData.Instance.IsFarmUnlocked(farm_id)) {
						// Already on that farm: play a sound and show a tip, and for FARM_UPGRADE
						// open the farm prop page with the second parameter as the prop ID.
						if (zGameLogic.Instance().GetCurFarmID()==farm_id) {
							zUIMan.Instance().UISound(3008);
                            zUIMan.Instance().FlashTip(zData.GetString(616));
							if(jumpMode == TASK_JUMP_MODE.FARM_UPGRADE) {
								int propId = (int)jumpParameters[1];
								zUIMan.Instance().ShowFarmProps(propId);
							}
						} else {
							// The stage change waits for a finish callback registered just before
							// DestroyPanel. For FARM_UPGRADE, the second parameter is handed to
							// zUserData before the farm stage starts.
							AddFinishCallback(()=>{
								if(jumpMode == TASK_JUMP_MODE.FARM_UPGRADE) {
									zUserData.Instance.SetTaskJumpAutoOpenFarmPropPage((int)jumpParameters[1]);
								}
								zGameLogic.Instance().ChangeGameStage(zGameLogic.GAME_WORLD_STATE.FARM_REAPING, farm_id);
							});
						}
						DestroyPanel();
					} else {
						int reqLv;
						// Locked farm: compare the body part level with the required level. If 5
						// is required, body level 6 gives tip 2001 and a return to the overview,
						// while body level 4 gives tip 2000 with 5 and leaves the panel open.
						zUserData.Instance.IsFarmUnlocked_ConditionLv(farm_id, out reqLv);
						if (zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BODY] >= reqLv) {
							zUIMan.Instance().FlashTip(zData.GetString(2001));
							if (zGameLogic.Instance().GetCurFarmID()==0) {
								DestroyPanel();
							} else {
								zGameLogic.Instance().ChangeGameStage(zGameLogic.GAME_WORLD_STATE.BIGWORD_OVERVIEW, 0);
								DestroyPanel();
							}
						} else {
							zUIMan.Instance().FlashTip(string.Format(zData.GetString(2000), reqLv));
						}

					}
					break;
			}
			case TASK_JUMP_MODE.HOST_REAPER_UPGRADE: {
					// Page defaults to 0 with no parameters; it is selected on ui_reaper_main once
					// that panel has been shown.
					int page = jumpParameters != null ? (int)jumpParameters[0] : 0;
					zUIMan.Instance().ShowUIEx("ui/prefabs/ui_reaper_main", (ui_base ui) => {
						(ui as ui_reaper_main).SelectToggle(page);
					});
					DestroyPanel();
					break;
			}
			case TASK_JUMP_MODE.CHALLENGE: {
					// The challenge panel opens in every state except INVALID, LOCKED and
					// WAIT_FOR_START; those states get tip 629 and the panel stays open.
					if (zUserData.Instance.GetChallengeState() != zUserData.CHALLENGE_STATE.INVALID && zUserData.Instance.GetChallengeState() != zUserData.CHALLENGE_STATE.LOCKED && zUserData.Instance.GetChallengeState() != zUserData.CHALLENGE_STATE.WAIT_FOR_START) {
						zUIMan.Instance().ShowUI("ui/prefabs/ui_challenge");
						DestroyPanel();
					} else {
						zUIMan.Instance().FlashTip(zData.GetString(629));
					}
					break;
			}
		}
	}

}
