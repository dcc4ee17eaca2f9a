/*
 * Turns pointer input on a UI element into one callback that fires on a short tap, or once after
 * press_threshold seconds of holding and then every invokeInterval seconds. The pointer handlers
 * only set the isIn and isPress flags. Update measures the hold while both flags are true, and
 * pointer up or exit clears the timers through Reset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// 给Image或者其他可交互的UI添加此类，或者挂载在任意物体上，都能实现UI交互
/// </summary>
public class LongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public float press_threshold = 0.5f;
	public float invokeInterval = 0.5f;

    //是否处于激活状态
    private bool isIn;
    //是否正在按
    private bool isPress;
    private bool bLongPress;

	//保持按着
	private float pressedTime;
	private float repeatElapsedTime;

	UnityAction m_InvokeCallback;

    public void SetInvoke(UnityAction cb) {
		this.m_InvokeCallback = cb;
    }

	void InvokeCallback(){
		if(m_InvokeCallback != null){
			m_InvokeCallback();
		}
	}

	void Reset() {
		pressedTime  =0f;
		bLongPress = false;
		repeatElapsedTime = 0;
	}

	void OnDestroy() {
		Reset();
		m_InvokeCallback = null;
	}

	void Update()
	{
		if (isIn && isPress) {
			pressedTime += Time.deltaTime;
			if (pressedTime > press_threshold) {
				if (!bLongPress) {
					bLongPress = true;
					InvokeCallback();
				}
				// An interval at or below 0.001 turns repeats off. With both values at 0.5, calls
				// come at about 0.5, 1.0 and 1.5 seconds, because the delta of the crossing frame
				// already counts toward the first repeat.
				if (invokeInterval > 0.001f) {
					repeatElapsedTime += Time.deltaTime;
					if (repeatElapsedTime >= invokeInterval) {
						repeatElapsedTime = 0f;
						InvokeCallback();
					}
				}
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		isPress = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// A release counts as a tap only if no long-press call happened and the pointer is still
		// over the element. Exit leaves isPress set, so re-entering while held restarts the timing
		// from zero.
		if (!bLongPress && isIn) {
			InvokeCallback();
		}
		isPress = false;
		Reset();
	}
	public void OnPointerEnter(PointerEventData eventData)
	{
		isIn = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
        isIn = false;
		Reset();
	}

}
