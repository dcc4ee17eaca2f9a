using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// 飘文字的组件
/// <summary>
/// Text move pate.
/// </summary>
public class text_move_pate : zPate {
	private bool isFadeOut = true;
	private bool isKillSelfWhenFinished = true;
    /// <summary>
    /// The pos start.
    /// </summary>
	public Vector3 posStart;

    /// <summary>
    /// The position end.
    /// </summary>
	public Vector3 posEnd;

    /// <summary>
    /// The duration.
    /// </summary>
	public float duration;

    /// <summary>
    /// The m text.
    /// </summary>
	private Text mText;
	private Color mCurColor;
	private bool bRun;
	private float elapsedTime;
	// Use this for initialization
	void Awake () {
		mText = GetComponent<Text>();
		mCurColor = mText.color;
		// Starts invisible so nothing shows before Run sets the text and starts the motion.
		mCurColor.a = 0;
		mText.color = mCurColor;
	}

    /// <summary>
    /// Run the specified text, s, e, _dura and bFadeOut.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <param name="s">Start position.</param>
    /// <param name="e">End position.</param>
    /// <param name="_dura">Dura.</param>
    /// <param name="bFadeOut">If set to <c>true</c> b fade out.</param>
	public void Run(string text, Vector3 s, Vector3 e, float _dura, bool bFadeOut = true) {
		posStart = s;
		posEnd = e;
		isFadeOut = bFadeOut;
		duration = _dura;

		mText.text = text;
		elapsedTime = 0;
		bRun = true;
	}

    /// <summary>
    /// Ratio this instance.
    /// </summary>
    /// <returns>The ratio.</returns>
	float Ratio() {
		// A zero duration yields infinity or NaN; the Min in LateUpdate caps infinity at 1.
		return elapsedTime/duration;
	}
	void LateUpdate() {
		if (bRun) {
			float ratio = Ratio();
			ratio = Mathf.Min(1f, ratio);
			worldPos = Vector3.Lerp(posStart, posEnd, ratio);
			if (isFadeOut) {
				// Stays opaque for the first 75 percent of the run, then fades linearly to zero;
				// ratio 0.875 gives alpha 0.5.
				if (ratio > 0.75f) {
					mCurColor.a = 1f - (ratio - 0.75f) * 4f;
				}else{
					mCurColor.a = 1f;
				}
			}else{
				mCurColor.a = 1f;
			}
			mText.color = mCurColor;
			LateUpdateProcess();
			// Checked before elapsedTime advances, so the last frame is drawn at ratio 1 before
			// the object is destroyed.
			if (elapsedTime > duration) {
					bRun = false;
				if (isKillSelfWhenFinished) {
					zUtils.DestroyGameObject(gameObject);
				}
			}
			elapsedTime += Time.deltaTime;
		}
	}

}
