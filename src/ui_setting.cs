/*
 * Settings panel with music, sound-effect and shake toggles. Each change stores the value in
 * zUserData, sends an SDK event, updates the sound volume and shows a tip. RefreshUI loads the
 * stored values into the toggles.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

    public class ui_setting : ui_base 
{      
    public override void OnCreate()
    {
        // The stored states are set before the listeners are attached, so opening the panel runs
        // none of them.
        RefreshUI();

        //Back
        transform.Find("Widget/Btn_Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);
            DestroyPanel();
        });

        // Music is stored as a volume of 1 or 0, and RefreshUI treats any value above 0 as on.
        transform.Find("Widget/Toggle_Music").GetComponent<Toggle>().onValueChanged.AddListener((bool b) =>
        {
            zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);
            zUserData.Instance.setting_bgm = (b) ? 1.0f : 0.0f;
            zSDKManager.SendEvent(b ? SDKDataEvents.music_on : SDKDataEvents.music_off);

            zSoundManager.Am.UpdateBGMVolume();

            if (b)
                zUIMan.Instance().FlashTip(zData.GetString(80002));
            else
                zUIMan.Instance().FlashTip(zData.GetString(80001));

        });

        transform.Find("Widget/Toggle_SFX").GetComponent<Toggle>().onValueChanged.AddListener((bool b) =>
        {
            zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);
            zUserData.Instance.setting_sfx = (b) ? 1.0f : 0.0f;
            zSDKManager.SendEvent(b ? SDKDataEvents.sfx_on : SDKDataEvents.sfx_off);
            zSoundManager.Am.UpdateSFXVolume();

            if (b)
                zUIMan.Instance().FlashTip(zData.GetString(80012));
            else
                zUIMan.Instance().FlashTip(zData.GetString(80011));
        });

        transform.Find("Widget/Toggle_Shake").GetComponent<Toggle>().onValueChanged.AddListener((bool b) =>
        {
            zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);
            // Shake is stored as an integer 1 or 0, and RefreshUI treats anything other than 0 as
            // on.
            zUserData.Instance.setting_shake = (b) ? 1 : 0;
            zSDKManager.SendEvent(b ? SDKDataEvents.sfx_on : SDKDataEvents.sfx_off);

            zSoundManager.Am.UpdateSFXVolume();

            if (b)
                zUIMan.Instance().FlashTip(zData.GetString(80022));
            else
                zUIMan.Instance().FlashTip(zData.GetString(80021));
        });
    }

    /// <summary>
    /// Sets each toggle from the value stored in zUserData.
    /// </summary>
    void RefreshUI()
    {
        transform.Find("Widget/Toggle_Music").GetComponent<Toggle>().isOn = zUserData.Instance.setting_bgm > 0.0f;
        transform.Find("Widget/Toggle_SFX").GetComponent<Toggle>().isOn = zUserData.Instance.setting_sfx > 0.0f;
        transform.Find("Widget/Toggle_Shake").GetComponent<Toggle>().isOn = zUserData.Instance.setting_shake != 0;
    }
}
