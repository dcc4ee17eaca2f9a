// Stand-in for the ThinkingAnalytics SDK: every call is logged with its event name and properties.
using System;
using System.Collections.Generic;

namespace ThinkingAnalytics
{
    public enum AUTO_TRACK_EVENTS { ALL }

    public static class ThinkingAnalyticsAPI
    {
        static string deviceId;

        // A stable id for this machine (FNV-1a of the machine name).
        public static string GetDeviceId()
        {
            if (deviceId != null) return deviceId;
            uint h = 2166136261;
            foreach (char c in Environment.MachineName) h = (h ^ c) * 16777619;
            return deviceId = "local-" + h.ToString("x8");
        }

        public static void Identify(string distinctId, string appId = "") => SdkLog.Log("ThinkingAnalytics", "Identify " + distinctId);
        public static void SetSuperProperties(Dictionary<string, object> properties, string appId = "")
            => SdkLog.Log("ThinkingAnalytics", "SetSuperProperties " + SdkLog.Format(properties));
        public static void EnableAutoTrack(AUTO_TRACK_EVENTS events, string appId = "") => SdkLog.Log("ThinkingAnalytics", "EnableAutoTrack " + events);
        /// <summary>
        /// Only logs the event; the real SDK queues it and sends it to its server.
        /// </summary>
        public static void Track(string eventName, Dictionary<string, object> properties, string appId = "")
            => SdkLog.Log("ThinkingAnalytics", "Track " + eventName + " " + SdkLog.Format(properties));
        public static void UserSetOnce(Dictionary<string, object> properties, string appId = "")
            => SdkLog.Log("ThinkingAnalytics", "UserSetOnce " + SdkLog.Format(properties));
    }
}
