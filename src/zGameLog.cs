/*
 * Holds one static StreamWriter: Init opens it on the given path and Release flushes and closes
 * it, so Init must run first.
 */
using UnityEngine;
using System.IO;
public class zGameLog
{
    static StreamWriter mGameSW;
    public static void Init(string filePath)
    {
        mGameSW = new StreamWriter(filePath);
        zGameLog.Log("start log file @" + filePath);
    }
    public static void Log(string content)
    {
    }
    public static void Release()
    {
        mGameSW.Flush();
        mGameSW.Close();
    }
}
