/*
 * Shows a sliding panel with two tabs, a farm overview and an achievement list. Each tab is a
 * PageBase subclass that rebuilds its rows from zUserData whenever it is refreshed. OnCreate wires
 * the close buttons, the tab toggles and three zEventManager handlers, builds both pages over
 * their subpanel roots and slides the Widget in from below; closing is refused until that slide-in
 * completes. Choosing a tab runs SelectPage, which shows one subpanel, switches the pages and
 * records the current index that RefreshUI and the event handlers use. Both pages reuse the
 * Content children as a row pool, and DestroyPanel slides the Widget out before handing closing to
 * the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class ui_achievement : ui_base
{
    /// <summary>
    /// Set in Awake to the newest panel; the overview rows' Goto handler uses it to queue the farm
    /// change and close the panel.
    /// </summary>
    public static ui_achievement Instance = null;
    public enum UI_ACHIEVEMENT_STATE { OVERVIEW, ACHIEVEMENT }
    /// <summary>
    /// Contract for a tab page: InitUI must run first to give it its root, SwitchOn(true) refreshes
    /// it, and switching off does nothing by default.
    /// </summary>
    public abstract class PageBase
    {
        protected Transform ui_root;
        public virtual void InitUI(Transform root)
        {
            ui_root = root;
        }

        public virtual void SwitchOn(bool bOn)
        {
            if (bOn) RefreshUI();
        }

        /// <summary>
        /// Both implementations here return at once when the root is missing or inactive in the
        /// hierarchy, so a hidden page is not rebuilt.
        /// </summary>
        public abstract void RefreshUI();

        public virtual void Release() { }
    }

    /// <summary>
    /// Collects the zEventManager handlers added in OnCreate; OnDestroyed disposes it before
    /// releasing the pages.
    /// </summary>
    private zUtils.zCleaner mCleaner = new zUtils.zCleaner();

    #region PageViews
    /// <summary>
    /// Overview tab: one row per farm with name, icon, lock state, stats and a Goto button, plus a
    /// bar showing how many farms are unlocked.
    /// </summary>
    public class subView_Overview : PageBase
    {
        List<int> m_farmIds = new List<int>();
        int m_unlockedNum;

        /// <summary>
        /// Farm IDs are 1-based: with fix_farm_count 4 the list becomes 1, 2, 3, 4. The unlocked
        /// count here reads GetFarmData(id).unlocked, while each row's lock state comes from
        /// IsFarmUnlocked.
        /// </summary>
        void PrepareData()
        {
            m_unlockedNum = 0;
            m_farmIds.Clear();

            for (int nFarm = 0; nFarm < zConfig.fix_farm_count; ++nFarm)
            {
                int nFarmID = nFarm + 1;

                if (zUserData.Instance.GetFarmData(nFarmID).unlocked > 0) m_unlockedNum++;

                m_farmIds.Add(nFarmID);
            }
        }


        public override void InitUI(Transform root) {
            base.InitUI(root);
        }
        public override void RefreshUI()
        {
            if (this.ui_root == null || !this.ui_root.gameObject.activeInHierarchy)
                return;

            PrepareData();

            // Content must hold at least one child, since missing rows are cloned from child 0.
            // With 3 children and 5 farms two clones are appended; with 7 children and 5 farms
            // children 5 and 6 are hidden.
            Transform content = ui_root.Find("Widget/Scroll View/Viewport/Content");
            int nItemCount = content.childCount;

            if (nItemCount > m_farmIds.Count)
            {
                for (int nItem = m_farmIds.Count; nItem < nItemCount; ++nItem)
                {
                    content.GetChild(nItem).gameObject.SetActive(false);
                }
            }
            else
            {
                for (int nItem = nItemCount; nItem < m_farmIds.Count; ++nItem)
                {
                    GameObject.Instantiate(content.GetChild(0).gameObject, content, false);
                }
            }

            // After the pool step the child count is never below the farm count, so this bound
            // equals m_farmIds.Count.
            int nLastItemCount = Mathf.Min(content.childCount, m_farmIds.Count);
            for (int nItem = 0; nItem < nLastItemCount; ++nItem)
            {
                int nFarmID = m_farmIds[nItem];
                Transform itemRoot = content.GetChild(nItem);
                // Reactivated on every pass so a row hidden by an earlier refresh can be reused.
                itemRoot.gameObject.SetActive(true);

                bool bUnlocked = zUserData.Instance.IsFarmUnlocked(nFarmID);
                Transform info = itemRoot.transform.Find("Info");
                Transform tfLock = itemRoot.transform.Find("Lock");
                Transform tfHostReaperImg = itemRoot.transform.Find("RawImg_HostReaper");

                info.gameObject.SetActive(bUnlocked);
                tfLock.gameObject.SetActive(!bUnlocked);
                // Locked rows show the Lock node and are grayed as a whole; unlocked rows show
                // Info instead.
                zUIMan.Instance().SetGraphicGray(itemRoot.transform, !bUnlocked);
                // The host reaper marker appears only on the row whose farm ID equals
                // host_reaper_in_farmId.
                tfHostReaperImg.gameObject.SetActive((nFarmID == zUserData.Instance.host_reaper_in_farmId));

                itemRoot.Find("Txt_FarmName").GetComponent<Text>().text = zUserData.Instance.GetFarmName(nFarmID);
                // Icons are indexed by farm ID minus one, so path_overview_icon needs at least
                // fix_farm_count entries.
                string resPath = zConfig.path_overview_icon[nFarmID - 1];
                zResourceManager.Instance.LoadSync(resPath, (o) => {
                    itemRoot.Find("RawImg_Icon").GetComponent<RawImage>().texture = o as Texture;
                });

                if (bUnlocked)
                {
                    // Rows are reused between refreshes, so the old listener is removed first;
                    // otherwise each refresh would add another handler and one click would run
                    // several.
                    itemRoot.transform.Find("Info/Btn_Goto").GetComponent<Button>().onClick.RemoveAllListeners();
                    itemRoot.transform.Find("Info/Btn_Goto").GetComponent<Button>().onClick.AddListener(delegate {
                        // Picking the farm already being played only plays a sound and flashes
                        // string 616; the panel stays open.
                        if (zGameLogic.Instance().GetCurFarmID() == nFarmID)
                        {
                            zUIMan.Instance().UISound(3008);
                            zUIMan.Instance().FlashTip(zData.GetString(616));
                            return;
                        }

                        // The stage change is queued on the panel's finish callbacks rather than
                        // run here, and the panel is then asked to close;
                        // ui_base.InvokeFinishCallback runs queued callbacks once and clears them.
                        ui_achievement.Instance.AddFinishCallback(delegate {
                            zGameLogic.Instance().ChangeGameStage(zGameLogic.GAME_WORLD_STATE.FARM_REAPING, nFarmID);
                        });

                        ui_achievement.Instance.DestroyPanel();
                    });

                    string tips_1 = "";
                    string tips_2 = "";

                    // Farm name string IDs start at 1101, so farm 3 uses 1101 + 2 = 1103.
                    string farmName = zData.GetString(1101 + (nFarmID - 1));
                    zUserData.Instance.GetPackagePriceAndLvUpCost(nFarmID, out var packagePrice, out var lvUpCost);
                    float gainSpeed = zUserData.Instance.Display_GetFarmGainSpeed(nFarmID);
                    float reapSpeed = zUserData.Instance.Display_GetFarmReapSpeed(nFarmID);
                    float transSpeed = zUserData.Instance.Display_GetFarmTransportSpeed(nFarmID);

                    tips_1 += string.Format(zData.GetString(612), farmName) + "\n";
                    tips_1 += string.Format(zData.GetString(613), zUtils.FormatMoney(lvUpCost)) + "\n";

                    // gainSpeed is cast to long before formatting, dropping its fraction (12.7
                    // shows as 12), and the line is wrapped in a rich-text color tag.
                    string tips_gainSpeed = string.Format("<color=#2f950b>{0}</color>", string.Format(zData.GetString(401), zUtils.FormatMoney((long)gainSpeed)));
                    tips_1 += tips_gainSpeed + "\n";
                    tips_1 += string.Format(zData.GetString(402), zUtils.FormatFloat(reapSpeed, 2)) + "\n";
                    tips_1 += string.Format(zData.GetString(403), zUtils.FormatFloat(transSpeed, 2));

                    // A warning appears only when one speed is at least 1.5 times the other: reap
                    // 3 and transport 2 gives 3 >= 3, so string 614; reap 2 and transport 3 gives
                    // 615; reap 2.5 and transport 2 gives neither and tips_2 stays empty.
                    if (reapSpeed >= transSpeed * 1.5f)
                    {
                        tips_2 = zData.GetString(614);
                    }
                    else if (transSpeed >= reapSpeed * 1.5f)
                    {
                        tips_2 = zData.GetString(615);
                    }

                    itemRoot.Find("Info/Txt_Content").GetComponent<Text>().text = tips_1;
                    // An empty tips_2 hides the warning icon, so the text set below is not
                    // visible.
                    itemRoot.Find("Info/RawImg_Warn").gameObject.SetActive(tips_2.Length > 0);
                    itemRoot.Find("Info/RawImg_Warn/Text").GetComponent<Text>().text = tips_2;
                }
                else
                {
                    // Only the out value, the level that unlocks this farm, is used; the bool
                    // result is ignored.
                    zUserData.Instance.IsFarmUnlocked_ConditionLv(nFarmID, out var nCondLevel);

                    // The body's host_part_level is compared with the unlock level; once it is
                    // reached the lock shows string 2001 instead of the level needed.
                    if (zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BODY] >= nCondLevel)
                    {
                        tfLock.Find("Text").GetComponent<Text>().text = zData.GetString(2001);
                    }
                    else
                    {
                        tfLock.Find("Text").GetComponent<Text>().text = string.Format(zData.GetString(2000), nCondLevel);
                    }
                }
            }

            // Text shows unlocked over total, such as 2/5.
            ui_root.Find("Widget/Progress/Slider/Txt_Slider").GetComponent<Text>().text = string.Format("{0}/{1}", m_unlockedNum, zConfig.fix_farm_count);
            // The float cast avoids integer division: 2 of 5 gives 0.4 rather than 0.
            ui_root.Find("Widget/Progress/Slider").GetComponent<Slider>().value = (float)m_unlockedNum / zConfig.fix_farm_count;
        }
    }

    public class AchievementItemSetter
    {
    }

    /// <summary>
    /// One shared comparer instance is reused by every achievement refresh.
    /// </summary>
    private static AchieveSortCompare mSorter = new AchieveSortCompare();
    /// <summary>
    /// Each key decides only when the two items differ on it, so claimable status outweighs
    /// finished status, which outweighs mType. For x claimable and y not, -1 puts x first whatever
    /// their types.
    /// </summary>
    private class AchieveSortCompare : IComparer<zUserData.AchievementData>
    {
        public int Compare(zUserData.AchievementData x, zUserData.AchievementData y)
        {
            // 1.能领奖的在前面
            bool bCanFinish_X = x.CanFinishAndGetReward();
            bool bCanFinish_Y = y.CanFinishAndGetReward();
            if (bCanFinish_X != bCanFinish_Y)
            {
                if (bCanFinish_X) return -1;
                return 1;
            }

            // 2.未完成的排在已完成的之上
            bool bFinished_X = x.IsFinished();
            bool bFinished_Y = y.IsFinished();
            if (bFinished_X != bFinished_Y)
            {
                if (bFinished_X) return 1;
                return -1;
            }

            // 3.按照成就种类从小到大排列
            if (x.mType != y.mType)
            {
                if (x.mType >= y.mType) return 1;
                return -1;
            }

            // Same claimable state, finished state and mType; List.Sort gives such ties no fixed
            // order.
            return 0;
        }
    }

    /// <summary>
    /// Achievement tab: one row per entry of the user's achievement map, sorted with mSorter, plus
    /// a three-mark gift bar fed by the rows' gift counts.
    /// </summary>
    public class subView_Achievement : PageBase
    {
        /// <summary>
        /// Rebuilt from the map on every refresh; row i always shows AchievementList[i].
        /// </summary>
        List<zUserData.AchievementData> AchievementList = new List<zUserData.AchievementData>();

        public override void InitUI(Transform root)
        {
            base.InitUI(root);
        }

        public override void RefreshUI()
        {
            if (this.ui_root == null || !this.ui_root.gameObject.activeInHierarchy)
                return;

            // Map values are copied into the list because a Dictionary has no order to sort; the
            // copy is sorted instead.
            Dictionary<zUserData.ACHIEVMENT_TYPE, zUserData.AchievementData> achiMap = zUserData.Instance.GetAchievementMap();
            AchievementList.Clear();
            foreach (zUserData.AchievementData item in achiMap.Values)
            {
                AchievementList.Add(item);
            }

            // 排序
            AchievementList.Sort(mSorter);

            // 更新列表    1.数量不够，补上    2.有多余隐藏
            Transform content = ui_root.Find("Widget/Scroll View/Viewport/Content");
            // Content needs at least one child because clones are made from child 0.
            int nItemCount = content.childCount;

            if (nItemCount > AchievementList.Count)
            {
                for (int nItem = AchievementList.Count; nItem < nItemCount; ++nItem)
                {
                    content.GetChild(nItem).gameObject.SetActive(false);
                }
            }
            else
            {
                for (int nItem = nItemCount; nItem < AchievementList.Count; ++nItem)
                {
                    GameObject.Instantiate(content.GetChild(0).gameObject, content, false);
                }
            }

            // Equals AchievementList.Count once the pool step has run.
            int nLastItemCount = Mathf.Min(content.childCount, AchievementList.Count);
            // Running sums of every row's gift total and gifts earned, used by the top bar after
            // the loop.
            int nTotalGiftNum = 0;
            int nGiftNum = 0;

            for (int nItem = 0; nItem < nLastItemCount; ++nItem)
            {
                zUserData.AchievementData achiData = AchievementList[nItem];
                Transform itemRoot = content.GetChild(nItem);

                Button btnReward = itemRoot.transform.Find("RewardInfo/Btn_Reward").GetComponent<Button>();
                // Removed before adding because rows are reused and would otherwise stack handlers
                // from earlier refreshes.
                btnReward.onClick.RemoveAllListeners();
                // achiData is declared inside the loop body, so each row's handler keeps its own
                // entry. The handler doesn't redraw the list; redrawing comes from the event
                // handlers registered in OnCreate.
                btnReward.onClick.AddListener(delegate {

                    zUIMan.Instance().UISound(3005);
                    if (zUserData.Instance.DoFinishAchievement(achiData.mType, out var nCoinAdd, out var nDiamondAdd))
                    {
                        if (nCoinAdd > 0)
                        {
                            // Coin gain floats up 65 units left of the button and diamond gain 65
                            // right, each with its duration scaled by a random 0.9 to 1.1.
                            zUIMan.Instance().PlayFloatUpText(btnReward.GetComponent<RectTransform>(), new Vector2(-65, 0), "+" + zUtils.FormatMoney(nCoinAdd), f_up_dist, f_up_duration * UnityEngine.Random.Range(0.9f, 1.1f), zUIMan.UP_TYPE.UP_NORMAL);
                        }

                        if (nDiamondAdd > 0)
                        {
                            zUIMan.Instance().PlayFloatUpText(btnReward.GetComponent<RectTransform>(), new Vector2(65, 0), "+" + zUtils.FormatMoney(nDiamondAdd), f_up_dist, f_up_duration * UnityEngine.Random.Range(0.9f, 1.1f), zUIMan.UP_TYPE.UP_DIAMOND);
                        }
                    }
                });

                // Shown before its contents are filled, so a row hidden by an earlier refresh
                // comes back.
                itemRoot.gameObject.SetActive(true);
                float iconScale = 1;
                // GetIconPath also gives the icon's scale, which the load callback applies
                // together with the texture.
                string iconPath = achiData.GetIconPath(out iconScale);
                zResourceManager.Instance.LoadSync(iconPath, (o) =>
                {
                    RawImage rawImg = itemRoot.Find("RawImg_Icon").GetComponent<RawImage>();
                    RectTransform rawTransform = rawImg.GetComponent<RectTransform>();
                    rawImg.texture = o as Texture;
                    rawTransform.localScale = Vector3.one * iconScale;
                });

                itemRoot.Find("Txt_Name").GetComponent<Text>().text = achiData.GetName();
                itemRoot.Find("Txt_Desc").GetComponent<Text>().text = achiData.GetExplain();

                int nCurProgress;
                int nTotalProgress;
                int nCurCount;
                int nCurRew;
                int nCurRewTotal;
                int nCurGift;
                int nCurGiftTotal;
                achiData.GetProgress(out nCurProgress, out nTotalProgress, out nCurCount, out nCurRew, out nCurRewTotal, out nCurGift, out nCurGiftTotal);
                // UNLOCK_FARM rows show count over nTotalProgress; others show count over
                // nCurRewTotal, the same target used by their bar and reward button.
                itemRoot.Find("Txt_Num").GetComponent<Text>().text = string.Format("{0}/{1}", nCurCount, achiData.mType == zUserData.ACHIEVMENT_TYPE.UNLOCK_FARM ? nTotalProgress : nCurRewTotal);
                nTotalGiftNum += nCurGiftTotal;
                nGiftNum += nCurGift;

                // Three star slots; the first nCurGift get a lit star, so nCurGift 2 lights stars
                // 1 and 2 and leaves 3 gray.
                for (int nStar = 0; nStar < 3; ++nStar)
                {
                    itemRoot.Find("RawImage_StarGray" + (nStar + 1)).Find("RawImage_Star").gameObject.SetActive(nStar < nCurGift);
                }

                // A finished row hides its reward controls, shows the Finished mark and forces the
                // bar full whatever its counts are.
                if (achiData.IsFinished())
                {
                    itemRoot.Find("RewardInfo").gameObject.SetActive(false);
                    itemRoot.Find("Finished").gameObject.SetActive(true);
                    itemRoot.Find("Slider").GetComponent<Slider>().value = 1;
                }
                else
                {
                    itemRoot.Find("RewardInfo").gameObject.SetActive(true);
                    itemRoot.Find("Finished").gameObject.SetActive(false);

                    if (achiData.mType == zUserData.ACHIEVMENT_TYPE.UNLOCK_FARM)
                    {
                        itemRoot.Find("Slider").GetComponent<Slider>().value = (float)nCurCount / (float)nTotalProgress;
                    }
                    else
                    {
                        // 进度条
                        itemRoot.Find("Slider").GetComponent<Slider>().value = (float)nCurCount / (float)nCurRewTotal;
                    }

                    // The reward button is clickable only once nCurCount reaches nCurRewTotal: 7
                    // of 10 stays disabled, 10 of 10 enables it.
                    zUIMan.Instance().SetButtonInteractable(btnReward, nCurCount >= nCurRewTotal);

                    achiData.GetCurReward(out var nCurCoin, out var nCurDiamond);
                }
            }

            // Gifts earned over all gift totals across the shown rows, so 4 of 9 gives about 0.44.
            ui_root.Find("Widget/Progress/Slider").GetComponent<Slider>().value = (float)nGiftNum / (float)nTotalGiftNum;
            Transform tfProgress = ui_root.Find("Widget/Progress/Slider");

            // Integer division splits the total into three marks: a total of 10 gives 3, so marks
            // unlock at 3, 6 and 9 gifts.
            int nEachGiftCount = nTotalGiftNum / 3;

            for (int nGift = 0; nGift < 3; ++nGift)
            {
                int nGiftAsCount = nGift + 1;
                Transform tfImgMark = tfProgress.Find("Mark/RawImg_Mark" + nGiftAsCount);

                // Mark k needs k times nEachGiftCount gifts; with 5 gifts and a step of 3 only
                // mark 1 is reached.
                bool bEnough = nGiftNum >= nGiftAsCount * nEachGiftCount;
                zUIMan.Instance().SetGraphicGray(tfImgMark, !bEnough);

                Button getGiftButton = tfImgMark.Find("Btn_Get").GetComponent<Button>();
                RectTransform btnTransform = getGiftButton.GetComponent<RectTransform>();
                var btnShake = getGiftButton.GetComponent<encourage_button_shake>();
                // The shake component is added on first use and kept; later refreshes only toggle
                // it.
                if (btnShake == null)
                {
                    btnShake = getGiftButton.gameObject.AddComponent<encourage_button_shake>();
                }

                // Only reached marks above the GetGotGift count shake; with 1 claimed, mark 1 is
                // reset upright and still while mark 2 shakes once reached.
                if (!bEnough || zUserData.Instance.GetGotGift() >= nGiftAsCount)
                {
                    btnTransform.localEulerAngles = Vector3.zero;
                    btnShake.enabled = false;
                }
                else
                {
                    btnShake.enabled = true;
                    btnShake.c_duration = 1;
                    btnShake.bShake = false;
                }

                getGiftButton.onClick.RemoveAllListeners();
                getGiftButton.onClick.AddListener(delegate {
                    // bEnough is captured when the row was built, so the click uses the state from
                    // the last refresh rather than a new check.
                    if (bEnough)
                    {
                        // A mark already claimed flashes string 803 and grants nothing.
                        if (zUserData.Instance.GetGotGift() >= nGiftAsCount)
                        {
                            zUIMan.Instance().FlashTip(zData.GetString(803));
                            return;
                        }

                        // DoReceiveGift reports the coin and diamond added; each positive amount
                        // floats up 60 units left or right of the button.
                        if (zUserData.Instance.DoReceiveGift(out var nCoinAdd, out var nDiamondAdd))
                        {
                            if (nCoinAdd > 0)
                            {
                                zUIMan.Instance().PlayFloatUpText(getGiftButton.GetComponent<RectTransform>(), new Vector2(-60, 0), "+" + zUtils.FormatMoney(nCoinAdd), f_up_dist, f_up_duration, zUIMan.UP_TYPE.UP_NORMAL);
                            }

                            if (nDiamondAdd > 0)
                            {
                                zUIMan.Instance().PlayFloatUpText(getGiftButton.GetComponent<RectTransform>(), new Vector2(60, 0), "+" + zUtils.FormatMoney(nDiamondAdd), f_up_dist, f_up_duration, zUIMan.UP_TYPE.UP_DIAMOND);
                            }
                        }
                    }
                    else
                    {
                        // A mark not yet reached flashes string 802.
                        zUIMan.Instance().FlashTip(zData.GetString(802));
                    }
                });
            }
        }
    }
    #endregion

    /// <summary>
    /// Parallel arrays: index i names both the subpanel under Widget/subpanels and its toggle under
    /// Widget/ToggleGroup, and mPageViews[i] is the page built for that pair.
    /// </summary>
    static string[] subpanels = new string[] { "ui_overview","ui_achievement"};
    static string[] subToggles = new string[] { "Toggle_Overview", "Toggle_Achievement" };

    PageBase[] mPageViews = new PageBase[subToggles.Length];
    /// <summary>
    /// -1 until SelectPage runs; RefreshUI indexes mPageViews with it, so a page must be selected
    /// before it is called.
    /// </summary>
    int mCurSelectPage = -1;

    /// <summary>
    /// False until the slide-in tween completes and again once closing starts, so DestroyPanel
    /// ignores requests while the panel is moving.
    /// </summary>
    bool bCanClose = false;
    const float f_up_duration = 1f;
    const float f_up_dist = 100;
    /// <summary>
    /// Extra offset beyond the Widget height so the panel starts and ends fully below its resting
    /// spot: height 800 moves it to y = -893.
    /// </summary>
    const float l_toggle_hei = 93;

    void Awake() {
        Instance = this;
    }

    public override void OnCreate()
    {
        base.OnCreate();
        // Both the close button and the full-screen backdrop play the same sound and go through
        // the guarded DestroyPanel.
        this.transform.Find("Widget/Btn_Close").GetComponent<Button>().onClick.AddListener(delegate {
            zUIMan.Instance().UISound(3005);
            DestroyPanel();
        });

        this.transform.Find("FullScreenClose").GetComponent<Button>().onClick.AddListener(delegate {
            zUIMan.Instance().UISound(3005);
            DestroyPanel();
        });

        // All three handlers go through mCleaner so OnDestroyed can drop them; the first two
        // redraw the current page and red spot, the third only the red spot.
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.sell_box_on_trans, delegate {
            this.RefreshUI();
        }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.achievement_reward_event, delegate {
            this.RefreshUI();
        }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.achievement_red_spot, delegate
        {
            _RefreshRedSpot();
        }, mCleaner);

        for (int nSub = 0; nSub < subToggles.Length; ++nSub)
        {
            string toggleName = subToggles[nSub];
            // Copied into a loop-local so each toggle's lambda keeps its own index; the for
            // variable is shared across iterations and would read 2 by the time a toggle fires.
            int iSub = nSub;
            this.transform.Find("Widget/ToggleGroup/" + toggleName).GetComponent<Toggle>().onValueChanged.AddListener((bool b) => {
                if(b)
                {
                    zUIMan.Instance().UISound(3005);
                    this.SelectPage(iSub);
                }
            });
        }

        // Page order must match subpanels and subToggles: 0 is the overview, 1 the achievement
        // list.
        mPageViews[0] = new subView_Overview();
        mPageViews[1] = new subView_Achievement();

        for (int i = 0; i < mPageViews.Length; i++)
        {
            mPageViews[i].InitUI(this.transform.Find("Widget/subpanels/" + subpanels[i]));
        }

        // 面板滑入
        RectTransform rt_panel = this.transform.Find("Widget").GetComponent<RectTransform>();
        Vector2 v_pos = rt_panel.anchoredPosition;
        Vector2 v_size = rt_panel.sizeDelta;

        // Starts the Widget below its resting position by its height plus l_toggle_hei and tweens
        // it back over fix_ui_slide_inout; only the completed tween enables closing.
        rt_panel.anchoredPosition = new Vector2(v_pos.x, -v_size.y - l_toggle_hei);
        rt_panel.DOAnchorPos(v_pos, zConfig.fix_ui_slide_inout).onComplete = delegate {
            bCanClose = true;
        };
    }

    /// <summary>
    /// Shows the achievement tab's new marker when CheckAchievementNotify reports something to
    /// notify.
    /// </summary>
    void _RefreshRedSpot() {
        zUserData.Instance.CheckAchievementNotify(out var bShow);
        this.transform.Find("Widget/ToggleGroup/Toggle_Achievement/RawImg_New").gameObject.SetActive(bShow);
    }

    public void SelectToggle(int subpanelIdx)
    {
        // Toggle raises onValueChanged only when its value changes, so switching off first makes
        // the true assignment fire and reach SelectPage even if the toggle was already on.
        this.transform.Find("Widget/ToggleGroup/" + subToggles[subpanelIdx]).GetComponent<Toggle>().isOn = false;
        this.transform.Find("Widget/ToggleGroup/" + subToggles[subpanelIdx]).GetComponent<Toggle>().isOn = true;
    }

    void SelectPage(int subpanelIdx)
    {
        for (int subs = 0; subs < subpanels.Length; subs++)
        {
            this.transform.Find("Widget/subpanels/" + subpanels[subs]).gameObject.SetActive(subpanelIdx == subs);
            // SwitchOn(true) already refreshes the chosen page; the RefreshUI call below refreshes
            // it again and also updates the red spot.
            mPageViews[subs].SwitchOn(subpanelIdx == subs);
        }

        mCurSelectPage = subpanelIdx;
        RefreshUI();
    }
    void RefreshUI()
    {
        _RefreshRedSpot();
        mPageViews[mCurSelectPage].RefreshUI();
    }

    public override void OnDestroyed()
    {
        // Removes the event handlers before the pages are released.
        mCleaner.DisposeCleaner();

        foreach (PageBase page in mPageViews)
        {
            page.Release();
        }

        base.OnDestroyed();
    }

    public override void DestroyPanel()
    {
        if(!bCanClose)
        {
            return;
        }

        // Cleared at once so a second close during the slide-out is ignored; base.DestroyPanel
        // runs only after the Widget reaches the same off-screen spot it slid in from.
        bCanClose = false;
        RectTransform rt_panel = this.transform.Find("Widget").GetComponent<RectTransform>();
        Vector2 v_pos = rt_panel.anchoredPosition;
        Vector2 v_size = rt_panel.sizeDelta;

        rt_panel.DOAnchorPos(new Vector2(v_pos.x, -v_size.y - l_toggle_hei), zConfig.fix_ui_slide_inout).onComplete = delegate {
            base.DestroyPanel();
        };
    }
}
