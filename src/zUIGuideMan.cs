/*
 * Runs a step-by-step tutorial whose steps come from the guide JSON in zUserData. Each step is a
 * JsonData object whose keys (id, before, op_type, op_param, text, next_trigger, trigger_param,
 * after) decide what to open, what to highlight and what moves the guide on. StartGuide looks a
 * step up by id, records it and calls EnterGuide, which runs the "before" action and arms the
 * trigger. PerformGuide then shows the mask, the swipe hint or a blocking state, either at once or
 * 0.2 s later when EnterGuide opened a UI. Each trigger (a click, a game event, a delay timer or a
 * check polled in Update) calls TryNext, which runs LeaveGuide and then starts id+1, or ends the
 * guide when that id is missing. mCurrentGuide is the shared state: null means no guide is
 * running.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// guide manager
/// </summary>
public class zUIGuideMan : MonoBehaviour, ICanvasRaycastFilter, IPointerClickHandler 
{
    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static zUIGuideMan Instance;

    private ui_guide_worker mGuideWorkUI;

    private Transform mSwipe;

    private Canvas mCanvas;

    /// <summary>
    /// Returned by IsRaycastLocationValid while the worker panel is hidden. Each EnterGuide resets
    /// it to false, and only the "forbid" op type sets it to true.
    /// </summary>
    private bool bDefaultBlockClick;

    private GUIStyle mGUIStyleNormal;

    /// <summary>
    /// Step ids arrive boxed as int and finish markers as strings. Dictionary lookup uses boxed
    /// equality, so int 6 matches key [6], and an id missing from the table sends nothing.
    /// </summary>
    private void TrySendEvent(object step)
    {
        if (l_step_to_sdk_event.ContainsKey(step))
        {
            var sdk_event = SDKDataEvents.guide_step;
            var sdk_params = new Dictionary<string, object>
            {
                ["guidestep_desc"] = l_step_to_sdk_event[step],
            };
            zSDKManager.SendEvent(sdk_event, sdk_params);
        }
    }

    /// <summary>
    /// Maps selected step ids and the two finish markers to the description sent with
    /// SDKDataEvents.guide_step.
    /// </summary>
    private Dictionary<object, string> l_step_to_sdk_event = new Dictionary<object, string>()
    {
        [1] = "guide_step_begin",
        [2] = "1",
        [6] = "2",
        [8] = "3",
        [17] = "4",
        [23] = "5",
        [25] = "6",
        [33] = "7",
        [37] = "8",
        [43] = "9",
        [51] = "10",
        [56] = "11",
        ["finish_normal"] = "guide_step_finish",
        ["finish_challenge"] = "guide_step_plus",
    };

    /// <summary>
    /// camera target mode set by the current guide step
    /// </summary>
    public string FollowTarget = "";

    public Canvas GetCanvas()
    {
        return mCanvas;
    }

    /// <summary>
    /// current op
    /// </summary>
    public string curOp = "";

    /// <summary>
    /// current target to next step:  desize how to enter next step
    /// </summary>
    public string nextTrigger = "";

    /// <summary>
    /// True for the swipe, finish and wait op types, or at any step once user data reports the
    /// auto/manual switch unlocked.
    /// </summary>
    public bool CanReaperMove()
    {
        return curOp == "swipe" || curOp == "finish" || curOp == "wait" || zUserData.Instance.IsAutoManuallySwitchUnlocked();
    }

    /// <summary>
    /// As an ICanvasRaycastFilter, returning true makes this overlay catch the pointer, which also
    /// feeds OnPointerClick. Returning false lets the pointer pass through. Click-triggered steps
    /// catch every point so any tap advances. Otherwise the visible worker decides per point, and
    /// when the worker is hidden bDefaultBlockClick decides.
    /// </summary>
    public bool IsRaycastLocationValid(UnityEngine.Vector2 sp, UnityEngine.Camera eventCamera)
    {
        if (this.TryGetData("next_trigger", "") == "click")
        {
            return true;
        }

        if (mGuideWorkUI.gameObject.activeSelf)
        {
            return this.mGuideWorkUI.IsClickValid(sp, eventCamera);
        }
        else
        {
            return this.bDefaultBlockClick;
        }
    }

    /// <summary>
    /// Expects a child "Canvas", a child "Canvas/ui_swipe" and a ui_guide_worker below this object.
    /// Both overlays start hidden.
    /// </summary>
    void Awake()
    {
        Instance = this;
        mCanvas = transform.Find("Canvas").GetComponent<Canvas>();
        this.mGuideWorkUI = this.GetComponentInChildren<ui_guide_worker>();
        this.mSwipe = this.transform.Find("Canvas/ui_swipe");

        mGuideWorkUI.gameObject.SetActive(false);
        this.mSwipe.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the live step object, or null when no guide is running.
    /// </summary>
    public JsonData GetCurGuide()
    {
        return mCurrentGuide;
    }

    /// <summary>
    /// Returns the value's ToString, or the default when no guide is active or the key is absent,
    /// so callers can use it while idle.
    /// </summary>
    private string TryGetData(string key, string defaultData)
    {

        if (mCurrentGuide != null && mCurrentGuide.ContainsKey(key))
        {
            return mCurrentGuide[key].ToString();
        }

        return defaultData;
    }

    /// <summary>
    /// Unlike TryGetData this reads mCurrentGuide without a null test. StartGuide calls it only
    /// after checking for null first.
    /// </summary>
    private int TryGetNumber(string key, int num)
    {
        if (mCurrentGuide.ContainsKey(key))
        {
            return (int)mCurrentGuide[key];
        }

        return num;
    }

    /// <summary>
    /// Unsubscribes before advancing, so the same event type firing again cannot advance the
    /// following step too.
    /// </summary>
    private void EventHandler(zEventManager.zGameEvent e)
    {
        if (this.TryGetData("next_trigger", "") == "event")
        {
            string eventType = TryGetData("trigger_param", "");
            if (eventType.Length > 0)
            {
                Debug.LogWarning("- event:" + eventType);
                zEventManager.Instance.RemoveHandler(eventType, EventHandler);
            }
        }
        this.TryNext();
    }

    /// <summary>
    /// enter the current guide step
    /// </summary>
    private bool EnterGuide()
    {
        int id = (int)mCurrentGuide["id"];

        this.TrySendEvent(id);

        // Clears the previous step's forbid and check state before this step sets its own.
        bDefaultBlockClick = false;
        m_bHasCheck = false;

        // Set when the "before" action opens a UI and schedules PerformGuide itself. StartGuide
        // then skips its direct PerformGuide call.
        bool bHostOp = false;

        string beforeData = this.TryGetData("before", "");

        if (beforeData == "reward_100")
        {
            zUIMan.Instance().ShowUI("ui/prefabs/ui_guide_reward");
        }
        else if (beforeData == "close_all_ui")
        {
            zUIMan.Instance().CloseAllPopUI();
        }
        else if (beforeData.StartsWith("open_host_reaper_"))
        {
            // The page comes from the suffix, e.g. "open_host_reaper_2" gives 2, passed to
            // SelectToggle once the UI is shown. A non-numeric suffix makes int.Parse throw.
            int page = int.Parse(beforeData.Replace("open_host_reaper_", ""));
            zUIMan.Instance().ShowUIEx("ui/prefabs/ui_reaper_main", (ui_base ui) =>
            {
                ((ui_reaper_main)ui).SelectToggle(page);
            });

            // Defers PerformGuide by 0.2 s instead of calling it now, so it runs after the UI
            // opened above.
            zTimer.Instance.RunDelayTask(0.2f, () =>
            {
                this.PerformGuide();
            });
            bHostOp = true;
        }
        else if (beforeData.StartsWith("open_farm_props_"))
        {
            int index = int.Parse(beforeData.Replace("open_farm_props_", ""));
            zUIMan.Instance().ShowFarmProps(index);

            zTimer.Instance.RunDelayTask(0.2f, () =>
            {
                this.PerformGuide();
            });

            bHostOp = true;
        }
        else if (beforeData == "open_ui_challenge")
        {
            zUIMan.Instance().ShowUI("ui/prefabs/ui_challenge");
        }
        else if (beforeData == "camera_follow_bag")
        {
            // The camera actions store their name in FollowTarget, lock the camera to a target and
            // forbid scene drag. LeaveGuide undoes both when FollowTarget is non-empty.
            FollowTarget = "camera_follow_bag";
            zFollowCamera.Instance.SetForceTargetMode(true);
            zTouchManager.Instance.ForbidDragScene(true);
        }
        else if (beforeData == "camera_to_box" || beforeData == "camera_to_box_no_focus")
        {
            FollowTarget = beforeData;
            zFollowCamera.Instance.SetForceTargetMode(true);
            zTouchManager.Instance.ForbidDragScene(true);
        }
        else if (beforeData == "camera_to_worker")
        {
            FollowTarget = beforeData;
            zFollowCamera.Instance.SetForceTargetMode(true);
            zTouchManager.Instance.ForbidDragScene(true);
        }
        else if (beforeData == "camera_follow_host")
        {
            FollowTarget = beforeData;
            zFollowCamera.Instance.SetForceTargetMode(true);
            zTouchManager.Instance.ForbidDragScene(true);
        }

        // Sets the panel height per "before" action. For example, "open_host_reaper_1" matches the
        // first test and gets 200, "camera_to_worker" gets -700, and an empty "before" gets -321.
        if (beforeData.StartsWith("open_farm_props_") || beforeData.StartsWith("open_host_reaper"))
        {
            this.mGuideWorkUI.SetHeight(200);
        }
        else if (beforeData.StartsWith("open_host_reaper_"))
        {
            this.mGuideWorkUI.SetHeight(0);
        }
        else if(beforeData == "camera_to_worker")
        {
            this.mGuideWorkUI.SetHeight(-700);
        }
        else
        {
            this.mGuideWorkUI.SetHeight(-321);
        }

        // camera_to_box, camera_to_box_no_focus and camera_to_worker all contain "camera_to" and
        // get the arrow pointer. Every other action gets the finger.
        if (beforeData.Contains("camera_to"))
        {
            this.mGuideWorkUI.SetPointerStyle(ui_guide_worker.ArrayType.Arrow_Array);
        }
        else
        {
            this.mGuideWorkUI.SetPointerStyle(ui_guide_worker.ArrayType.Arrow_Finger);
        }

        //next trigger
        string nextData = this.TryGetData("next_trigger", "");

        // Event steps subscribe here. EventHandler or ForceStopGuide later removes the handler by
        // reading the same trigger_param.
        if (nextData == "event")
        {
            string eventType = TryGetData("trigger_param", "");
            if (eventType.Length > 0)
            {
                zEventManager.Instance.AddEventHandler(eventType, EventHandler);
            }
        }
        else if (nextData == "delay")
        {
            // Without trigger_param the step waits 3 seconds. The delay task is not cancelled when
            // the step ends another way, so it moves on only if this step is still the current one.
            int passSecond = this.TryGetNumber("trigger_param", 3);
            JsonData delayGuide = mCurrentGuide;
            zTimer.Instance.RunDelayTask(passSecond, () => { if (mCurrentGuide == delayGuide) this.TryNext(); });
        }
        else if (nextData == "check")
        {
            // Update polls the condition named in trigger_param while this flag is set.
            this.m_bHasCheck = true;
        }

        // Resets the highlight radius to 80 at every step.
        this.mGuideWorkUI.circle_radius = 80;

        // Public copy of the trigger type. The private readers still go to the JSON.
        this.nextTrigger = nextData;
        return bHostOp;
    }

    /// <summary>
    /// perform current active guide
    /// </summary>
    private void PerformGuide()
    {
        //touch prefrom
        string opType = TryGetData("op_type", "");

        // Scene drag is locked for mask and mask_through. mask_pinch and every other op type
        // release it.
        if (opType == "mask" || opType == "mask_through")
        {
            zTouchManager.Instance.ForbidDragScene(true);
        }
        else
        {
            zTouchManager.Instance.ForbidDragScene(false);
        }

        // The three mask kinds differ only in the flags passed to the worker: mask (block, no
        // zoom), mask_through (no block, no zoom), mask_pinch (block, zoom).
        if (opType == "mask" || opType == "mask_through" || opType == "mask_pinch")
        {
            zTouchManager.Instance.ClearTouch();
            //target
            string opParam = TryGetData("op_param", "");
            mGuideWorkUI.gameObject.SetActive(true);
            mSwipe.gameObject.SetActive(false);
            //desc
            string msg = TryGetData("text", "");
            mGuideWorkUI.SetString(msg);

            if(opType == "mask_through")
            {

                mGuideWorkUI.SetDefaultBlock(false);
                mGuideWorkUI.SetEnableZoom(false);

            }
            else if(opType == "mask_pinch")
            {
                mGuideWorkUI.SetDefaultBlock(true);
                mGuideWorkUI.SetEnableZoom(true);
            }
            else
            {
                mGuideWorkUI.SetDefaultBlock(true);
                mGuideWorkUI.SetEnableZoom(false);

            }

            // Resets the center to the same value StartGuide uses, before looking up the target.
            // If the target is missing or delayed, the previous step's center is not reused.
            mGuideWorkUI.circle_center = new Vector4(-9999,-9999,0,0);

            if (opParam != "")
            {
                // A "Farm" prefix names a farm block. For example, "Farm3" gives id 3, and that
                // block's world position is focused through SetMaskFocus.
                if (opParam.StartsWith("Farm"))
                {

                    var homeland = zGameLogic.Instance().GetHome();
                    int id = int.Parse(opParam.Replace("Farm", ""));
                    var farm = homeland.GetFarmBlock(id);
                    SetMaskFocus(farm.position);
                }
                else
                {
                    float delay = 0;

                    //特殊处理!!!
                    if(opParam.Contains("ui_levelup_reward/Widget/Btn_Get"))
                    {
                        opParam = "ui_levelup_reward/Widget/Buttons/Btn_Get";
                        delay = 0.5f;
                    }
                    else if (opParam.Contains("ui_mainmenu_hud/Widget/LT/Btn_Mode"))
                    {
                        opParam = "ui_mainmenu_hud/Widget/LT/Btn_Mode";
                        delay = 0.5f;
                    }
                    else if (opParam.Contains("ui_tasktip"))
                    {
                        delay = 0.5f;
                    }

                    // Converts the control's world position to screen space with the UI canvas
                    // camera, then into the worker's local space with this canvas's camera. If the
                    // control is not found, the center stays at its reset value.
                    zTimer.OnTimeStart focusTarget = () =>
                    {
                        var ui = zUIMan.Instance().FindControl(opParam);
                        if (null == ui)
                        {
                            Debug.LogError("not found " + opParam);
                            return;
                        }

                        Vector2 target = RectTransformUtility.WorldToScreenPoint(zUIMan.Instance().GetCanvas().worldCamera, ui.position);
                        Vector2 pos;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(this.mGuideWorkUI.GetComponent<RectTransform>(), target, mCanvas.worldCamera, out pos);
                        mGuideWorkUI.circle_center = new Vector4(pos.x, pos.y,0,0);
                    };

                    if(delay > 0)
                    {
                        zTimer.Instance.RunDelayTask(delay, focusTarget);
                    }
                    else
                    {
                        focusTarget();
                    }
                }
            }
        }
        else if (opType == "swipe")
        {
            // Swipe steps show only the swipe hint. Clicks are then decided by bDefaultBlockClick,
            // which is false unless a forbid step is active.
            mGuideWorkUI.gameObject.SetActive(false);
            mSwipe.gameObject.SetActive(true);
        }
        else if(opType == "forbid")
        {

            mGuideWorkUI.gameObject.SetActive(false);
            mSwipe.gameObject.SetActive(false);
            // Both overlays are hidden, but IsRaycastLocationValid now returns true, so every
            // click lands on this overlay.
            this.bDefaultBlockClick = true;
        }
        else if(opType == "wait")
        {
            mGuideWorkUI.gameObject.SetActive(false);
            mSwipe.gameObject.SetActive(false);
        }

        // Stored for CanReaperMove. It is set even for op types not handled above.
        this.curOp = opType;

    }

    /// <summary>
    /// Does nothing when idle. It differs from EndGuide in that it removes the event handler, sends
    /// no finish event and schedules no 7-day reward check. A pending delay trigger then finds
    /// mCurrentGuide changed and does not advance.
    /// </summary>
    public void ForceStopGuide()
    {
        if(mCurrentGuide != null)
        {
            Debug.Log("guide force stopped!");

            if (this.TryGetData("next_trigger", "") == "event")
            {
                string eventType = TryGetData("trigger_param", "");
                if (eventType.Length > 0)
                {
                    zEventManager.Instance.RemoveHandler(eventType, EventHandler);
                }
            }

            mGuideWorkUI.gameObject.SetActive(false);
            mSwipe.gameObject.SetActive(false);
            zFollowCamera.Instance.SetForceTargetMode(false);
            zTouchManager.Instance.ForbidDragScene(false);
            this.enabled = false;
            mCurrentGuide = null;
        }
    }

    /// <summary>
    /// Reads the step that is ending, so it must run before StartGuide replaces mCurrentGuide.
    /// </summary>
    private void LeaveGuide()
    {
        string afterData = this.TryGetData("after", "");

        if (afterData == "close_all_ui")
        {
            zUIMan.Instance().CloseAllPopUI();
        }
        else if (afterData == "finish")
        {
            zUIMan.Instance().CloseAllPopUI();
            this.EndGuide();
        }

        // Releases the camera lock and drag ban only when the ending step set a camera target.
        if (FollowTarget.Length > 0)
        {
            //FollowTraget is used to forbind player drag
            zFollowCamera.Instance.SetForceTargetMode(false);
            zTouchManager.Instance.ForbidDragScene(false);
        }

        FollowTarget = "";
    }

    /// <summary>
    /// Guide data is keyed by the id's decimal string. Id 0 is mapped to 1, as in StartGuide.
    /// </summary>
    public bool HasGuide(int id)
    {
        JsonData guideData = zUserData.Instance.GetGuideData();

        //zero means start
        if (id == 0)
        {
            id = 1;
        }

        return guideData.ContainsKey(id.ToString());
    }

    public bool IsGuiding()
    {
        return mCurrentGuide != null;
    }

    public void StartGuide(int id)
    {
        // Update runs only while the component is enabled, and EndGuide and ForceStopGuide disable
        // it.
        if (!this.enabled)
        {
            this.enabled = true;
        }       

        JsonData guideData = zUserData.Instance.GetGuideData();

        //zero means start
        if (id == 0)
        {
            id = 1;
        }

        // Asking for the step already running returns early, so it is not re-entered and its
        // analytics event is not sent twice.
        if (null != mCurrentGuide && TryGetNumber("id",-1) == id)
        {
            return;
        }

        if (guideData.ContainsKey(id.ToString()))
        {
            mCurrentGuide = guideData[id.ToString()];
            // The step is recorded in user data before its "before" action runs.
            zUserData.Instance.RecordGuideData(id);
            if(this.EnterGuide() == false)
            {
                PerformGuide();
            }
            else
            {
                // PerformGuide is still pending from the 0.2 s task, which sets the real center
                // later.
                this.mGuideWorkUI.circle_center = new Vector4(-9999f, -9999f);
            }
        }
        else
        {
            // An unknown id ends the guide, including when no guide was running.
            EndGuide();
		}
    }

    private JsonData mCurrentGuide;

    private bool m_bHasCheck = false;
    /// <summary>
    /// Accumulates deltaTime so that checks run about every 0.1 s instead of every frame.
    /// </summary>
    private float check_cd = 0;

    /// <summary>
    /// The id is read before LeaveGuide, because a "finish" action inside it calls EndGuide and
    /// clears mCurrentGuide.
    /// </summary>
    private void TryNext()
    {
        int id = (int)mCurrentGuide["id"];

        LeaveGuide();

        if (HasGuide(id+1))
        {
            StartGuide(id + 1);
        }
        else
        {
            EndGuide();
        }
    }

    void Update()
    {
        if (this.m_bHasCheck)
        {
            this.check_cd += Time.deltaTime;

            // At 60 fps (about 0.0167 s per frame), the total passes 0.1 after roughly seven
            // frames. It is then reset at the end whether or not a check matched.
            if(this.check_cd > 0.1)
            {

                string checkType = TryGetData("trigger_param", "");
                if (checkType == "can_levelup")
                {
                    // Advances once the body level's experience reaches the amount GetExpToNext
                    // reports for the next level.
                    int host_level = zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BODY];
                    long curLevelExp, nextLevelExp;
                    zUserData.Instance.GetExpToNext(host_level, out curLevelExp, out nextLevelExp);

                    if (zUserData.Instance.host_exp >= nextLevelExp)
                    {
                        this.TryNext();
                    }

                }
                else if (checkType.StartsWith("money_over_"))
                {
                    // For example, "money_over_500" advances once money is at least 500.
                    int needMoney = int.Parse(checkType.Replace("money_over_",""));
                    if(zUserData.Instance.money >= needMoney)
                    {
                        this.TryNext();
                    }
                }
                else if (checkType.StartsWith("sell_box_over_"))
                {
                    // Adds sold_box_online for farms 1 to fix_farm_count and stops as soon as the
                    // running total reaches the target. For example, with a target of 5, farm 1 at
                    // 3 and farm 2 at 2, it advances at farm 2.
                    int needBox = int.Parse(checkType.Replace("sell_box_over_", ""));
                    int nowBox = 0;
                    for (int i = 0; i < zConfig.fix_farm_count; i++)
                    {
                        int farmId = i+1;
                        var farm = zUserData.Instance.GetFarmData(farmId);
                        nowBox += farm.sold_box_online;

                        if (nowBox >= needBox)
                        {
                            this.TryNext();
                            break;
                        }
                    }
                }
                else if(checkType.StartsWith("to_level_"))
                {
                    int toLevel = int.Parse(checkType.Replace("to_level_", ""));
                    if(zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BODY]>=toLevel)
                    {
                        this.TryNext();
                    }
                }
                else if (checkType == "camera_dist_is_far")
                {
                    if(zFollowCamera.Instance.IsFarDist())
                    {
                        this.TryNext();
                    }
                }
                else if (checkType.StartsWith("transport_level_over_"))
                {
                    // Only checked while a farm is current, i.e. when the id is above 0.
                    int farmId = zGameLogic.Instance().GetCurFarmID();
                    if (farmId > 0)
                    {
                        int needLv = int.Parse(checkType.Replace("transport_level_over_", ""));
                        if(zUserData.Instance.GetFarmData(farmId).package_sell_lv >= needLv)
                        {
                            this.TryNext();
                        }
                    }
                }

                this.check_cd = 0;
            }

        }
    }

    /// <summary>
    /// The finish event depends on the step id: below 1000 sends finish_normal, 1000 to 1999 sends
    /// finish_challenge, and higher sends none. The rest of the cleanup runs even when no guide is
    /// active.
    /// </summary>
    private void EndGuide()
    {
        if (mCurrentGuide != null)
        {
            int curStep = (int)mCurrentGuide["id"];
            if (curStep < 1000)
            {
                this.TrySendEvent("finish_normal");
            }
            else if (curStep < 2000)
            {
                this.TrySendEvent("finish_challenge");
            }
        }
        Debug.Log("guide finished!");
        mGuideWorkUI.gameObject.SetActive(false);
        mSwipe.gameObject.SetActive(false);
        zFollowCamera.Instance.SetForceTargetMode(false);
        zTouchManager.Instance.ForbidDragScene(false);
        // Asks user data to check the 7-day reward 0.5 s later.
        zTimer.Instance.RunDelayTask(0.5f, () => { zUserData.Instance.CheckToShow7DayReward(); });
        mCurrentGuide = null;
        this.enabled = false;
    }

    /// <summary>
    /// Reached only when the raycast filter accepted the point. fin and mask_pinch steps ignore
    /// clicks. Click-triggered steps advance, and any other step replays the highlight.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (mCurrentGuide == null)
        {
            return;
        }

        string opType = TryGetData("op_type", "");

        if(opType == "fin")
        {
            return;
        }

        if(opType == "mask_pinch")
        {
            return;
        }

        string nextOp = this.TryGetData("next_trigger", "");
        if (nextOp == "click")
        {
            this.TryNext();
        }
        else
        {
            this.mGuideWorkUI.PlayHighlight();
        }
    }

    /// <summary>
    /// Moves the highlight only while the worker panel is visible. It projects the world position
    /// with Camera.main, then converts into the panel's local space without a camera.
    /// </summary>
    public void SetMaskFocus(Vector3 worldPos)
    {
        if (mGuideWorkUI.gameObject.activeSelf)
        {
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPos);
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this.mGuideWorkUI.GetComponent<RectTransform>(), screenPos, null, out pos);
            mGuideWorkUI.circle_center = new Vector4(pos.x,pos.y,0,0);
        }
    }

    private void OnGUI()
    {

    }
}
