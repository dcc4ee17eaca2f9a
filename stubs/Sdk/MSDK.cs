// Stand-in for the MSDK ad SDK: a rewarded video that always loads and is always watched to the end, answered on the next frame,
// with the app paused and resumed around it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MSDK
{
    public class MSDKRewardedVideoListener
    {
        public static MSDKRewardedVideoListener Instance { get; } = new MSDKRewardedVideoListener();
        internal Action<string, string, string, string> callback;

        public void SetCallback(Action<string, string, string, string> cb) => callback = cb;
    }

    public class MSDKRewardVedio
    {
        public static MSDKRewardVedio Instance { get; } = new MSDKRewardVedio();
        string unitId, userId;
        bool ready;

        public void setAdUnitID(string adUnitId) => unitId = adUnitId;
        public void setUserData(string userId, string extra) => this.userId = userId;
        public bool hasAdReady() => ready;

        // Answers "loaded_succ" on the next frame; the ad is ready from then on.
        public void loadVideoAd()
        {
            Debug.Log("[MSDK] loadVideoAd unit=" + unitId + " user=" + userId);
            MSDKDispatcher.Post(() => { ready = true; Answer("loaded_succ"); });
        }

        // The ad is watched to the end on the next frame: it takes the screen, so the app is paused and then
        // resumed, as on a device; then "reward" and "play_close".
        public void showAd()
        {
            if (!ready) { Debug.LogWarning("[MSDK] showAd with no ad ready"); return; }
            ready = false;
            Debug.Log("[MSDK] showAd unit=" + unitId);
            MSDKDispatcher.Post(() => { Player.Pause(); Player.Resume(); Answer("reward"); Answer("play_close"); });
        }

        void Answer(string cbType) => MSDKRewardedVideoListener.Instance.callback?.Invoke(cbType, unitId ?? "", "", "");
    }

    public class MSDKFullVedio
    {
        public static MSDKFullVedio Instance { get; } = new MSDKFullVedio();
        string unitId;

        public void setAdUnitID(string adUnitId) => unitId = adUnitId;
    }

    // The object that native SDK plugins send their messages to; nothing is sent here.
    public class SDKNativeCallBack : MonoBehaviour { }

    // Delivers posted SDK answers on the next frame: LateUpdate marks what was posted during the
    // frame, the next Update runs it.
    internal class MSDKDispatcher : MonoBehaviour
    {
        static MSDKDispatcher instance;
        static readonly List<Action> posted = new List<Action>();
        static readonly List<Action> due = new List<Action>();

        internal static void Post(Action a)
        {
            if (instance == null)
            {
                var go = new GameObject("[MSDK]");
                instance = go.AddComponent<MSDKDispatcher>();
                DontDestroyOnLoad(go);
            }
            posted.Add(a);
        }

        void LateUpdate() { due.AddRange(posted); posted.Clear(); }

        void Update()
        {
            if (due.Count == 0) return;
            var run = due.ToArray();
            due.Clear();
            foreach (var a in run)
            {
                try { a(); }
                catch (Exception e) { Debug.LogError(e); }
            }
        }
    }
}
