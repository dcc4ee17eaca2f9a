/*
 * Moves a swipe hint pointer in a circle of radius 100. It hides after half a second of built-up
 * one-finger touch, then shows again after half a second with no touch.
 */
using UnityEngine;
using UnityEngine.UI;

public class ui_swipe : MonoBehaviour {

	enum STATE{ VISIBLE, INVISIBLE};
	RectTransform	Pointer;
	float			recordTimer;
	STATE			mState;
	Vector2			pointerPos;



	void Start () 
	{
		Pointer = transform.Find("Pointer").GetComponent<RectTransform>();
		mState = STATE.VISIBLE;
	}
	

	void Update ()
	{
		if(mState == STATE.VISIBLE)
		{
			// The angle grows by 3.14 radians per real second, so one lap takes about two seconds
			// whatever Time.timeScale is.
			float radians = Time.realtimeSinceStartup * 3.14f; 
			pointerPos.x = Mathf.Cos(radians) * 100; 
			pointerPos.y = Mathf.Sin(radians) * 100;
			Pointer.anchoredPosition = pointerPos;

			// Touch time is not reset on release, so several short touches add up toward the 0.5
			// second limit.
			if(zTouchManager.Instance.IsOneFingerTouching())
				recordTimer += Time.deltaTime;

			if(recordTimer > 0.5f)
			{
				mState = STATE.INVISIBLE;
				Pointer.gameObject.SetActive(false);
				recordTimer = 0;
			}
			return;
		}

		if(mState == STATE.INVISIBLE)
		{
			recordTimer += Time.deltaTime;

			// Any touch restarts the count, so the pointer returns only after 0.5 seconds without
			// touch.
			if(zTouchManager.Instance.IsOneFingerTouching())
				recordTimer = 0;
			
			if(recordTimer > 0.5f)
			{
				mState = STATE.VISIBLE;
				Pointer.gameObject.SetActive(true);
				recordTimer = 0;
			}
			return;
		}
	}
}
