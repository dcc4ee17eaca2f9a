/*
 * Static helpers shared across the game: compact number and duration formatting, colour and hex
 * conversion, scroll centering, safe-area checks, layer and material walks, day comparison, JSON
 * number reads and an HMAC token. Two small nested helpers handle deferred cleanup and
 * rate-limited callbacks. Time labels and platform strings are looked up through zData.GetString.
 * Scroll centering runs through zTimer and DOTween.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class zUtils
{
    /// <summary>
    /// Collects actions and runs them all together when DisposeCleaner is called.
    /// </summary>
    public class zCleaner
    {  
        List<Action> mCleanExecList = new List<Action>();
        public void DisposeCleaner()
        {
            // Actions run in the order they were added. An action must not call AddCleanup here,
            // because changing a List during foreach throws.
            foreach (Action act in mCleanExecList)
            {
                act();
            }
            // Emptying the list lets the cleaner be reused without re-running old actions.
            mCleanExecList.Clear();
        }
        public void AddCleanup(Action act)
        {
            mCleanExecList.Add(act);
        }
    }
    /// <summary>
    /// Throttles a per-frame callback to roughly once per timeSpan seconds of accumulated frame
    /// time.
    /// </summary>
    public class UpdateSpliter
    {
        float elapsedTime = 0;
        public float timeSpan = 0.1f;
        public UpdateSpliter(float timeSpan)
        {
            this.timeSpan = timeSpan;
        }
        public void Tick(Action cb)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime > timeSpan)
            {
                // Resetting to zero drops the overshoot. With span 0.1 and frames of 0.06, the
                // callback fires at 0.12 and the extra 0.02 is lost.
                elapsedTime = 0;
                cb();
            }
        }
    }
    #region Debug Config
    public static bool g_bDebugModeOpen = false;
    public static bool g_showOnGUI_DebugInfo = false;
    public static bool g_showNotInFarmBenefit = false;
    #endregion

    #region Constants
    const long b = 1000000000000000000;
    const long a = 1000000000000000;
    const long T = 1000000000000;
    const long B = 1000000000;
    const long M = 1000000;
    const long K = 1000;
    const long O = 1;
    /// <summary>
    /// Parallel to s_format_name_array and ordered largest first, so FormatMoney picks the first
    /// unit the value reaches.
    /// </summary>
    static long[] s_format_value_array = new long[] { b, a, T, B, M, K, O };
    static string[] s_format_name_array = new string[] { "b", "a", "T", "B", "M", "K", "" };
    public static bool IsAPointInACamera(Camera cam, Vector3 worldPos)
    {
        bool inViewport = false;
        // Viewport x and y are 0 to 1 across the screen, and z is the distance in front of the
        // camera.
        Vector3 posViewport = cam.WorldToViewportPoint(worldPos);
        Debug.Log("posViewport:" + posViewport.ToString());
        Rect rect = new Rect(0, 0, 1, 1);

        // Rect.Contains uses only x and y and treats the right and top edges as outside.
        inViewport = rect.Contains(posViewport);
        Debug.Log("result1:" + inViewport.ToString());

        bool inClipRange = false;
        if (posViewport.z >= cam.nearClipPlane && posViewport.z <= cam.farClipPlane)
        {
            inClipRange = true;
        }
        Debug.Log("result2:" + inClipRange.ToString());

        bool result = inViewport && inClipRange;
        Debug.Log("result:" + result.ToString());

        return result;
    }
    #endregion
    #region Formatter
    public static string FormatMoney(long moneyVal)
    {
        // Values of 10000 or less, and all negatives, are printed in full without a suffix.
        if(moneyVal > 10000)
        {

            for (int i = 0; i < s_format_value_array.Length; i++)
            {
                var value = s_format_value_array[i];
                if (moneyVal >= value)
                {
                    if (value > 1)
                    {
                        double fValue = (double)moneyVal / value;
                        // Keeps one decimal by truncation, not rounding. For example, 1,234,567 /
                        // M = 1.234567 gives f10 12, valI 1 and valF 2, so the result is "1.2M".
                        // 12,000 gives "12K" because a zero decimal is dropped.
                        long f10 = (long)(fValue * 10);
                        long valI = Math.Min(99999, f10 / 10);
                        long valF = f10 % 10;

                        string str;
                        if (valF != 0)
                            str = valI.ToString() + "." + valF.ToString();
                        else
                            str = valI.ToString();
                        return str + s_format_name_array[i];
                    }
                    else
                    {
                        return moneyVal.ToString();
                    }
                }
            }
        }
        return moneyVal.ToString();
    }
    public static string FormatFloat(float val, int keepFloat)
    {
        int mul;
        if (keepFloat == 1)
            mul = 10;
        else if (keepFloat == 2)
            mul = 100;
        else
            mul = (int)Math.Pow(10, keepFloat);
        // Truncates toward zero rather than rounding. For example, 3.14159 with 2 gives 314 / 100
        // = 3.14, and keepFloat 0 leaves the integer part.
        return ((float)(int)(val * mul) / mul).ToString();
    }
    // seconds
    const long seconds_per_min = 60;
    const long seconds_per_hour = 60 * 60;
    const long seconds_per_day = 60 * 60 * 24;
    public static string FormatTime(double secondDouble)
    {
        string str = "";
        // Fractions of a second are cut off before the units are split.
        long second = (long)secondDouble;
        // Each larger unit that is zero is skipped, while seconds are appended even when zero. For
        // example, 90061 gives 1 day, 1 hour, 1 minute and 1 second, and 60 gives 1 minute and 0
        // seconds.
        long day = second / seconds_per_day;
        if (day > 0)
        {
            second -= day * seconds_per_day;
            str += string.Format("{0}{1}", day, zData.GetString(34));
        }

        long hour = second / seconds_per_hour;
        if (hour > 0)
        {
            second -= hour * seconds_per_hour;
            str += string.Format("{0}{1}", hour, zData.GetString(33));
        }

        long minutes = second / seconds_per_min;
        if (minutes > 0)
        {
            second -= minutes * seconds_per_min;
            str += string.Format("{0}{1}", minutes, zData.GetString(31));
        }

        // Only a negative input fails this test, and a negative input produces an empty string.
        if (second >= 0)
        {
            str += string.Format("{0}{1}", second, zData.GetString(30));
        }
        return str;
    }

    /// <summary>
    /// Shows at most two units and has no day unit, so hours can exceed 24.
    /// </summary>
    public static string FormatTimeShort(double secondDouble)
    {
        int nCount = 0;
        string str = "";
        long second = (long)secondDouble;
        if (nCount < 2)
        {
            long hour = second / seconds_per_hour;
            if (hour > 0)
            {
                second -= hour * seconds_per_hour;
                str += string.Format("{0}{1}", hour, zData.GetString(33));
                nCount++;
            }
        }
        if (nCount < 2)
        {
            long minutes = second / seconds_per_min;
            if (minutes > 0)
            {
                second -= minutes * seconds_per_min;
                str += string.Format("{0}{1}", minutes, zData.GetString(31));
                nCount++;
            }
        }
        // Seconds are shown only if fewer than two units came before. For example, 3725 gives 1
        // hour 2 minutes, 65 gives 1 minute 5 seconds, and 3605 gives 1 hour 5 seconds because
        // zero minutes are skipped.
        if (nCount < 2 && second >= 0)
        {
            str += string.Format("{0}{1}", second, zData.GetString(30));
            nCount++;
        }

        return str;
    }

    #endregion
    #region Colors
    public static string ColorToHex(Color color)
    {
        int r = Mathf.RoundToInt(color.r * 255);
        int g = Mathf.RoundToInt(color.g * 255);
        int b = Mathf.RoundToInt(color.b * 255);
        int a = Mathf.RoundToInt(color.a * 255);
        // Produces uppercase RRGGBBAA with no leading '#'. Each channel is rounded to 0 to 255.
        return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", r, g, b, a);
    }

    /// <summary>
    /// Expects at least eight hex digits in RRGGBBAA order with no prefix. Shorter input makes
    /// Substring throw, and non-hex input makes Byte.Parse throw.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        //R  
        byte br = Byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        //G  
        byte bg = Byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        //B  
        byte bb = Byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        //A  
        byte ba = Byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);

        float r = br / 255f;
        float g = bg / 255f;
        float b = bb / 255f;
        float a = ba / 255f;
        return new UnityEngine.Color(r, g, b, a);
    }
    #endregion
    #region Center Scroll Helper
    static void CenterOnItemInner(ScrollRect scrollRect, RectTransform target)
    {
        var viewport = scrollRect.viewport;
        var content = scrollRect.content;

        // Item centre and viewport centre are both expressed in the ScrollRect's own local space,
        // so their difference is the offset the content must move.
        Vector3 ws_ItemCenterPos = GetWorldPointInWidget(scrollRect.gameObject.GetComponent<RectTransform>(), GetWidgetWorldPoint(target));
        Vector3 localDelta = GetWorldPointInWidget(scrollRect.gameObject.GetComponent<RectTransform>(), GetWidgetWorldPoint(viewport)) - ws_ItemCenterPos;

        localDelta.z = 0f;

        // local space
        Vector2 normalizedDelta = new Vector2(
            localDelta.x / (content.rect.width - viewport.rect.width),
            localDelta.y / (content.rect.height - viewport.rect.height));

        normalizedDelta = scrollRect.normalizedPosition - normalizedDelta;

        // Clamping keeps items near the ends from scrolling past the content edges.
        normalizedDelta.x = Mathf.Clamp01(normalizedDelta.x);
        normalizedDelta.y = Mathf.Clamp01(normalizedDelta.y);

        // Finishes any running scroll tween first so the new 0.1 second tween starts from a
        // settled position.
        scrollRect.DOComplete();
        scrollRect.DONormalizedPos(normalizedDelta, 0.1f);
    }
    public static void CenterOnItem(ScrollRect scrollRect, RectTransform target, float delay = 0.01f)
    {
        if (delay > 0)
        {
            // A positive delay defers the centering through zTimer. Zero or less runs it at once.
            zTimer.Instance.RunDelayTask(delay, () => {
                CenterOnItemInner(scrollRect, target);
            });
        }
        else
        {
            CenterOnItemInner(scrollRect, target);
        }
    }
    static Vector3 GetWidgetWorldPoint(RectTransform target)
    {
        // Offset from the pivot to the rect centre. For example, pivot (0,0) on a 100 by 40 rect
        // gives (50,20).
        Vector3 centerOffset = new Vector3(
            (0.5f - target.pivot.x) * target.rect.size.x,
            (0.5f - target.pivot.y) * target.rect.size.y,
            0f);

        Vector3 localpos = target.localPosition + centerOffset;

        // Converts through the parent, so the target must have a parent transform.
        return target.parent.TransformPoint(localpos);
    }

    static Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
    {
        return target.InverseTransformPoint(worldPoint);
    }
    #endregion

    static char[] s_split_comma = new char[] { ',' };
    public static bool HasLiuhai(out float y)
    {
        bool hasNotch = true;
        string device_model = SystemInfo.deviceModel;
        // On iPhone the answer comes from the model string after "iPhone", split on the comma into
        // two integers. If there are not exactly two parts, the default of true stands.
        // Non-numeric parts make int.Parse throw.
        if (device_model.Contains("iPhone"))
        {
            device_model = device_model.Replace("iPhone", "");
            string[] parts = device_model.Split(s_split_comma);
            if(parts.Length == 2)
            {
                int major = int.Parse(parts[0]);
                int minor = int.Parse(parts[1]);
                if(major < 10)
                {
                    hasNotch = false;
                }
                else if(major > 10)
                {
                    hasNotch = true;
                }
                else
                {
                    // For major 10, only minors 3 and 6 count as having a notch.
                    hasNotch = (minor == 3 || minor == 6);
                }
            }
            // On iPhone, y is 0 with a notch and 80 without.
            y = hasNotch ? 0 : 80;
        }
        else
        {
            Rect rect = Screen.safeArea;
            if (rect.height < Screen.height)
            {
                hasNotch = true;
            }
            else
            {
                hasNotch = false;
            }
            // Elsewhere the notch test is a safe area shorter than the screen. y is 80 minus the
            // gap above the safe area, so height 2400 with yMax 2300 gives -20.
            y = 80 - (Screen.height - rect.yMax);
        }
        return hasNotch;
    }
    public static void AlignScrollObj(ScrollRect scrollRect, RectTransform childObj)
    {
        CenterOnItem(scrollRect, childObj, 0.01f);
    }
    public static void DestroyGameObject(GameObject go)
    {
        if (go == null)
            return;
        // Completes the object's transform tweens before destroying it.
        go.transform.DOComplete();
        UnityEngine.Object.Destroy(go);
    }
    public static void RecursiveSetLayer(GameObject root, int layer, bool bWithChild)
    {
        // Sets the root, then walks children depth first when bWithChild is true.
        root.layer = layer;
        if (bWithChild)
        {
            int childCount = root.transform.childCount;
            for (int child = 0; child < childCount; child++)
            {
                RecursiveSetLayer(root.transform.GetChild(child).gameObject, layer, bWithChild);
            }
        }
    }
    public static void PlayFlashWhite(Transform root, float duration)
    {
        // Includes renderers on the root and on all descendants.
        Renderer[] rds = root.gameObject.GetComponentsInChildren<Renderer>();
        foreach(Renderer rd in rds)
        {
            Sequence sq = DOTween.Sequence();
            // Each sequence is tagged "scene" so it can be found and killed by that id.
            sq.SetId<Sequence>("scene");
            // Reading rd.material gives the renderer its own material instance, so the flash does
            // not touch other renderers sharing the asset. _Illum rises to 3 over half the
            // duration, then falls to 1.
            sq.Append(rd.material.DOFloat(3, "_Illum", duration * 0.5f).SetEase(Ease.Linear));
            sq.Append(rd.material.DOFloat(1, "_Illum", duration * 0.5f).SetEase(Ease.Linear));
        }
    }
    /// <summary>
    /// Objects without a Graphic are skipped, but their children are still visited when bWithChild
    /// is true.
    /// </summary>
    public static void SetGraphicMaterial(Transform root, Material mat, bool bWithChild)
    {
        Graphic gc = root.GetComponent<Graphic>();
        if (gc != null)
        {
            gc.material = mat;
        }
        if (bWithChild)
        {
            int childCount = root.transform.childCount;
            for (int child = 0; child < childCount; child++)
            {
                SetGraphicMaterial(root.transform.GetChild(child), mat, bWithChild);
            }
        }
    }
    public static bool IsSameDay(double t1, double t2)
    {
        // Both inputs are seconds offset from zTimeUtil.s_dt_1970_utc. They are compared by local
        // calendar day, so two instants hours apart can still differ across local midnight.
        var dt1 = zTimeUtil.s_dt_1970_utc + TimeSpan.FromSeconds(t1);
        var dt2 = zTimeUtil.s_dt_1970_utc + TimeSpan.FromSeconds(t2);

        var dt1_local = TimeZone.CurrentTimeZone.ToLocalTime(dt1);
        var dt2_local = TimeZone.CurrentTimeZone.ToLocalTime(dt2);
        return (dt1_local.Year == dt2_local.Year && dt1_local.DayOfYear == dt2_local.DayOfYear);
    }
    public static BoxCollider AddClickCollider(Transform root, string tagName)
    {
        var hitRoot = new GameObject("HitRoot");
        // Parented without keeping world position, so the collider follows the root's transform.
        hitRoot.transform.SetParent(root, false);
        hitRoot.transform.localPosition = Vector3.zero;

        hitRoot.layer = LayerMask.NameToLayer("CLICK_ENTRY");
        // Unity throws if tagName is not a defined tag.
        hitRoot.tag = tagName;

        // The BoxCollider is returned with its default size so the caller can fit it.
        BoxCollider bc = hitRoot.AddComponent<BoxCollider>();
        return bc;
    }
    #region Json Convert
    public static double ReadJsonDouble(JsonData tbl, string key, double defaultVal = 0)
    {
        // A missing key returns defaultVal. A present key is read as int, long or double, in that
        // order.
        if (!tbl.ContainsKey(key))
            return defaultVal;
        JsonData jd = tbl[key];
        if (jd.IsInt)
            return (int)jd;
        if (jd.IsLong)
            return (long)jd;
        return (double)jd;
    }

    public static long ReadJsonLongByJson(JsonData jd)
    {
        if(jd.IsDouble)
        {
            // Doubles are truncated toward zero, so 2.9 becomes 2.
            return (long)(double)jd;
        }
        return (long)jd;
    }
    public static long ReadJsonLong(JsonData tbl, string key, long defaultVal = 0)
    {        
        if (!tbl.ContainsKey(key))
            return defaultVal;
        return ReadJsonLongByJson(tbl[key]);
    }
    public static int ReadJsonInt(JsonData tbl, string key, int defaultVal = 0)
    {
        if (!tbl.ContainsKey(key))
            return defaultVal;
        JsonData jd = tbl[key];
        // Longs are narrowed with an unchecked cast, so values beyond int range wrap.
        if (jd.IsLong)
            return (int)(long)jd;
        if (jd.IsDouble)
            return (int)(double)jd;
        return (int)jd;
    }
    #endregion
    #region String Extension
    /// <summary>
    /// Extension form of string.Format, for example "{0}/{1}".Format(a, b).
    /// </summary>
    public static string Format(this string format, params object[] args)
    {
        return string.Format(format, args);

    }
    #endregion

    #region Json data read
    public static float JsonToFloat(JsonData jd)
    {
        if (jd.IsDouble)
            return (float)(double)jd;
        if (jd.IsInt)
            return (int)jd;
        // Data that is neither double nor int is read as long.
        return (long)jd;
    }
    public static double JsonToDouble(JsonData jd)
    {
        if (jd.IsDouble)
            return (double)jd;
        if (jd.IsInt)
            return (int)jd;
        if (jd.IsLong)
            return (long)jd;
        return (double)jd;
    }
    #endregion
    #region Platform Types
    public static string GetPlatformName()
    {
        // The macOS editor is grouped with iPhone, and unlisted platforms fall to the last string.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
            return zData.GetString(6001);
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            return zData.GetString(6003);
        else if (Application.platform == RuntimePlatform.Android)
            return zData.GetString(6002);
        return zData.GetString(6004);
    }
    public static string GetVersionName()
    {
        return zData.GetString(6010);
    }
    public static string GetISBN()
    {
        return zData.GetString(7000);
    }
    #endregion
    static string secret = "YOUR_TOKEN_SECRET";
    /// <summary>
    /// Returns the HMAC-SHA256 of the ASCII bytes of str, keyed with the ASCII bytes of secret, as
    /// 64 lowercase hex characters. Non-ASCII characters are encoded as '?' before hashing.
    /// </summary>
    public static string GenToken(string str)
    {
        secret = (secret == null ? "" : secret);
        var encoding = new System.Text.ASCIIEncoding();
        byte[] keyByte = encoding.GetBytes(secret);
        byte[] messageBytes = encoding.GetBytes(str);
        using (var hmacsha256 = new HMACSHA256(keyByte))
        {
            byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < hashmessage.Length; i++)
            {
                sb.Append(hashmessage[i].ToString("x2"));
            }

            return sb.ToString();
        }
    }

    #region Clipboard
    public static void SetSystemClipboard(string s)
    {
        Debug.LogWarning("Not Implemented on this platform");
    }
    public static string GetSystemClipBoard()
    {
        Debug.LogWarning("Not Implemented on this platform");
        return "";

    }
    #endregion
}
