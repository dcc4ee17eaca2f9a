using System.Collections.Generic;
using UnityEngine;
using MSDK;
using LitJson;

public class zSDKManager : MonoBehaviour
{

    public static zSDKManager Instance = null;

    private System.Action mActionFinishAD;

    bool m_WaitForPlay = false;
    int m_RewardVideoState = 0; //0,1,2

    private float m_RecordSFXVol = 1.0f;
    private float m_RecordBGMVol = 1.0f;

    static Dictionary<string, object> emptyDic = new Dictionary<string, object>() { { "empty", "" } };

    private void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        InitSDK();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnADVideoCallback(string cbType, string p1, string p2, string p3)
    {
        Debug.Log("OnADVideoCallback  " + cbType);
        if (cbType == "loaded_succ")
        {
            if (m_WaitForPlay)
            {
                ShowAD_Topon();
                m_RewardVideoState = 1;
                m_WaitForPlay = false;
            }
        }
        else if (cbType == "loaded_fail")
        {
            if (m_WaitForPlay) //播放过程加载失败直接播放失败
            {
                m_WaitForPlay = false;
                m_RewardVideoState = 0;
                setTrackAdShow(false);
            }
        }
        else if (cbType == "play_close") //点击关闭按钮激发此回调，视频可以调用，播放完成)
        {
            if (m_RewardVideoState == 2)
            {
                if (mActionFinishAD != null)
                {
                    mActionFinishAD();
                    mActionFinishAD = null;
                }
                LoadAD_Topon();
            }
            else
            {
                PrintLog.W("User Cancel! no reward");
            }

            //播放完毕还原
            _RecoverGameSoundAfterAD();
        }
        else if (cbType == "reward")
        {
            m_RewardVideoState = 2;
        }
        else if (cbType == "video_clicked")
        {
            setTrackAdClick();
        }
    }






    //记录前面的声音 静音
    //然后播放完毕后 再还原
    void _MuteAndRecordForShowAD()
    {
        zUserData.Instance.bShowAD = true;
        m_RecordSFXVol = zUserData.Instance.setting_sfx;
        m_RecordBGMVol = zUserData.Instance.setting_bgm;
        zUserData.Instance.setting_sfx = 0;
        zUserData.Instance.setting_bgm = 0;

        zSoundManager.Am.UpdateBGMVolume();
        zSoundManager.Am.UpdateSFXVolume();
    }
    void _RecoverGameSoundAfterAD()
    {
        zUserData.Instance.setting_sfx = m_RecordSFXVol;
        zUserData.Instance.setting_bgm = m_RecordBGMVol;
        zSoundManager.Am.UpdateBGMVolume();
        zSoundManager.Am.UpdateSFXVolume();
        zUserData.Instance.bShowAD = false;
    }


    void InitNativeSDKCallBack()
    {
        GameObject callbackObj = new GameObject("SDKNativeCallBack");
        callbackObj.AddComponent<SDKNativeCallBack>();
        DontDestroyOnLoad(callbackObj);
    }

    void InitThinkingSDK()
    {
        ThinkingAnalytics.ThinkingAnalyticsAPI.Identify(ThinkingAnalytics.ThinkingAnalyticsAPI.GetDeviceId(), "");
        Dictionary<string, object> superProps = new Dictionary<string, object>();
        superProps.Add("CHANNEL", zConfig.thinkingChannel);
        ThinkingAnalytics.ThinkingAnalyticsAPI.SetSuperProperties(superProps, "");
        ThinkingAnalytics.ThinkingAnalyticsAPI.EnableAutoTrack(ThinkingAnalytics.AUTO_TRACK_EVENTS.ALL, "");
    }

    void InitMSDK()
    {
        MSDKRewardedVideoListener.Instance.SetCallback(OnADVideoCallback);
        MSDKRewardVedio.Instance.setAdUnitID(zConfig.RewardAdUnitID);
        MSDKFullVedio.Instance.setAdUnitID(zConfig.FullAdUnitID);
    }

    void InitSDK()
    {
        InitNativeSDKCallBack();
        InitThinkingSDK();
        InitMSDK();
        Tracking.Instance.init(zConfig.tracking_app_key, zConfig.tracking_channel_id);        
    }

    public void LoadBDAD()
    {
    }

    public void LoadAD_Topon()
    {
        Debug.Log("topon_topon loadAD");
        Dictionary<string, string> customInfo = new Dictionary<string, string>();
        MSDKRewardVedio.Instance.setUserData(ThinkingAnalytics.ThinkingAnalyticsAPI.GetDeviceId(), "test_user_extra_data");
        MSDKRewardVedio.Instance.loadVideoAd();
    }

    public void LoadAndShow(System.Action cb)
    {
        m_RewardVideoState = 0;
        mActionFinishAD = cb;
        ShowAD_Topon();
    }

    public void TryLoadAD()
    {
        if (!MSDKRewardVedio.Instance.hasAdReady())
        {
            LoadAD_Topon();
            Debug.Log("TryToLoad AD");
        }
    }

    void ShowAD_Topon()
    {
        if (MSDKRewardVedio.Instance.hasAdReady())
        {
            Debug.Log("topon_topon hasAdReady");

            if (ui_wait.Instance != null)
                ui_wait.Instance.StopWait();

            _MuteAndRecordForShowAD();
            zUserData.Instance.show_ad_time = zTimeUtil.GetNowUtcTime();
            MSDKRewardVedio.Instance.showAd();
            setTrackAdShow();
        }
        else
        {
            Debug.Log("topon_topon not ready");
            zUIMan.Instance().ShowUIEx("ui/prefabs/ui_wait", (ui_base ui) =>
            {
                (ui as ui_wait).SetWaitParam(zData.GetString(804), 20);
            });
            if (!m_WaitForPlay)
            {
                m_WaitForPlay = true;
                LoadAD_Topon();
            }
        }
    }

    public void ShowBDAD()
    {
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public static void SendEvent(string eventName, Dictionary<string, object> dic = null)
    {
        if(dic == null)
        {
            dic = new Dictionary<string, object>();
        }

        dic.Add("max_farm", zUserData.Instance.GetFarmMaxUnlocked());
        dic.Add("enter_farm", zGameLogic.Instance().GetCurFarmID());
        dic.Add("max_reaper_lv", zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BODY]);
        dic.Add("diamonds_amount", zUserData.Instance.diamond);
        dic.Add("coins_amount", zUserData.Instance.money);

        ThinkingAnalytics.ThinkingAnalyticsAPI.Track(eventName, dic, "");

        Debug.Log("---- DEBUG, SendEvent: -----" + eventName);
    }

    public static void setTrackAdShow(bool success = true)
    {
        foreach (KeyValuePair<string, string[]> pair in zConfig.trackingAdInfo)
        {
            string ad_type = pair.Key.ToString();
            for (int i = 0; i < pair.Value.Length; ++i)
            {
                string ad_name = pair.Value[i].ToString();
                Tracking.Instance.setTrackAdShow(ad_type, ad_name, success);
            }
        }
    }

    public static void setTrackAdClick()
    {
        foreach (KeyValuePair<string, string[]> pair in zConfig.trackingAdInfo)
        {
            string ad_type = pair.Key.ToString();
            for (int i = 0; i < pair.Value.Length; ++i)
            {
                string ad_name = pair.Value[i].ToString();
                Tracking.Instance.setTrackAdClick(ad_type, ad_name);
            }
        }
    }

    public static void SetUserOnce()
    {
        string s_set_once_os = "pc";

#if UNITY_ANDROID || UNITY_IOS
        s_set_once_os = "ad";
#endif

        double utcTime = zUserData.Instance.first_login_time;
        System.DateTime dt = zTimeUtil.s_dt_1970_utc + System.TimeSpan.FromSeconds(utcTime);
        string localTimeString = dt.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");


        string s_set_once_is_user_card = zUserData.Instance.m_bIsChannelTaskUser ? "card" : "none";
        Dictionary<string, object> userProps = new Dictionary<string, object>();
        userProps.Add("create_time", localTimeString);
        userProps.Add("platform_id", s_set_once_os);
        userProps.Add("channel_id", zConfig.thinkingChannel);
        userProps.Add("promotion_channel", s_set_once_is_user_card);
        ThinkingAnalytics.ThinkingAnalyticsAPI.UserSetOnce(userProps, "");
    }
}
