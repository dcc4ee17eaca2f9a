/*
 * Base for UI panels: keeps the resource path that zUIMan closes them by, plays open sound 3003 in
 * OnCreate when m_bPlayPopSFX is set, and holds a list of finish callbacks. Subclasses override
 * OnCreate, OnDestroyed, OnShow and DestroyPanel; callbacks queued with AddFinishCallback stay
 * until InvokeFinishCallback runs them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ui_base : MonoBehaviour {
    protected string res_path = "";
    protected bool m_bPlayPopSFX = true;                              // 面板打开的时候是否播放默认音效
    public bool ShouldPlayPopSFX()
    {
        return m_bPlayPopSFX;
    }

    /// <summary>
    /// Created on first add and set back to null after invoking, so it is null whenever nothing is
    /// queued.
    /// </summary>
    List<Action> mFinishCallbackList;
    public void AddFinishCallback(Action cb)
    {
        if (mFinishCallbackList == null)
        {
            mFinishCallbackList = new List<Action>();
        }

        mFinishCallbackList.Add(cb);
    }

    /// <summary>
    /// Runs the callbacks in the order added, then discards them, so each runs once and a second
    /// call does nothing.
    /// </summary>
    public void InvokeFinishCallback()
    {
        if(mFinishCallbackList != null)
        {
            foreach(Action cb in mFinishCallbackList)
            {
                cb.Invoke();
            }

            mFinishCallbackList.Clear();
            mFinishCallbackList = null;
        }
    }

    //面板是否显示
    protected bool m_isShow;

    public void SetPath(string s)
    {
        res_path = s;
    }

    public virtual void OnCreate()
    {
        if (m_bPlayPopSFX)
        {
            zUIMan.Instance().UISound(3003);            // 开关音效
        }
    }

    public virtual void OnDestroyed()
    {

    }

    public virtual void OnShow(bool bShow)
    {

    }

    public string GetPath()
    {
        return res_path;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public virtual void DestroyPanel()
    {
        // Panels that animate out, such as ui_achievement, call this when their tween finishes.
        zUIMan.Instance().CloseUI(res_path);
    }
}
