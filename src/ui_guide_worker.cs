/*
 * Runs a guide overlay that darkens the screen except for a circular hole, places a pointer at the
 * hole, and supports pinch zoom. Each LateUpdate pushes display_circle_radius and circle_center
 * into the image's clip material. PlayHighlight starts a one-second animation there that shrinks
 * the hole and fades the background. IsClickValid answers hit tests against circle_radius.
 * ProcessZoom reads two-finger touches in Update, and LateUpdate applies the resulting delta to
 * the follow camera.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class ui_guide_worker : MonoBehaviour {

    public enum ArrayType {
        Arrow_Array,
        Arrow_Finger,
    }

    /// <summary>
    /// x and y are a local point in this RectTransform, used as the pointer position and in hit
    /// tests; the whole vector goes to the material's _Center.
    /// </summary>
    public Vector4 circle_center = Vector4.zero;
    /// <summary>
    /// Radius used for hit testing in IsClickValid; the drawn radius is display_circle_radius.
    /// </summary>
    public float circle_radius = 150f;      //圆半径

    /// <summary>
    /// Written to _Silder every LateUpdate; the highlight animation overwrites it and leaves it at
    /// 130 when done.
    /// </summary>
    public float display_circle_radius = 150;   //突变过程中的半径

    private float highLightElapsed = 0;
    /// <summary>
    /// A negative value means no highlight is running; PlayHighlight sets 1 second.
    /// </summary>
    private float highLightDuration = -1;       //高亮持续时间

    /// <summary>
    /// When false, IsClickValid returns false for every point.
    /// </summary>
    private bool mDefaultBlockClick = true;  //是否默认是屏蔽点击

    ArrayType mArrayType = ArrayType.Arrow_Finger;
    RectTransform mPointer;

    RectTransform mZoomTip;

    Material m_ClipMat;
    Image mBGImage;

    private float m_zoomDelta = 0;
    private float m_beginZoomDistance = 0;
    private float m_lastZoomDistance = 0;
    private bool m_isZooming = false;
    private bool mEnableZoom = false;

    void Awake() {
        mPointer = transform.Find("Pointer").GetComponent<RectTransform>();
        mZoomTip = transform.Find("ZoomTip").GetComponent<RectTransform>();
        mBGImage = GetComponent<Image>();
        m_ClipMat = GetComponent<Image>().material;
    }

    void Start() {
        _RefreshPointer();

        //箭头动画
        mPointer.transform.Find("Arrow/RawImg_Arrow").DOLocalMoveY(50f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    void Update() {
        ProcessZoom();
    }

    [ExecuteInEditMode]
    void LateUpdate() {
        //突变GPU的中间值
        if (highLightDuration > 0) {
            // Progress from 0 to 1. Example: 0.075 s into a 1 s run gives p=0.075 and t=0.5, so
            // the radius is 130*0.5+2048*0.5=1089, shrinking from 2048 to 130 over the first 15%.
            float p = highLightElapsed / highLightDuration;

            float finalBGAlpha = 0.5f;
            float finalRadius = 130f;

            if (p < 0.15f) {            //高亮
                float t = p / 0.15f;
                display_circle_radius = finalRadius * t + 2048 * (1 - t);
            } else if (p < 0.7f) {      //非常高亮
                display_circle_radius = finalRadius;
            } else {                    //渐变至正常
                display_circle_radius = finalRadius;

                // The last 30% fades the background out; p=0.85 gives t=0.5, so the alpha is 0.25.
                float t = (p - 0.7f) / 0.3f;
                finalBGAlpha = 0.5f * (1 - t);
            }

            highLightElapsed += Time.deltaTime;
            // Once time runs out, the duration goes back to -1, which stops this block, and the
            // background is hidden.
            if (highLightElapsed > highLightDuration) {
                highLightDuration = -1;
                SetBGAlpha(0);
            } else {
                SetBGAlpha(finalBGAlpha);
            }
        }
        // Clip
        m_ClipMat.SetFloat("_Silder", display_circle_radius);
        m_ClipMat.SetVector("_Center", circle_center);

        mPointer.anchoredPosition = new Vector2(circle_center.x, circle_center.y);

        // m_zoomDelta is computed in Update by ProcessZoom and applied here. The camera distance
        // is only saved to user data while a farm is current (id not 0).
        if (mEnableZoom && m_isZooming) {
            zFollowCamera.Instance.ZoomCamera(m_zoomDelta);

            if (zGameLogic.Instance().GetCurFarmID() != 0) {
                zUserData.Instance.camera_dist = zFollowCamera.Instance.GetCameraDist();
            }
        }
    }


    public void SetPointerStyle(ArrayType at) {
        mArrayType = at;
        _RefreshPointer();
    }

    void _RefreshPointer() {
        if (mPointer != null) {
            mPointer.transform.Find("Arrow").gameObject.SetActive(mArrayType == ArrayType.Arrow_Array);
            mPointer.transform.Find("Click").gameObject.SetActive(mArrayType == ArrayType.Arrow_Finger);
        }
    }

    void OnGUI() {

    }

	/// <summary>
	/// With duration 1 the steps are 0.2 s fading to 0.5, a 0.6 s hold (a fade to the same value),
	/// then 0.2 s fading to 0.
	/// </summary>
	public void FadeInAndFadeOutAlpha(float duration){
		Sequence seq = DOTween.Sequence ();
		seq.Append(mBGImage.DOFade(0.5f, duration * 0.2f));
		seq.Append(mBGImage.DOFade (0.5f, duration * 0.6f));
		seq.Append(mBGImage.DOFade(0f, duration * 0.2f));
	}

    public void SetBGAlpha(float alpha) {
        // The color stays black, so only the alpha changes how dark the overlay is.
        mBGImage.color = new Color(0.0f, 0.0f, 0.0f, alpha);
    }

    public void SetDefaultBlock(bool bDefaultBlock) {
        this.mDefaultBlockClick = bDefaultBlock;
    }

    public void SetHeight(float y) {
        transform.Find("Widget/GuideWorker").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, y);
    }

    public void SetString(string s) {
        // An empty string hides the worker bubble.
        transform.Find("Widget/GuideWorker").gameObject.SetActive(s.Length > 0);

        if (s.Length > 0) {
            Text t = transform.Find("Widget/GuideWorker/Txt_Content").GetComponent<Text>();
            // Identical text is left alone. New text is cleared first and written after 0.2 s.
            if (t.text != s) {
                t.text = "";
                zTimer.Instance.RunDelayTask(0.2f, () => {
                    t.text = s;
                });
            }
        }
    }

    /// <summary>
    /// Returns true when blocking is on and either zoom is enabled or the point lies on or outside
    /// circle_radius. Example: with radius 150, a touch 100 units from the center gives false.
    /// </summary>
    public bool IsClickValid(Vector2 sp, Camera cam) {
        if (!mDefaultBlockClick) return false;
        if (mEnableZoom) return true;

        Vector2 touch_pos;
        // Converts the screen point into this RectTransform's local space, the same space
        // circle_center uses.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), sp, cam, out touch_pos);

        Vector2 center_pos = new Vector2(circle_center.x, circle_center.y);

        float dist = (touch_pos - center_pos).magnitude;
        return dist >= circle_radius;
    }

    public void PlayHighlight() {
        highLightDuration = 1f;
        highLightElapsed = 0;
    }

    public void SetEnableZoom(bool enable) {
        mEnableZoom = enable;
        mZoomTip.gameObject.SetActive(enable);
        ClearZoomTouch();
    }

    private void ClearZoomTouch() {
        m_isZooming = false;
        m_beginZoomDistance = m_lastZoomDistance = 0;
        m_zoomDelta = 0;
    }

    private void ProcessZoom() {
        // Only exactly two touches count; any other count stops zooming but keeps the last delta.
        if (mEnableZoom && Input.touches.Length == 2) {
            Vector3 pos0 = Input.touches[0].position;
            TouchPhase phase1 = Input.touches[0].phase;

            Vector3 pos1 = Input.touches[1].position;
            TouchPhase phase2 = Input.touches[1].phase;

            // A finger that just landed resets the baseline, so the first frame gives no jump.
            if (phase2 == TouchPhase.Began || phase1 == TouchPhase.Began) {
                ClearZoomTouch();
                m_isZooming = true;
                m_beginZoomDistance = (pos0 - pos1).magnitude;
                m_lastZoomDistance = m_beginZoomDistance;
                m_zoomDelta = 0;
            } else if (phase1 == TouchPhase.Ended || phase2 == TouchPhase.Ended) {
                ClearZoomTouch();
            } else if (m_isZooming && ((phase1 == TouchPhase.Moved) || (phase1 == TouchPhase.Stationary) || (phase2 == TouchPhase.Moved) || (phase2 == TouchPhase.Stationary))) {
                float dist = (pos0 - pos1).magnitude;
                // Per-frame change in finger spread; for example, from 200 to 230 gives +30, and
                // pinching in gives a negative value.
                m_zoomDelta = dist - m_lastZoomDistance;
                m_lastZoomDistance = dist;
            }
        } else {
            m_isZooming = false;
        }
    }

}
