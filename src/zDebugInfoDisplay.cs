/*
 * Draws a frame-time and frames-per-second label in the top-left corner through OnGUI, only while
 * zUtils.g_showOnGUI_DebugInfo is set. Update keeps a smoothed frame time, OnGUI turns it into the
 * label, and Start builds the text style once from the screen height.
 */
using UnityEngine;
using UnityEngine.UI;

public class zDebugInfoDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
    static zDebugInfoDisplay m_Instance;
    public zDebugInfoDisplay Instance()
    {
        return m_Instance;
    }

    private void Awake()
    {
        if (m_Instance != null)
        {
            Debug.LogError("zDebugInfoDisplay Component is already initialized, on " + m_Instance.gameObject.name);
        }
        m_Instance = this;
    }
    void Start()
    {
        int h = Screen.height;
        GUIStyle style = new GUIStyle();
        style.alignment = TextAnchor.UpperLeft;
        // Integer arithmetic, so a 1080-pixel-high screen gives 2160 / 200 = 10.
        style.fontSize = h * 2 / 200;
        style.fontStyle = FontStyle.Bold;
        style.normal.textColor = Color.white;

        mGUIStyleNormal = style;
    }

    void Update()
    {
        // Exponential moving average: each frame moves 10% of the way toward the latest unscaled
        // frame time, so 0.016 and a 0.026 s frame give 0.017. It starts at 0, so the first frames
        // read short.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }
    GUIStyle mGUIStyleNormal;
    void OnGUI()
    {
        float curBottom = 0.0f;
        int w = Screen.width; int h = Screen.height;
        if (zUtils.g_showOnGUI_DebugInfo)
        {

            if (m_Instance == null)
            {
                return;
            }
            float buttonHeight = h * 2 / 100;

            curBottom += 10.0f;
            Rect rect = new Rect(30, curBottom, w, buttonHeight);
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;
            string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            GUI.Label(rect, text, mGUIStyleNormal);

            curBottom += buttonHeight;
        }
    }
}
