/// <summary>
/// Writes messages to the Unity console; when bDebug is true and zUIMan.Instance() is non-null, D
/// and W also flash them as on-screen tips.
/// </summary>
public static class PrintLog
{
    public static bool bDebug = false;
    public static void D(string s)
    {
        if (bDebug && zUIMan.Instance() != null)
        {
            zUIMan.Instance().FlashTip(s);
        }
        UnityEngine.Debug.Log(s);
    }

    public static void W(string s)
    {
        if (bDebug && zUIMan.Instance() != null)
        {
            zUIMan.Instance().FlashTip(s);
        }
        UnityEngine.Debug.LogWarning(s);
    }
}
