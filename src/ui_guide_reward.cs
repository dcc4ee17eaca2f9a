/*
 * Panel whose get button grants 100 money, raises guide_reward_got, reports a gain_coin event
 * tagged "guide" to the SDK, then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ui_guide_reward : ui_base {
    public override void OnCreate() {
        base.OnCreate();
        //Widget / Btn_Get
        transform.Find("Widget/Btn_Get").GetComponent<Button>().onClick.AddListener(() => {
            zUserData.Instance.AddMoney(100);

            zEventManager.Instance.RaiseEvent(zEventManager.guide_reward_got, null);

            string tag = SDKDataEvents.gain_coin;
            Dictionary<string, object> data = new Dictionary<string, object>();
            // Literal repeated from AddMoney above; both must change together.
            data.Add("num", 100);
            data.Add("type", "guide");
            zSDKManager.SendEvent(tag, data);

            DestroyPanel();
        });
    }
}
