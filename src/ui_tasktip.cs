/*
 * Compact tracker for zTaskMgr's current task, refreshed each frame. The icon, hint text and name
 * change only when the task or its state does, while the progress bar updates every frame. A DONE
 * task shows a done icon at 87 by 87 and hides the hint. Otherwise the icon and hint come from the
 * task's farm, or from the host reaper when farmID is 0. The Go button opens the ui_taskinfo
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Task;

public class ui_tasktip : ui_base {
	public 	static ui_tasktip Instance = null;

	public 	Button 		btnGo;

	public 	RawImage	taskIcon;

	public 	Image		sliderFill;
	public 	Text		taskIconTip;
	public 	Text		taskDesc;
	public 	Text		sliderValue;

	private	string 		_strPathIcon = string.Empty;

	private	zTask		_curTask = null;
	private TASK_STATE	_lastState;

	private static string TASK_UI_INFO_PATH = "ui/prefabs/ui_taskinfo";
	private static string HOST_REAPER_ICON_PATH = @"ui/art/icon_zhushougeji2_chengjiu";
	private static string DONE_ICON_PATH = @"ui/art/zhuangyuan_jiesuo";

	// ugui event fun
	void Awake() {
		Instance = this;
	}

	public override void OnCreate() {
		base.OnCreate();
		btnGo.onClick.AddListener(OnClickBtnGo);
	}

	public override void OnShow(bool bShow) {
		base.OnShow(bShow);
		if (bShow) {
			Refresh();
            // Made the first sibling, so it draws beneath the other children of the same parent.
            transform.SetAsFirstSibling();
        } else {
			_curTask = null;
			zResourceManager.Instance.ReleaseResource(_strPathIcon);
			_strPathIcon = string.Empty;
		}
	}

	private void Refresh() {
		zTask curTask = zTaskMgr.instance.curTrackingTask;
		if(curTask == null) return;	// the task manager closed this panel; it goes at the end of the frame
		if(curTask != _curTask || _lastState != curTask.curState) {

			// 任务图标
			if(curTask.curState == TASK_STATE.DONE) {
				SetIcon(DONE_ICON_PATH, true);
				taskIcon.rectTransform.sizeDelta = new Vector2(87, 87);
				taskIconTip.gameObject.SetActive(false);
			} else {
				if(curTask.farmID != 0) {
					SetIcon(zConfig.path_overview_icon[curTask.farmID-1], true);
					// Hint strings run in farm order: farm 1 reads string 1301 and farm 3 reads
					// 1303.
					taskIconTip.text = zData.GetString(1301+curTask.farmID-1);
				} else {
					SetIcon(HOST_REAPER_ICON_PATH, true);
					taskIconTip.text = zData.GetString(98);
				}
				taskIconTip.gameObject.SetActive(true);
			}

			// 任务描述
			taskDesc.text = curTask.name;

		}
		_curTask = curTask;
		_lastState = curTask.curState;

		float process, totalProcess;
		curTask.GetProgress(out process, out totalProcess);
		// Updated every frame even when the redraw above is skipped; 4 of 8 fills the bar to 0.5.
		sliderFill.fillAmount = process / totalProcess;
		sliderValue.text = process + "/" + totalProcess;
	}

	void Update() {
		Refresh();
    }


	void OnClickBtnGo() {
		zUIMan.Instance().ShowUI(TASK_UI_INFO_PATH);
	}

	public void SetIcon(string pathIcon, bool bNativeSize) {
		// Skips loading when this path is already shown. The previous texture is released inside
		// the callback, once the new one has arrived.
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
}
