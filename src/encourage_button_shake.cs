/*
 * Plays a short attention animation on a button every c_duration seconds while it stays
 * interactable. Update accumulates time only while interactable, so a disabled button keeps its
 * partial count. Shake builds a 0.3 second DOTween sequence: with bShake it nudges the x position
 * 10 units left, then right, then back; otherwise it rocks the Z rotation to 15, -15 and 0
 * degrees.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/*
功能	鼓励按钮抖动
步骤	将脚本挂载到按钮上，按钮需要RectTransform组件
*/

[RequireComponent(typeof(Button))]
public class encourage_button_shake : MonoBehaviour {
	public float c_duration = 1f;
	public bool bShake = true;
	private float m_elapsedTime;

	private Button mButtonComp;
	private RectTransform mRc;

	// Use this for initialization
	void Awake() {
		mButtonComp = gameObject.GetComponent<Button>();
		mRc = GetComponent<RectTransform>();
	}

	void Start() {
	}

	void Shake() {
		if (mButtonComp != null && mButtonComp.interactable) {
			if (bShake) {
				Sequence mySeq = DOTween.Sequence();
				// The x position is read at the moment each shake starts, and the sequence returns
				// to it.
				float origx = mRc.localPosition.x;
				mySeq.Append(mRc.DOLocalMoveX(origx - 10f, 0.075f));
				mySeq.Append(mRc.DOLocalMoveX(origx + 10f, 0.15f));
				mySeq.Append(mRc.DOLocalMoveX(origx, 0.075f));
			}else{
				Sequence mySeq = DOTween.Sequence();
				mySeq.Append(mRc.DOLocalRotateQuaternion(Quaternion.Euler(0,0,15), 0.075f));
				mySeq.Append(mRc.DOLocalRotateQuaternion(Quaternion.Euler(0,0,-15), 0.15f));
				mySeq.Append(mRc.DOLocalRotateQuaternion(Quaternion.Euler(0,0,0), 0.075f));
			}
		}
	}

	void OnEnable() {
	}

	void OnDisable() {
	}

	void OnDestroy() {
		// Jumps any tweens still running on this transform to their end state, so the button is
		// not left offset or tilted.
		transform.DOComplete();
	}

	// Update is called once per frame
	void Update() {
		if (mButtonComp != null && mButtonComp.interactable) {
			m_elapsedTime += Time.deltaTime;
			if (m_elapsedTime > c_duration) {
				Shake();
				m_elapsedTime = 0;
			}
		}
	}
}
