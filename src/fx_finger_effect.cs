using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loops a tap hint: the finger moves to this object's origin and back while the dot and ring flash
/// and grow there.
/// </summary>
public class fx_finger_effect : MonoBehaviour
{
    public RectTransform finger;
    public Graphic point;
    public Graphic quan;

    void Start()
    {
        float backDuration = 0.5f;
        // With the default 1.3 total, fadeDuration is 0.7, so the dot and ring tweens end at 0.5 +
        // 0.1 + 0.7 = 1.3 and each loop lasts totalDuration.
        float fadeDuration = totalDuration - 0.5f - 0.1f;
        Sequence seq = m_Seq = DOTween.Sequence();

        Vector3 fingerStartPos = finger.localPosition;
        Sequence d0 = DOTween.Sequence();
        // The finger reaches the origin at 0.5 s, which is when the dot and ring tweens are
        // inserted to start.
        d0.Append(finger.DOLocalMove(Vector3.zero, 0.5f));
        d0.Append(finger.DOLocalMove(fingerStartPos, backDuration));
        seq.Insert(0, d0);

        //point
        point.color = colorTrans;
        Sequence d1 = DOTween.Sequence();
        d1.Append(point.DOColor(colorNormal, 0.1f));
        d1.Append(point.DOColor(colorTrans, fadeDuration));
        seq.Insert(0.5f, d1);

        point.transform.localScale = Vector3.zero;
        Sequence d2 = DOTween.Sequence();
        d2.Append(point.transform.DOScale(Vector3.one, 0.1f));
        d2.Append(point.transform.DOScale(Vector3.zero, fadeDuration));
        seq.Insert(0.5f, d2);

        //quan
        quan.color = colorTrans;
        Sequence d3 = DOTween.Sequence();
        d3.Append(quan.DOColor(colorNormal, 0.1f));
        d3.Append(quan.DOColor(colorTrans, fadeDuration));
        seq.Insert(0.5f, d3);

        quan.transform.localScale = Vector3.zero;
        Sequence d4 = DOTween.Sequence();
        // The ring only grows, over the same 0.8 s the dot takes to pop in and shrink away; its
        // fade comes from d3.
        d4.Append(quan.transform.DOScale(Vector3.one, 0.1f + fadeDuration));
        seq.Insert(0.5f, d4);


        // -1 loops forever; Restart snaps every part back to its start state each cycle.
        seq.SetLoops(-1, LoopType.Restart);
    }

    // Update is called once per frame
    void Update()
    {
    }

    // The endless sequence is killed with this object so it never runs on destroyed targets.
    void OnDestroy()
    {
        m_Seq.Kill();
    }

    /// <summary>
    /// Values below 0.6 make fadeDuration negative, so keep this above 0.5 + 0.1.
    /// </summary>
    public float totalDuration = 1.3f;
    private Color colorNormal = Color.white;
    private Color colorTrans = new Color(1, 1, 1, 0);
    private Sequence m_Seq;
}
