// Stand-in for the Tracking attribution SDK: every call is logged with its event name and properties.
public class Tracking
{
    public static Tracking Instance { get; } = new Tracking();

    public void init(string appKey, string channelId) => SdkLog.Log("Tracking", "init appKey=" + appKey + " channelId=" + channelId);
    public void setTrackAdShow(string adType, string adName, bool success)
        => SdkLog.Log("Tracking", "setTrackAdShow adType=" + adType + " adName=" + adName + " success=" + success);
    public void setTrackAdClick(string adType, string adName)
        => SdkLog.Log("Tracking", "setTrackAdClick adType=" + adType + " adName=" + adName);
}
