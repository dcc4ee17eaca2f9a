// Stand-in for the Unity engine (UnityEngine): Application, Screen, SystemInfo.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
    }

    public static class Application
    {
        static string s_dataPath = "save";

        // The game was built for Android: a mobile platform, so touches are read.
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;

        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }

        /// <summary>
        /// Fixed at 1.0, where Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        public static int targetFrameRate { get; set; } = -1;

        // The host sets the folder (internal setter); it is created when missing.
        public static string persistentDataPath
        {
            get
            {
                string full = Path.GetFullPath(s_dataPath);
                Directory.CreateDirectory(full);
                return full;
            }
            internal set { s_dataPath = string.IsNullOrEmpty(value) ? "save" : value; }
        }

        /// <summary>
        /// Only logs the URL; Unity opens it in the system browser or handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;

        public static Rect safeArea
        {
            get { return new Rect(0f, 0f, width, height); }
        }

        /// <summary>
        /// fullscreen is ignored; only width and height change.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "StandIn Device"; } }
        public static string deviceName { get { return "standin"; } }
        public static string graphicsDeviceName { get { return "StandIn Null Renderer"; } }
        public static string graphicsDeviceVersion { get { return "Null 1.0"; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }
}
