/*
 * Drives a panel that shows whether one farm can be unlocked and lets the player unlock it.
 * OnCreate wires the close and unlock buttons, refreshes, and raises ui_open_farm_unlock.
 * SetFarmID stores the id and refreshes again. UpdateUI does nothing while the id is 0, so the
 * panel only fills in once an id is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ui_farm_unlock : ui_base {

    private int buy_farmId;
    public override void OnCreate() {
        base.OnCreate();

        //Close
        transform.Find("Widget/Btn_Close").GetComponent<Button>().onClick.AddListener(() => {
            zUIMan.Instance().UISound(3005);
            DestroyPanel();
        });

        //Unlock
        transform.Find("Widget/Btn_Unlock").GetComponent<Button>().onClick.AddListener(() => {
            // UnlockFarm's result decides the outcome: on success the panel plays sound 3005 and
            // closes; on failure it stays open and plays 3008.
            bool bSucc = zUserData.Instance.UnlockFarm(buy_farmId);
            if (bSucc) {
                zUIMan.Instance().UISound(3005);
                DestroyPanel();
            } else {
                zUIMan.Instance().UISound(3008);
            }
        });

        UpdateUI();
        zEventManager.Instance.RaiseEvent(zEventManager.ui_open_farm_unlock, null);
    }

    public void SetFarmID(int farmId) {
        this.buy_farmId = farmId;
        UpdateUI();
    }

    private void UpdateUI() {
        // The id is 0 until SetFarmID runs, and OnCreate calls this method before then.
        if (buy_farmId == 0) return;

        transform.Find("Widget/Txt_Title").GetComponent<Text>().text = zUserData.Instance.GetFarmName(buy_farmId);

        //Condition
        int level;
        bool isLevelOk = zUserData.Instance.IsFarmUnlocked_ConditionLv(buy_farmId, out level);
        bool isConditionPrevOk = zUserData.Instance.IsFarmUnlocked_ConditionPrev(buy_farmId);
        transform.Find("Widget/Condition1/RawImg_Yes").gameObject.SetActive(isLevelOk);
        transform.Find("Widget/Condition1/RawImg_No").gameObject.SetActive(!isLevelOk);
        // level is the out value from the level check, placed into format string 56.
        transform.Find("Widget/Condition1/Txt_Condition").GetComponent<Text>().text = string.Format(zData.GetString(56), level);

        //Unlock Button
        Button btnUnlock = transform.Find("Widget/Btn_Unlock").GetComponent<Button>();
        // Condition1 only displays the level check, yet the button also requires the Prev
        // condition to pass.
        zUIMan.Instance().SetButtonInteractable(btnUnlock, (isLevelOk && isConditionPrevOk));
    }
}
