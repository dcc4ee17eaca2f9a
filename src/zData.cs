/*
 * Loads the game's JSON tables into static fields and serves lookups from them. Load reads
 * data/data, data/string_table, data/sound, data/achievement and data/task synchronously through
 * zResourceManager and keeps each parsed LitJSON tree, also turning the sound table's
 * EXP_FARM_VOICE entries into SoundInfo objects keyed by id. Only a failed data/data load makes it
 * return false. The getters read these fields, so they need Load to have run: before it, the
 * JsonData lookups fail and GetSoundInfo returns null.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class zData
{
    public class SoundInfo
    {
        private static string[] sound_suffix = new[] { ".mp3", ".wav", ".MP3", ".WAV" };
        public int id;
        public int volume;
        public string name;
        public bool loop;
        public string res;

        /// <summary>
        /// Matching is case-sensitive, hence both cases in sound_suffix; for example "bgm/farm.mp3"
        /// becomes "bgm/farm", while ".Mp3" is left in place.
        /// </summary>
        public void CorrectResPath()
        {
            for (var i = 0; i < sound_suffix.Length; i++)
                if (res.EndsWith(sound_suffix[i]))
                {
                    res = res.Substring(0, res.Length - sound_suffix[i].Length);
                }
        }

        /// <summary>
        /// A present key is cast straight to int, so its value must be a JSON integer.
        /// </summary>
        private int _safe_read_int(JsonData jd, string key, int def = 0)
        {
            if (jd.ContainsKey(key)) return (int)jd[key];
            return def;
        }

        private string _safe_read_str(JsonData jd, string key, string def = "")
        {
            if (jd.ContainsKey(key)) return jd[key].ToString();
            return def;
        }

        public bool ReadJson(JsonData jd)
        {
            name = _safe_read_str(jd, "name", "");
            res = _safe_read_str(jd, "res", "");
            // Only a value of exactly 1 turns looping on; 0, 2 or a missing key leave it off.
            loop = _safe_read_int(jd, "loop", 0) == 1;
            volume = _safe_read_int(jd, "volume", 0);
            CorrectResPath();
            // Entries without an id all get 0.
            id = _safe_read_int(jd, "id", 0);
            return true;
        }
    }

    private static JsonData mDataRaw = null;
    private static JsonData mStringTable = null;
    private static JsonData mSoundRaw = null;
    private static JsonData mAchievement = null;
    private static JsonData mTask = null;
    private static Dictionary<int, SoundInfo> mAllSoundInfo = new Dictionary<int, SoundInfo>();
    /// <summary>
    /// GetData returns this same instance on every miss, so a caller that changes it changes what
    /// later misses return.
    /// </summary>
    private static JsonData emptyData = new JsonData(0);

    public static bool Load()
    {
        // A failed load of this first table stops Load before any other table is read.
        if (!zResourceManager.Instance.LoadSync("data/data", delegate (UnityEngine.Object o)
        {
            var res = o as TextAsset;
            mDataRaw = JsonMapper.ToObject(res.text);
        }))
        {
            Debug.LogError("failed to find data resource");
            return false;
        }

        // The results of this and the later loads are ignored, so a missing table leaves its field
        // null.
        zResourceManager.Instance.LoadSync("data/string_table", delegate (UnityEngine.Object o)
        {
            var s = o as TextAsset;
            mStringTable = JsonMapper.ToObject(s.text);
        });

        zResourceManager.Instance.LoadSync("data/sound", delegate (UnityEngine.Object o)
        {
            var res = o as TextAsset;
            mSoundRaw = JsonMapper.ToObject(res.text);

            // The sound table must contain an EXP_FARM_VOICE key, since the LitJSON indexer throws
            // on a missing one.
            var farm_voice_table = mSoundRaw["EXP_FARM_VOICE"];
            foreach (var key in farm_voice_table.Keys)
            {
                var jd = farm_voice_table[key];
                var si = new SoundInfo();
                si.ReadJson(jd);

                // A repeated id replaces the earlier entry.
                mAllSoundInfo[si.id] = si;
            }
        });

        zResourceManager.Instance.LoadSync("data/achievement", delegate (UnityEngine.Object o)
        {
            var res = o as TextAsset;
            mAchievement = JsonMapper.ToObject(res.text);
        });

        zResourceManager.Instance.LoadSync("data/task", delegate (UnityEngine.Object o)
        {
            var res = o as TextAsset;
            mTask = JsonMapper.ToObject(res.text);
        });


        return true;
    }

    /// <summary>
    /// Unlike GetData this does no ContainsKey check, so an unknown table name throws.
    /// </summary>
    public static JsonData GetDataTable(string tableName)
    {
        return mDataRaw[tableName];
    }

    public static JsonData GetData(string tableName, string id, string key)
    {
        // LitJSON's indexer throws on a missing key, so each level is looked up before it is read.
        JsonData data = null;
        if (mDataRaw.ContainsKey(tableName) && mDataRaw[tableName].ContainsKey(id) && mDataRaw[tableName][id].ContainsKey(key))
        {
            data = mDataRaw[tableName][id][key];
        }
        if (data == null)
        {
            Debug.LogError(string.Format("Faield to get data: {0},{1},{2}", tableName, id, key));
            return emptyData;
        }

        return data;
    }

    public static void DumpJsonObj(JsonData data)
    {
        Debug.Log(data.ToJson());
    }


    /// <summary>
    /// An unknown id throws rather than returning a default.
    /// </summary>
    public static string GetString(string id)
    {
        return mStringTable[id].ToString();
    }

    /// <summary>
    /// The int is turned into its text, so id 102 looks up the key "102".
    /// </summary>
    public static string GetString(int id)
    {
        return mStringTable[id.ToString()].ToString();
    }

    /// <summary>
    /// Returns null for an unknown id, including every id before Load has run.
    /// </summary>
    public static SoundInfo GetSoundInfo(int id)
    {
        if (mAllSoundInfo.ContainsKey(id))
        {
            return mAllSoundInfo[id];
        }

        return null;
    }

    /// <summary>
    /// Returns the whole tree, or null if that table was never loaded.
    /// </summary>
    public static JsonData GetAchievementCfg()
    {
        return mAchievement;
    }

    public static JsonData GetTaskCfg()
    {
        return mTask;
    }
}
