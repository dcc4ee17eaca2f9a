using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an arrow on each side where the content extends past the viewport, judged from the
/// content's anchored position and size.
/// </summary>
public class zUIScrollContentMark : MonoBehaviour
{
    public GameObject leftHasMore;
    public GameObject rightHasMore;
    public GameObject upHasMore;
    public GameObject downHasMore;

    // 这个scrollrect和content是同层级的，上面一个，是范围为了判断
    public RectTransform viewPort;

    // content
    public RectTransform content;

    // 绑定滑动
    public ScrollRect scrollRect;
    float elapsed = 0.0f;
    public float update_duration = 0.1f;

    // Use this for initialization
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {
        // Checks run every update_duration seconds rather than every frame; the leftover time past
        // the threshold is dropped when elapsed resets.
        if (elapsed < update_duration)
        {
            elapsed += Time.deltaTime;
            return;
        }

        UpdateMarks();
        elapsed = 0;
    }
    public void UpdateMarks()
    {
        if (content == null || viewPort == null)
        {
            return;
        }

        Vector2 contentPos = content.anchoredPosition;

        // Each axis is only updated when both of its arrows are assigned.
        if (leftHasMore && rightHasMore)
        {
            // The 1-unit margin keeps arrows from flickering on sub-pixel offsets.
            leftHasMore.SetActive(contentPos.x < -1);
            // Example: x = -50, content width 500, viewport 400 gives 450 > 401, so the right
            // arrow stays on.
            rightHasMore.SetActive(contentPos.x + content.rect.width > viewPort.rect.width + 1);
        }

        if (upHasMore && downHasMore)
        {
            // y grows upward, so content scrolled down from the top has a positive y.
            upHasMore.SetActive(contentPos.y > 1);
            downHasMore.SetActive(content.rect.height - contentPos.y > viewPort.rect.height + 1);
        }

    }
}
