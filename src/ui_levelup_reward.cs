/*
 * Shows the money earned by levelling up and grants it. SetLevelUpMoney stores the amount and
 * refreshes. The Get button grants the amount once. The Double button, visible only after the
 * guide is finished, shows an ad and grants three times the amount. Both paths run through
 * LevelUpAndGainMoney, which pays out and closes only when LevelUpHost succeeds for BODY.
 */
using UnityEngine;
using UnityEngine.UI;

public class ui_levelup_reward : ui_base {

    /// <summary>
    /// -1 means no amount has been set; both reward buttons ignore presses while this is 0 or less.
    /// </summary>
    long gainMoney = -1;

    public void SetLevelUpMoney(long money) {
        gainMoney = money;
        UpdateUI();
    }

    void UpdateUI() {
        // 250 shows "+250"; 0 or -1 shows "0".
        string msg = (gainMoney > 0) ? string.Format("+{0}", gainMoney) : "0";
        transform.Find("Widget/Detail/Txt_Desc").GetComponent<Text>().text = msg;

        transform.Find("Widget/Buttons/Btn_Double").gameObject.SetActive(zUserData.Instance.IsGuideFinished());
	}

	//升级宿主
	void LevelUpAndGainMoney(bool bTriple) {
        bool leveledUp = zUserData.Instance.LevelUpHost(zUserData.SKIN_TYPE.BODY);
        // If levelling up fails, nothing is granted and the panel stays open.
        if (leveledUp) {
            if (bTriple) {
                zUserData.Instance.AddMoney(gainMoney * 3);
            }else{
                zUserData.Instance.AddMoney(gainMoney);
            }

            DestroyPanel();
            zUIMan.Instance().PlayFullScreenFxGainMoney();
        }
    }

    public override void OnCreate() {
        base.OnCreate();

        //GET
        transform.Find("Widget/Buttons/Btn_Get").GetComponent<Button>().onClick.AddListener(() => {
            if (gainMoney > 0) {
                LevelUpAndGainMoney(false);
            }
        });

        //DOUBLE
        transform.Find("Widget/Buttons/Btn_Double").GetComponent<Button>().onClick.AddListener(() => {
            if (gainMoney > 0) {
                // The reward is granted only inside this callback passed to LoadAndShow.
                zSDKManager.Instance.LoadAndShow(() => {
                    //云测数据记录 - 看广告获得金币
                    zSDKManager.SendEvent(SDKDataEvents.ad_lv_coin, null);
                    LevelUpAndGainMoney(true);
                });
            }
        });

        transform.Find("Widget/Btn_Close").GetComponent<Button>().onClick.AddListener(() => {
            DestroyPanel();
        });

        UpdateUI();
        zEventManager.Instance.RaiseEvent(zEventManager.showui_ui_levelup_reward, null);
    }
}
