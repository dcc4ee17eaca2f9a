/*
 * Turns mouse or touch input into one drag, click or pinch state per frame for other code to poll.
 * Non-mobile platforms read the left mouse button; on mobile, one touch drives drags and clicks
 * and two touches drive a pinch zoom. Update keeps a drag origin that trails the pointer by at
 * most maxDragDist. GetAxisRatio derives a joystick-like vector from that origin, and
 * DeltaBetweenFrame holds the per-frame movement. A press that starts over UI is ignored; this is
 * found by raycasting the guide canvas and the canvases under zUIMan.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class zTouchManager : MonoBehaviour
{
    enum TouchState
    {
        NONE,
        PRESSED,
        MOVING,
        CLICK,
        ZOOM,
    }

    // 我们认为一定时间内的点击是click
    const float startDragDist = 4;
    /// <summary>
    /// LogicOrig is kept within maxDragDist pixels of the pointer. A press released within
    /// touch_time_delta seconds while still inside startDragDist counts as a click.
    /// </summary>
    const float maxDragDist = 100;
    const float touch_time_delta = 0.5f;

    private Vector3 LastTouchPos = Vector3.zero;// 上一次touch起始时的操作点，记录touch的信息
    private Vector3 LogicOrig = Vector3.zero;// 记录父节点当前的屏幕坐标
    /// <summary>
    /// Pointer offset from LogicOrig, so its length never exceeds maxDragDist; it is zeroed only
    /// when a new press starts.
    /// </summary>
    private Vector3 DeltaToOrig = Vector3.zero;
    /// <summary>
    /// Pointer movement since the previous frame; it is 0 on the first frame of a press because
    /// LastTouchPos was just set to the pointer.
    /// </summary>
    private Vector3 DeltaBetweenFrame = Vector3.zero;

    // 滑动状态
    TouchState mNowState = TouchState.NONE;
    bool m_bEnableZoom = true;
    float m_zoomDelta = 0;
    float m_beginZoomDistance = 0;
    float m_lastZoomDistance = 0;

    float m_PressStartTime = 0;
    bool bForbidDragScene = false;
    static public zTouchManager Instance;
    private void Awake()
    {
        Instance = this;
    }
    bool IsUsingMouse()
    {
        return !Application.isMobilePlatform;
    }
    private void Start()
    {

    }

    public void ClearTouch()
    {
        mNowState = TouchState.NONE;
        DeltaBetweenFrame = Vector3.zero;
        m_beginZoomDistance = m_lastZoomDistance = 0;
        m_zoomDelta = 0;
    }
    /// <summary>
    /// While dragging is forbidden, presses are still recorded and can still end as clicks, but no
    /// drag is computed.
    /// </summary>
    public void ForbidDragScene(bool bForbid)
    {
        if (bForbid)
        {
            ClearTouch();
        }
        bForbidDragScene = bForbid;
    }
    public bool IsOneFingerTouching()
    {
        return mNowState == TouchState.PRESSED || mNowState == TouchState.MOVING;
    }
    public bool IsClick()
    {
        return mNowState == TouchState.CLICK;
    }
    public bool IsZoom()
    {
        return mNowState == TouchState.ZOOM;
    }

    public Vector3 GetAxisRatio()
    {
        float delta = DeltaToOrig.magnitude;
        // An offset of (30, 40) gives (0.3, 0.4); because of the clamp, a full-length drag gives a
        // unit vector.
        return DeltaToOrig / Math.Max(maxDragDist, delta);
    }

    public Vector3 GetFrameDelta()
    {
        return DeltaBetweenFrame;
    }
    public Vector3 GetLastPos()
    {
        return LastTouchPos;
    }
    public float GetZoomDelta()
    {
        return m_zoomDelta;
    }
    /// <summary>
    /// Only a canvas carrying a GraphicRaycaster is tested; with no EventSystem the pointer counts
    /// as not over UI.
    /// </summary>
    bool IsPointerOverUIObject(Canvas canvas, Vector2 screenPosition)
    {
        // 由于 Overlay 类型特殊，始终在最前面
        if (EventSystem.current == null) return false;
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPosition;
        GraphicRaycaster uiRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
        if (uiRaycaster != null)
        {
            var results = new List<RaycastResult>();
            uiRaycaster.Raycast(eventData, results);
            return results.Count > 0;
        }
        return false;
    }
    Vector2 checkUI = new Vector2();
    bool checkUIManAllCanvas(Vector2 checkPt)
    {
        // GetComponentsInChildren returns only active canvases under zUIMan's object, nested ones
        // included.
        var allCanvas = zUIMan.Instance().gameObject.GetComponentsInChildren<Canvas>();
        int count = allCanvas.Length;
        for (int i = 0; i < count; i++)
        {
            Canvas canvas = allCanvas[i];
            if (IsPointerOverUIObject(canvas, checkPt))
            {
                return true;
            }
        }
        return false;
    }
    // 记录touch起始位置，这个位置会在节点坐标变化的时候重置一下
    // touch总计分为两个阶段，十分接近起始位置时，为未知状态
    // 十分接近起始位置，但是超时了，是点击状态
    // 否则，算作拖拽状态
    public bool IsOnGUI()
    {
        if (IsUsingMouse())
        {
            // 在mac下，gui的判定，是需要所有当前存在的在屏幕上的canvas都判定一遍，而不是只判定最外层的一个的
            checkUI.x = Input.mousePosition.x;
            checkUI.y = Input.mousePosition.y;
            if (zUIGuideMan.Instance != null
                && IsPointerOverUIObject(zUIGuideMan.Instance.GetCanvas(), checkUI))
            {
                return true;
            }
            if (checkUIManAllCanvas(checkUI))
            {
                return true;
            }
            return false;
        }
        // On touch devices, any current touch over UI makes the whole check true.
        if (Input.touches != null)
        {
            foreach (var touch in Input.touches)
            {
                if (zUIGuideMan.Instance != null
              && IsPointerOverUIObject(zUIGuideMan.Instance.GetCanvas(), touch.position))
                {
                    return true;
                }

                if (checkUIManAllCanvas(touch.position))
                {
                    return true;
                }

            }
        }
        return false;
    }

    private void Update()
    {

        // Any platform that is not mobile reads the mouse, even if it has a touch screen.
        if (IsUsingMouse())
        {
            if (Input.GetMouseButton(0))
            {
                Vector3 newPos = Input.mousePosition; // 鼠标或者touch此时所在的屏幕位置
                // 检测可以进入Prestate的情况
                if (mNowState == TouchState.NONE && !IsOnGUI())
                {
                    mNowState = TouchState.PRESSED;
                    LastTouchPos = newPos;
                    LogicOrig = LastTouchPos;
                    DeltaToOrig = Vector3.zero;
                    m_PressStartTime = Time.realtimeSinceStartup;
                }

                if (mNowState != TouchState.NONE && !bForbidDragScene)
                {
                    Vector3 delta = newPos - LogicOrig;
                    if (delta.sqrMagnitude > startDragDist * startDragDist)
                    {
                        mNowState = TouchState.MOVING;
                        if (delta.sqrMagnitude > maxDragDist * maxDragDist)
                        {
                            // The origin is pulled along so it stays maxDragDist behind the
                            // pointer: with the origin at (0,0) and the pointer at (150,0), the
                            // origin moves to (50,0).
                            LogicOrig = newPos - delta.normalized * maxDragDist;
                        }
                        DeltaToOrig = newPos - LogicOrig;
                    }
                    else
                    {
                        // Coming back within startDragDist of the origin returns the state to
                        // PRESSED.
                        mNowState = TouchState.PRESSED;
                    }

                    DeltaBetweenFrame = newPos - LastTouchPos;

                    LastTouchPos = newPos;
                }
            }
            else
            {
                // CLICK needs the button released this frame while still PRESSED and within
                // touch_time_delta. It lasts one frame, since the next frame without the button
                // sets NONE.
                if (Input.GetMouseButtonUp(0) == true && mNowState == TouchState.PRESSED)
                {
                    if (Time.realtimeSinceStartup - m_PressStartTime < touch_time_delta)
                    {
                        mNowState = TouchState.CLICK;
                        return;
                    }
                }
                mNowState = TouchState.NONE;
            }
        }
        else if (Input.touchCount == 1)
        {
            Vector3 newPos = new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0); // 鼠标或者touch此时所在的屏幕位置
            var touch_state = Input.touches[0].phase;
            // A new press starts only on a Began touch, while idle and not over UI.
            if (touch_state == TouchPhase.Began && mNowState == TouchState.NONE && !IsOnGUI())
            {
                mNowState = TouchState.PRESSED;
                LastTouchPos = newPos;
                LogicOrig = LastTouchPos;
                DeltaToOrig = Vector3.zero;
                m_PressStartTime = Time.realtimeSinceStartup;
            }

            if (mNowState != TouchState.NONE && !bForbidDragScene)
            {
                Vector3 delta = newPos - LogicOrig;
                if (delta.sqrMagnitude > startDragDist * startDragDist)
                {
                    mNowState = TouchState.MOVING;
                    if (delta.sqrMagnitude > maxDragDist * maxDragDist)
                    {
                        LogicOrig = newPos - delta.normalized * maxDragDist;
                    }
                    DeltaToOrig = newPos - LogicOrig;
                }
                else
                {
                    mNowState = TouchState.PRESSED;
                }

                DeltaBetweenFrame = newPos - LastTouchPos;
                LastTouchPos = newPos;
            }

            // 放开鼠标
            if (touch_state == TouchPhase.Ended && mNowState == TouchState.PRESSED)
            {
                //要记录touch的时间，不超过touh_time的算点击操作
                if (Time.realtimeSinceStartup - m_PressStartTime < touch_time_delta)
                {
                    // A CLICK or MOVING state left after the finger lifts is reset to NONE by the
                    // next frame with no touches, through the final else.
                    mNowState = TouchState.CLICK;
                    return;
                }
            }
        }
        else
        {
            if (m_bEnableZoom && Input.touches.Length == 2)
            {
                // 鼠标或者touch此时所在的屏幕位置
                Vector3 pos0 = new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0);
                // 鼠标或者touch此时所在的屏幕位置
                Vector3 pos1 = new Vector3(Input.touches[1].position.x, Input.touches[1].position.y, 0);
                var phase0 = Input.touches[0].phase;
                var phase1 = Input.touches[1].phase;
                // A finger landing restarts the pinch from the current distance and clears any
                // drag state.
                if ((phase1 == TouchPhase.Began || phase0 == TouchPhase.Began) && !IsOnGUI())
                {
                    ClearTouch();
                    mNowState = TouchState.ZOOM;
                    m_beginZoomDistance = (pos0 - pos1).magnitude;
                    m_lastZoomDistance = m_beginZoomDistance;
                    m_zoomDelta = 0;
                }
                else if (phase0 == TouchPhase.Ended
                    || phase1 == TouchPhase.Ended)
                {
                    // Lifting either finger ends the pinch; the remaining finger starts no drag
                    // until a new Began arrives while idle.
                    ClearTouch();
                }
                else if (mNowState == TouchState.ZOOM
                    && (phase0 == TouchPhase.Moved
                    || phase1 == TouchPhase.Moved
                    || phase0 == TouchPhase.Stationary
                    || phase1 == TouchPhase.Stationary
                    ))
                {
                    float distance = (pos0 - pos1).magnitude;
                    // Positive when the fingers spread: going from 200 to 210 pixels apart gives
                    // +10. It is the change since the previous frame, not since the pinch began.
                    m_zoomDelta = distance - m_lastZoomDistance;
                    m_lastZoomDistance = distance;
                }
            }
            else
            {
                // Zero touches, three or more, or zoom being disabled resets the state.
                mNowState = TouchState.NONE;
            }
        }
    }

    void OnGUI()
    { }
}
