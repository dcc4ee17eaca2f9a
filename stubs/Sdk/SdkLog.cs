// Logging shared by the analytics and tracking stand-ins: one Debug.Log line per SDK call.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal static class SdkLog
{
    internal static void Log(string sdk, string text) => Debug.Log("[" + sdk + "] " + text);

    internal static string Format(Dictionary<string, object> p)
        => p == null ? "{}" : "{" + string.Join(", ", p.Select(kv => kv.Key + "=" + kv.Value)) + "}";
}
