/*
 * Loads assets from Resources, either synchronously or through coroutines, into a path-keyed cache
 * with a reference count per entry. Each successful load of a path raises its count and
 * ReleaseResource lowers it, dropping the entry at zero, so loads and releases must be paired. A
 * cached path answers at once without touching Resources; an empty path or a missing asset answers
 * null and is not cached. The generic variants reuse an entry only when its object is of the
 * requested type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class zResourceManager : MonoBehaviour
{
    /// <summary>
    /// One cache entry: the loaded object and how many of its loads have not been released yet.
    /// </summary>
    class Cache
    {
        public int count;
        public UnityEngine.Object obj;
    }
    Dictionary<string, Cache> mCache = new Dictionary<string, Cache>();

    /// <summary>
    /// Set by the last Awake, so a later instance replaces an earlier one.
    /// </summary>
    public static zResourceManager Instance;
    private void Awake()
    {
        Instance = this;
    }

    public delegate void ResourceLoadedCallback(UnityEngine.Object result);


    public delegate void MultiResourceLoadedCallback(List<UnityEngine.Object> result_list);
    public bool LoadSyncMulti(List<string> arr, MultiResourceLoadedCallback onLoadFinish)
    {
        int total = arr.Count;
        List<UnityEngine.Object> retList = new List<UnityEngine.Object>();
        foreach (string one in arr)
        {
            // LoadSync calls back before returning on every path, with null for empty or missing
            // ones. retList therefore holds one result per path, in the order of arr, and a
            // duplicate path adds both a second result and a second count.
            LoadSync(one, (result) =>
            {
                retList.Add(result);
                if (retList.Count == arr.Count)
                {
                    onLoadFinish(retList);
                }
            });
        }
        // With no paths no load answers, so the empty list is handed on here.
        if (total == 0)
        {
            onLoadFinish(retList);
        }
        return true;
    }

    /// <summary>
    /// Returns false only for an empty path. A cached path calls back before this returns; an
    /// uncached one calls back in a later frame.
    /// </summary>
    public bool LoadAsync(string path, ResourceLoadedCallback onLoadFinish)
    {
        if (path == "")
        {
            if (onLoadFinish != null)
            {
                onLoadFinish(null);
            }
            return false;
        }
        if (mCache.ContainsKey(path))
        {
            mCache[path].count++;
            if (onLoadFinish != null)
            {
                onLoadFinish(mCache[path].obj);
            }
            return true;
        }
        // Two requests for the same uncached path both start loads; the later one adds its count
        // to the entry.
        StartCoroutine(CoroutineAsyncLoad(path, onLoadFinish));
        return true;
    }


    public bool LoadAsync<T>(string path, ResourceLoadedCallback onLoadFinish) where T : UnityEngine.Object
    {
        if (path == "")
        {
            if (onLoadFinish != null)
            {
                onLoadFinish(null);
            }
            return false;
        }
        // Only an entry of the asked type answers; a path cached as another type is loaded again.
        if (mCache.ContainsKey(path) && mCache[path].obj is T)
        {
            mCache[path].count++;
            if (onLoadFinish != null)
            {
                onLoadFinish(mCache[path].obj);
            }
            return true;
        }
        StartCoroutine(CoroutineAsyncLoad<T>(path, onLoadFinish));
        return true;
    }
    IEnumerator CoroutineAsyncLoad(string path, ResourceLoadedCallback onLoadFinish)
    {
        ResourceRequest rr = Resources.LoadAsync(path);
        // Yielding the request waits until loading has ended.
        yield return rr;
        // A missing asset is answered with null and not cached.
        if (rr.isDone)
        {
            Cache c = new Cache();
            // If another load of the same path finished first, its count is kept and this load
            // adds one to it.
            c.count = mCache.ContainsKey(path) ? mCache[path].count + 1 : 1;
            c.obj = rr.asset;
            if (c.obj != null)
            {
                mCache[path] = c;
            }
            if (onLoadFinish != null)
            {
                onLoadFinish(c.obj);
            }
        }
        else
        {
            onLoadFinish(null);
        }
    }
    IEnumerator CoroutineAsyncLoad<T>(string path, ResourceLoadedCallback onLoadFinish) where T : UnityEngine.Object
    {
        ResourceRequest rr = Resources.LoadAsync<T>(path);
        yield return rr;
        if (rr.isDone)
        {
            Cache c = new Cache();
            c.count = mCache.ContainsKey(path) ? mCache[path].count + 1 : 1;
            c.obj = rr.asset;
            if (c.obj != null)
            {
                mCache[path] = c;
            }
            if (onLoadFinish != null)
            {
                onLoadFinish(c.obj);
            }
        }
        else
        {
            onLoadFinish(null);
        }
    }

    public bool LoadSync(string path, ResourceLoadedCallback onLoadFinish)
    {
        if (path == "")
        {
            if (onLoadFinish != null)
            {
                onLoadFinish(null);
            }
            return false;
        }
        if (mCache.ContainsKey(path))
        {
            mCache[path].count++;
            if (onLoadFinish != null)
            {
                onLoadFinish(mCache[path].obj);
            }
            return true;
        }
        // Resources.Load returns null when nothing exists at the path; that case is logged and not
        // cached.
        UnityEngine.Object asset = Resources.Load(path);
        if (asset == null)
        {
            Debug.LogError("can not find res with path:" + path);
            if (onLoadFinish != null)
            {
                onLoadFinish(null);
            }
            return false;
        }
        Cache c = new Cache();
        c.count = 1;
        c.obj = asset;
        mCache[path] = c;
        if (onLoadFinish != null)
        {
            onLoadFinish(c.obj);
        }
        return true;
    }
    public bool LoadSync<T>(string path, ResourceLoadedCallback onLoadFinish) where T : UnityEngine.Object
    {
        if (path == "")
        {
            if (onLoadFinish != null)
            {
                onLoadFinish(null);
            }
            return false;
        }
        // Only an entry of the asked type answers; a path cached as another type is loaded again.
        if (mCache.ContainsKey(path) && mCache[path].obj is T)
        {
            mCache[path].count++;
            if (onLoadFinish != null)
            {
                onLoadFinish(mCache[path].obj);
            }
            return true;
        }
        UnityEngine.Object asset = Resources.Load<T>(path);
        if (asset == null)
        {
            Debug.LogError("can not find res with path:" + path);
            if (onLoadFinish != null)
            {
                onLoadFinish(null);
            }
            return false;
        }
        // A typed load that finds the path cached as another type overwrites that entry with a
        // count of 1.
        Cache c = new Cache();
        c.count = 1;
        c.obj = asset;
        mCache[path] = c;
        if (onLoadFinish != null)
        {
            onLoadFinish(c.obj);
        }
        return true;
    }

    public bool ReleaseResource(string path)
    {
        if (mCache.ContainsKey(path))
        {
            Cache c = mCache[path];
            // Two loads and two releases of one path take the count from 2 to 1 to 0, removing the
            // entry at 0; a path not in the cache returns false.
            c.count--;
            if (c.count == 0)
            {
                mCache.Remove(path);
            }
            return true;
        }
        return false;
    }
}
