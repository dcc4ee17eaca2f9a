/*
 * Central UI manager: one instance, registered in Awake, opens prefab panels under its canvas,
 * tracks them by asset path in m_ShowUIList, and closes them while releasing their resources.
 * Panels opened through ShowUIExQueue wait in m_uiPopQueue. Only the head's callback runs, and
 * CloseUI or CleanUp move the queue on when a panel with the head's path closes. FlashTip spawns
 * flash tips and AdjustPos stacks them, then Update ages, fades and destroys them each frame.
 * Helpers cover float-up text, gray materials, one-shot UI sounds, fly effects and a reusable list
 * filler.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class zUIMan : MonoBehaviour
{
    /// <summary>
    /// Receives the panel instance after ShowUIEx has created or reshown it.
    /// </summary>
    public delegate void UILoadedCallback(ui_base ui);
    public delegate void MsgBoxLoadedCallback(ui_msgbox msgbox);

    // 模板实现的一般列表
    // 单个列表项对象上挂载脚本实现任意（繁杂）的列表项显示，不规定
    public delegate void SetItemDetailCallback(GameObject item, int index);

    /// <summary>
    /// Open requests in arrival order. Index 0 is the entry whose callback has run or is about to
    /// run, and it leaves only when a panel with its path is closed.
    /// </summary>
    List<WAIT_QUEUE_DATA> m_uiPopQueue = new List<WAIT_QUEUE_DATA>();

    /// <summary>
    /// path is compared with closed panels' paths to detect when the head is done; bPopped marks a
    /// head whose callback already ran.
    /// </summary>
    public class WAIT_QUEUE_DATA
    {
        public string path;
        public Action callback;
        public bool bPopped;
    }

    /// <summary>
    /// Loaded once in Awake; SetButtonInteractable and SetGraphicGray put it on graphics, and
    /// passing null there restores the default material.
    /// </summary>
    Material mGrayMat;

    static zUIMan m_Instance = null;

    /// <summary>
    /// Set in Awake, so this returns null before the component wakes, and a later instance
    /// overwrites an earlier one.
    /// </summary>
    public static zUIMan Instance()
    {
        return m_Instance;
    }

    /// <summary>
    /// Every open panel; IsShow, GetUI, ShowUIEx and CloseUI all find entries by the path stored
    /// with SetPath.
    /// </summary>
    List<ui_base> m_ShowUIList = new List<ui_base>();

    public class FlashTipData
    {
        public GameObject ui_flashtip;
        public float elapsedTime;
        public float speedY;
    }
    /// <summary>
    /// Tips still alive, newest last; AdjustPos compares the last two entries and _TickFlashTip
    /// removes from any index.
    /// </summary>
    List<FlashTipData> m_WaitingFlashTip = new List<FlashTipData>();
    AudioSource mUISound;
    /// <summary>
    /// Total life of a tip; fading starts at the 1.5 s lifeTime local in _TickFlashTip and ends at
    /// this value.
    /// </summary>
    private const float fix_flashTipLifeTime = 2;
    float m_FlashTipRemainCD;

    public bool isHideUIMode = false;
    UnityEngine.Canvas mCanvas;

    public Canvas GetCanvas()
    {
        return mCanvas;
    }
    void Awake()
    {
        m_Instance = this;
        // The first Canvas found on this object or its children becomes mCanvas, while ShowUIEx
        // looks up the child named Canvas by name instead.
        mCanvas = GetComponentInChildren<Canvas>();
        mGrayMat = Resources.Load("ui/art/materials/UIGrayScale", typeof(Material)) as Material;
        mUISound = GetComponent<AudioSource>();
    }

    void Start()
    {
    }

    public Material GetMat_Gray()
    {
        return mGrayMat;
    }

    /// <summary>
    /// Walks the list from the end so RemoveAt(i) does not shift entries still to be visited. Each
    /// tip rises by speedY*dt, stays opaque until 1.5 s, then fades linearly and is destroyed at 2
    /// s. Example: at elapsedTime 1.75, alpha = 1 - 0.25/0.5 = 0.5.
    /// </summary>
    void _TickFlashTip()
    {
        float dt = Time.deltaTime;
        int n = m_WaitingFlashTip.Count;
        var vPos = new Vector3();
        float lifeTime = 1.5f;
        for (int i = n - 1; i >= 0; --i)
        {
            var info = m_WaitingFlashTip[i];
            info.elapsedTime += dt;
            if (info.ui_flashtip != null)
            {
                RectTransform rcFlashTip = info.ui_flashtip.GetComponent<RectTransform>();

                vPos = rcFlashTip.anchoredPosition;
                vPos.y += info.speedY * dt;
                rcFlashTip.anchoredPosition = vPos;

                if (info.elapsedTime > lifeTime)
                {
                    info.ui_flashtip.GetComponent<CanvasGroup>().alpha =
                        Mathf.Max(0f, 1f - (info.elapsedTime - lifeTime) / (fix_flashTipLifeTime - lifeTime));
                }
            }

            // Removal does not depend on the object still existing, so a tip destroyed elsewhere
            // is still dropped once its time is up.
            if (info.elapsedTime >= fix_flashTipLifeTime)
            {
                zUtils.DestroyGameObject(info.ui_flashtip);
                m_WaitingFlashTip.RemoveAt(i);
            }
        }
    }

    void TickTipsStaticFunctions()
    {
        ui_challenge_tip.StaticTick();
    }

    void Update()
    {
        _TickFlashTip();
        TickTipsStaticFunctions();
    }

    /// <summary>
    /// The path is relative to mCanvas; returns null when nothing matches.
    /// </summary>
    public Transform FindControl(string fullPathInCanvas)
    {
        return this.mCanvas.transform.Find(fullPathInCanvas);
    }

    /// <summary>
    /// Destroys every panel except the HUD and task tip types, the same pair IsAnyPopUIShow
    /// ignores, walking by index from the end.
    /// </summary>
    public void CloseAllPopUI()
    {
        for (int i = m_ShowUIList.Count - 1; i >= 0; --i)
        {
            var ui = m_ShowUIList[i];
            if (ui.GetType() != typeof(ui_mainmenu_hud) && ui.GetType() != typeof(ui_tasktip))
            {
                ui.DestroyPanel();
            }
            
        }
    }

    public void ShowFarmProps(int nPage)
    {
        // Assigned before ShowUIEx, so the panel sees the current farm whether it is created now
        // or reshown.
        ui_farm_props.s_cur_farm_id = zGameLogic.Instance().GetCurFarmID();
        Instance().ShowUIEx("ui/prefabs/ui_farm_props", delegate(ui_base ui)
                                                        {
                                                            (ui as ui_farm_props).SelectToggle(nPage);
                                                        });
    }

    /// <summary>
    /// Queues cb to run when path reaches the head. If the queue was empty it runs at once;
    /// otherwise it waits until CloseUI or CleanUp removes the head. cb should open the panel at
    /// path, since only closing a panel with the head's path advances the queue.
    /// </summary>
    public void ShowUIExQueue(string path, Action cb)
    {
        // bug: SHOP，排队打开
        WAIT_QUEUE_DATA qd = null;
        // Starts at 1, so the head is not compared. A path already waiting keeps its place but
        // takes the newer callback.
        for (int i = 1; i < m_uiPopQueue.Count; ++i)
        {
            var qdtemp = m_uiPopQueue[i];
            if (qdtemp.path.Equals(path))
            {
                Debug.LogWarning("already in queue" + path);
                qdtemp.callback = cb;
                return;
            }
        }

        qd = new WAIT_QUEUE_DATA();
        qd.path = path;
        qd.callback = cb;
        m_uiPopQueue.Add(qd);
        // A count of 1 means this entry is the head; with more entries the head is still open and
        // this one waits.
        if (m_uiPopQueue.Count == 1) // pop head by default
        {
            PopUIWaitQueue();
        }
    }

    /// <summary>
    /// bPopped guards against running the head callback twice when this is reached more than once
    /// before the head closes.
    /// </summary>
    void PopUIWaitQueue()
    {
        if (m_uiPopQueue.Count > 0)
        {
            var qd = m_uiPopQueue[0];
            if (!qd.bPopped)
            {
                qd.bPopped = true;
                qd.callback();
            }
        }
    }

    /// <summary>
    /// If a panel with this path is open, it is reshown and cb gets that instance, so this method
    /// keeps at most one panel per path. Otherwise the prefab is loaded, instantiated under the
    /// child named Canvas and registered, then gets OnCreate, OnShow(true) and cb in that order.
    /// </summary>
    public void ShowUIEx(string path, UILoadedCallback cb)
    {
        foreach (var ui in m_ShowUIList)
        {
            if (ui.GetPath().Equals(path))
            {
                ui.OnShow(true);
                if (cb != null) cb(ui);
                return;
            }
        }

        zResourceManager.Instance.LoadSync(
            path,
            delegate(UnityEngine.Object o)
            {
                Transform trans = transform.Find("Canvas");

                GameObject uiObj = Instantiate(o, trans, false) as GameObject;// 既可用于排除克隆，也可用于先实例化再加入父节点
                // Removing Unity's (Clone) suffix keeps the object name equal to the prefab name.
                uiObj.name = o.name;
                ui_base ui = uiObj.GetComponent<ui_base>();
                // The path must be set before registration because every lookup in m_ShowUIList
                // matches on GetPath.
                ui.SetPath(path);
                m_ShowUIList.Add(ui);
                ui.OnCreate();
                ui.OnShow(true);
                if (cb != null) cb(ui);
            });
    }

    public void ShowUI(string path)
    {
        ShowUIEx(path, null);
    }

    /// <summary>
    /// Indexed by (int)UP_TYPE, so the array order must match the enum: double, normal, diamond.
    /// </summary>
    static string[] s_up_text_prefab = {"ui/prefabs/text_move_pate_double", "ui/prefabs/text_move_pate_norm", "ui/prefabs/text_move_pate_diamond"};
    public enum UP_TYPE
    {
        UP_DOUBLE,
        UP_NORMAL,
        UP_DIAMOND,
    }

    /// <summary>
    /// Places the text at rc's world position, shifts it by startOffset in anchored units, scales
    /// it uniformly, and tweens it up by UpDist over duration. The fade starts at 75% of duration
    /// and lasts the remaining 25%, so both finish together; with duration 2 the fade runs from 1.5
    /// s to 2 s. Completing the sequence destroys the object.
    /// </summary>
    public void PlayFloatUpText(RectTransform rc, Vector2 startOffset, string txt, float UpDist, float duration, UP_TYPE upType, float scale=1.0f)
    {
        string assetPath = s_up_text_prefab[(int)upType];
        zResourceManager.Instance.LoadSync(
            assetPath,
            delegate(UnityEngine.Object asset)
            {
                GameObject ui = Instantiate(asset) as GameObject;
                // Parented without keeping world position, then moved to rc's world position, so
                // startOffset applies on top of that placement.
                ui.transform.SetParent(mCanvas.transform, false);
                ui.transform.position = rc.transform.position;
                ui.transform.localScale = Vector3.one * scale;
                var trRect = ui.GetComponent<RectTransform>();
                trRect.anchoredPosition = trRect.anchoredPosition + startOffset;
                Text uiText = ui.GetComponent<Text>();
                uiText.text = txt;
                Sequence s = DOTween.Sequence();
                s.Append(trRect.DOAnchorPosY(trRect.anchoredPosition.y + UpDist, duration));
                s.Insert(0.75f * duration, uiText.DOFade(0f, 0.25f * duration));
                s.onComplete = delegate()
                               {
                                   zUtils.DestroyGameObject(ui);
                               };
            });
    }

    public void AddHUDShownCallback(System.Action cb)
    {
        
    }

    public void ShowHUD()
    {
        Instance().ShowUI("ui/prefabs/ui_mainmenu_hud");
    }

    /// <summary>
    /// Skips entries whose Unity object was already destroyed, but the list is still cleared
    /// afterwards. As in CloseUI, closing the popup queue's head moves the queue on.
    /// </summary>
    public void CleanUp()
    {
        // Each live panel gets OnShow(false) and OnDestroyed, is destroyed and its path's resource
        // released; unlike CloseUI, InvokeFinishCallback is not called.
        foreach (var ui in m_ShowUIList)
        {
            if (ui.Equals(null)) continue; // 销毁车辆，车辆进出战斗界面，都会导致头像panel的Equal null
            ui.OnShow(false);
            ui.OnDestroyed();
            zUtils.DestroyGameObject(ui.gameObject);
            zResourceManager.Instance.ReleaseResource(ui.GetPath());
            if (m_uiPopQueue.Count > 0 && m_uiPopQueue[0].path == ui.GetPath())
                m_uiPopQueue.RemoveAt(0);
        }
        m_ShowUIList.Clear();
        // Runs the new head's callback when removing a closed head left another entry waiting.
        PopUIWaitQueue();
    }

    // close
    public void CloseUI(string path)
    {
        foreach (var ui in this.m_ShowUIList)
        {
            string path_ui = ui.GetPath();
            if (ui.GetPath().Equals(path))
            {
                ui.OnShow(false);
                ui.OnDestroyed();
                // The loop breaks right after this removal; continuing to iterate over the
                // modified list would throw.
                m_ShowUIList.Remove(ui);
                ui.InvokeFinishCallback();
                zUtils.DestroyGameObject(ui.gameObject);
                zResourceManager.Instance.ReleaseResource(ui.GetPath());

                // When the closed panel was the queue's head, the head leaves and the next waiting
                // entry, if any, gets its callback.
                if (m_uiPopQueue.Count > 0 && m_uiPopQueue[0].path == path_ui)
                {
                    m_uiPopQueue.RemoveAt(0);
                    if (m_uiPopQueue.Count > 0)
                    {
                        PopUIWaitQueue();
                    }
                }
                break;
            }
        }
    }


    /// <summary>
    /// Runs after each new tip. When the newest tip sits closer below the previous one than its own
    /// height plus 5, every older tip is pushed up by that amount. Example: height 40 gives
    /// minDeltaY 45; two tips both at y 0 give dist 0, so all but the newest move to y 45 and the
    /// newest stays at its spawn point.
    /// </summary>
    private void AdjustPos()
    {
        if (m_WaitingFlashTip.Count <= 1) return;
        var info1 = m_WaitingFlashTip[m_WaitingFlashTip.Count - 1];
        var info2 = m_WaitingFlashTip[m_WaitingFlashTip.Count - 2];
        if (info1.ui_flashtip == null || info2.ui_flashtip == null) return;

        RectTransform rcFlashTip1 = info1.ui_flashtip.GetComponent<RectTransform>();
        RectTransform rcFlashTip2 = info2.ui_flashtip.GetComponent<RectTransform>();
        float dist = rcFlashTip2.anchoredPosition.y - rcFlashTip1.anchoredPosition.y;

        float minDeltaY = rcFlashTip1.sizeDelta.y + 5.0f;
        if (dist >= minDeltaY) return;

        for (int i = 0; i < m_WaitingFlashTip.Count - 1; ++i)
        {
            var info = m_WaitingFlashTip[i];
            RectTransform rcFlashTip = info.ui_flashtip.GetComponent<RectTransform>();
            rcFlashTip.anchoredPosition += Vector2.up * minDeltaY;
        }
    }

    /// <summary>
    /// Creates a tip from the shared prefab with s in its Text child, starting at zero age and zero
    /// vertical speed, then restacks; motion and removal happen in _TickFlashTip.
    /// </summary>
    public void FlashTip(string s)
    {
        zResourceManager.Instance.LoadSync(
            "ui/prefabs/ui_flashtip",
            delegate(UnityEngine.Object o)
            {
                GameObject uiObj = Instantiate(o, mCanvas.transform, false) as GameObject;  // 既可用于排除克隆，也可用于先实例化再加入父节点
                RectTransform rcFlashTip = uiObj.GetComponent<RectTransform>();

                Text t = uiObj.transform.Find("Text").GetComponent<Text>();
                t.text = s;

                FlashTipData info = new FlashTipData();
                info.ui_flashtip = uiObj;
                info.elapsedTime = 0;
                info.speedY = 0;
                m_WaitingFlashTip.Add(info);
                AdjustPos();

            });
    }

    void OnGUI()
    {
    }

    public void SetButtonInteractable(Button btn, bool bInter)
    {
        // Only the material changes, gray for false and default for true; Button.interactable is
        // left as it is.
        zUtils.SetGraphicMaterial(btn.transform, bInter ? null : mGrayMat, true);
    }

    public void SetGraphicGray(Transform root, bool bGray)
    {
        zUtils.SetGraphicMaterial(root, bGray ? mGrayMat : null, true);
    }

    public void MsgBox(MsgBoxLoadedCallback cb)
    {
        string assetPath = "ui/prefabs/ui_msgbox";
        this.ShowUIEx(assetPath, delegate(ui_base ui)
                                 {
                                     if (cb != null) cb(ui as ui_msgbox);
                                 });
    }

    /// <summary>
    /// Adds a fresh AudioSource on each call so overlapping calls each play their own clip, and
    /// removes it after the clip's length. Volume scales the table percentage by the user setting:
    /// table 80 with setting 0.5 gives 0.4. spatialBlend 0 plays it as 2D.
    /// </summary>
    public void UISound(int sfxId)
    {
        AudioSource audioSrc = this.gameObject.AddComponent<AudioSource>();
        var sinfo = zData.GetSoundInfo(sfxId);
        AudioClip clip = Resources.Load<AudioClip>("sound/" + sinfo.res);
        audioSrc.clip = clip;
        audioSrc.loop = false;
        audioSrc.volume = (sinfo.volume / 100f) * zUserData.Instance.setting_sfx;
        audioSrc.spatialBlend = 0;
        audioSrc.Play();
        zTimer.Instance.RunDelayTask(clip.length, delegate()
                                                  {
                                                      Destroy(audioSrc);
                                                  });
    }

    public bool IsShow(string uiPath)
    {
        foreach (var ui in m_ShowUIList)
        {
            if (ui.GetPath() == uiPath)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Any open panel other than the HUD and task tip counts as a popup.
    /// </summary>
    public bool IsAnyPopUIShow()
    {
        foreach (var ui in m_ShowUIList)
        {
            // 历史遗留
            if (ui.GetType() != typeof(ui_mainmenu_hud) && ui.GetType() != typeof(ui_tasktip))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first open panel with this path, or null.
    /// </summary>
    public ui_base GetUI(string uiPath)
    {
        foreach (var ui in m_ShowUIList)
        {
            if (ui.GetPath() == uiPath)
            {
                return ui;
            }
        }

        return null;
    }

    /// <summary>
    /// Starts the effect at trans1's position plus offset1 and tweens its world position to
    /// trans2's position plus offset2. Both positions are read once, when the asset arrives, so
    /// later movement of trans2 is not followed. zLifeCircle gets duration plus stayTime, for
    /// example 1 + 2 = 3 with the default stay.
    /// </summary>
    public void FlyGfxP2P(Transform trans1, Vector3 offset1, Transform trans2, Vector3 offset2, float duration,
        float stayTime = 2.0f)
    {
        zResourceManager.Instance.LoadSync(
            zConfig.path_fx_ui_daoju_shengji_fly,
            delegate (UnityEngine.Object o)
            {
                RectTransform rectSrc = trans1.gameObject.GetComponent<RectTransform>();
                RectTransform rectDst = trans2.gameObject.GetComponent<RectTransform>();

                GameObject uiObj = Instantiate(o) as GameObject;
                uiObj.transform.SetParent(mCanvas.transform, false);
                uiObj.transform.position = rectSrc.gameObject.transform.position + offset1;

                // 曲线在3D空间中进行，用 Routine<async>.Goto实现没这个顺滑

                uiObj.transform.DOMove(rectDst.transform.position + offset2, duration);

                zLifeCircle lc = uiObj.AddComponent<zLifeCircle>();
                lc.BeginLifeCircle(duration + stayTime);
            });
    }

    string hud_hud_part_root = "ui_mainmenu_hud/Widget/CT/InfoPanel_Total";
    public Transform GetHUDPart(string type)
    {
        // Tag部分要印到HUD上
        string path = hud_hud_part_root + "/" + type;
        return FindControl(path);
    }

    // gainPanel
    public void PlayFullScreenFxGainMoney()
    {
        Transform trans = mCanvas.transform.Find("FullScreenFx1");
        if (trans)
        {
            // Switching off then on restarts the effect even when it is already active; UI sound
            // id 3006 plays with it, and the effect is switched off 5.5 s later.
            trans.gameObject.SetActive(false);
            trans.gameObject.SetActive(true);

            Instance().UISound(3006);

            zTimer.Instance.RunDelayTask(5.5f, delegate()
                                               {
                                                   // The delayed task can outlive this manager, so a
                                                   // missing canvas or effect simply ends it.
                                                   if (mCanvas == null) return;
                                                   Transform trans2 = mCanvas.transform.Find("FullScreenFx1");
                                                   if (trans2 != null)
                                                   {
                                                       trans2.gameObject.SetActive(false);
                                                   }
                                               });
        }
    }

    /// <summary>
    /// Adds # only when colorHex has none: ff0000 gives &lt;color=#ff0000&gt;s&lt;/color&gt;, and
    /// #ff0000 is used unchanged. Contains checks the whole string, not just its start.
    /// </summary>
    public static string ColorText(string s, string colorHex)
    {
        if (colorHex.Contains("#"))
        {
            return string.Format("<color={0}>{1}</color>", colorHex, s);
        }
        else
        {
            return string.Format("<color=#{0}>{1}</color>", colorHex, s);
        }
    }

    /// <summary>
    /// Reads the body part level, then shows one tip at the level cap and another when host_exp is
    /// below nextLevelExp. Otherwise it opens the level-up reward panel with the coins computed for
    /// that level.
    /// </summary>
    public static void CommonBodyLevelUpRoutine()
    {
        int bodyLv = zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BODY];
        long curLevelExp;
        long nextLevelExp;

        // When GetExpToNext returns true the player is at the level cap; otherwise nextLevelExp is the
        // experience needed for the next level.
        if (zUserData.Instance.GetExpToNext(bodyLv, out curLevelExp, out nextLevelExp))
        {
            zUIMan.Instance().FlashTip(zData.GetString(7));
        }
        else
        {
            if (zUserData.Instance.host_exp < nextLevelExp)
            {
                zUIMan.Instance().FlashTip(zData.GetString(10));
            }
            else
            {
                zUIMan.Instance().ShowUIEx("ui/prefabs/ui_levelup_reward",
                    delegate (ui_base ui)
                    {
                        long gainMoneyAmount;
                        zUserData.Instance.GetLevelToLevelGainCoin(bodyLv, out gainMoneyAmount);
                        (ui as ui_levelup_reward).SetLevelUpMoney(gainMoneyAmount);
                    });
            }
        }
    }

    /// <summary>
    /// Restarts the button's Fx child by toggling it, then hides it after waitDuration; the delayed
    /// null check covers a button destroyed meanwhile. Without an Fx child nothing happens.
    /// </summary>
    public static void PlayBtnFx(Transform btnTrans, float waitDuration = 1.0f)
    {
        Transform trans = btnTrans.Find("Fx");
        if (trans != null)
        {
            trans.gameObject.SetActive(false);
            trans.gameObject.SetActive(true);

            zTimer.Instance.RunDelayTask(waitDuration, delegate()
                {
                    if (btnTrans != null)
                    {
                        Transform trans2 = btnTrans.Find("Fx");
                        if (trans2 != null)
                        {
                            trans2.gameObject.SetActive(false);
                        }
                    }
                });
        }
    }

    /// <summary>
    /// Fills root's children from templ, reusing existing children before creating new ones.
    /// </summary>
    public class ViewList
    {
        public Transform root;
        public GameObject templ;

        int validCount = 0;

        /// <summary>
        /// Children 0..n-1 are shown and passed to cb with their index; children beyond n are
        /// hidden, not destroyed. Example: with 3 children, n 5 reuses 0-2 and instantiates 3 and
        /// 4; a later n 1 shows child 0 and hides 1-4.
        /// </summary>
        public void SetItemCount(int n, SetItemDetailCallback cb)
        {
            validCount = n;

            int total = root.childCount;
            for (int i = 0, count = Mathf.Max(total, n); i < count; ++i)
            {
                if (i < total)
                {
                    GameObject item = root.GetChild(i).gameObject;
                    if (i < n)
                    {
                        item.SetActive(true);
                        cb(item, i);
                    }
                    else
                    {
                        item.SetActive(false);
                    }
                }
                else
                {
                    // New items are appended from templ, so index i always matches child order.
                    var item = UnityEngine.Object.Instantiate(templ);
                    item.transform.SetParent(root, false);
                    item.SetActive(true);
                    cb(item, i);
                }
            }
        }
    }
}
