/*
 * Shows a debug overlay that lists each farm's debug info every frame, while
 * zUtils.g_showNotInFarmBenefit is on and the player is logged in. Otherwise it hides its canvas
 * and text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ui_console : MonoBehaviour
{
    private Canvas mCanvas;
    private Text mText;

    void Start()
    {
        mCanvas = GetComponent<Canvas>();
        mText = transform.Find("Text").GetComponent<Text>();
    }

    void Update()
    {
        string sContent = "";
        if (zUtils.g_showNotInFarmBenefit && zGameLogic.Instance().IsLogined())
        {
            // Farm ids run from 1 to fix_farm_count; locked farms print LOCKED instead of their
            // info.
            for (int i = 0; i < zConfig.fix_farm_count; ++i)
            {
                int farmId = i + 1;
                var info = zUserData.Instance.GetFarmData(farmId);
                if (info.unlocked == 0)
                {
                    sContent += string.Format("\nFarm:{0}, LOCKED!", farmId);
                    continue;
                }
                sContent += string.Format("\nFarm:{0}, {1}", farmId, info.GetDebugInfo());
            }
        }

        // Empty content means the overlay is off, so both the canvas and the text object are
        // disabled.
        if (sContent.Length > 0)
        {
            mCanvas.enabled = true;
            mText.gameObject.SetActive(true);
            mText.text = sContent;
        }
        else
        {
            mCanvas.enabled = false;
            mText.gameObject.SetActive(false);
        }
    }
}
