/*
 * Builds and drives a farm-upgrade panel with four tabbed pages: the package sell price, two
 * transporters and the auto reapers. All pages read the selected farm from the shared static
 * s_cur_farm_id. OnCreate wires the close and tab buttons, creates the page objects and clones a
 * hidden item template into each page. It also builds a scrollable farm picker and slides the
 * widget in. Each page registers game-event handlers on this panel's mCleaner, so OnCreate must
 * run after Awake has set Instance. OnDestroyed disposes those handlers and stops the transporter
 * timers.
 */
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class ui_farm_props : ui_base
{
    /// <summary>
    /// Set by every Awake, so it names the most recently awakened panel; the pages use it to reach
    /// mCleaner.
    /// </summary>
    public static ui_farm_props Instance = null;
    /// <summary>
    /// Sentinel icon path: when passed to SetIcon, the call returns at once and leaves the current
    /// icon as it is.
    /// </summary>
    const string l_ignore = "-ignore-";
    void Awake()
    {
        Instance = this;
    }

    #region view cell render
    /// <summary>
    /// Levels per slider segment; the fill objects are named Fill1 to Fill10, one per segment.
    /// </summary>
    const int common_num_for_one_seg = 10;
    /// <summary>
    /// Index order must match subToggles and the mPageViews entries built in OnCreate, because
    /// SelectPage uses one index for all three.
    /// </summary>
    static string[] subpanels = 
    {
        "ui_box",
        "ui_transporter1",
        "ui_transporter2",
        "ui_auto",
    };
    static string[] subToggles = 
    {
        "Toggle_Box",
        "Toggle_Trans1",
        "Toggle_Trans2",
        "Toggle_Auto",
    };

    /// <summary>
    /// Static, so the selected farm outlives the panel and is shared by every page; farm ids start
    /// at 1, and the code uses farmId - 1 to index config arrays and string ids.
    /// </summary>
    public static int s_cur_farm_id = 1;

    #region page view
    /// <summary>
    /// A page owns one subpanel root. InitUI activates it, SwitchOn(true) refreshes it, and Release
    /// lets a page free resources when the panel is destroyed.
    /// </summary>
    public abstract class PageBase
    {
        protected Transform ui_root;

        public abstract void RefreshUI();

        /// <summary>
        /// Subclasses call this first, because every later Find goes through ui_root.
        /// </summary>
        public virtual void InitUI(Transform root, GameObject itemViewTempl) 
        { 
            ui_root = root;
            ui_root.gameObject.SetActive(true);
        }
        public virtual void SwitchOn(bool bOn)
        {
            // Switching a page off does no work; only the page being shown is redrawn.
            if (bOn)
            {
                RefreshUI();
            }
        }

        public virtual void Release() { }
    }

    /// <summary>
    /// Fills one cloned upgrade row (icon, level, slider, cost button, buff arrow) by looking up
    /// child controls by name under ui_root.
    /// </summary>
    public class CommonItemViewSetter
    {
        protected Transform ui_root;
        public void SetActive(bool b)
        {
            // Rows whose InitUI never ran have no root, so hiding or showing them is skipped.
            if (ui_root == null)
                return;

            ui_root.gameObject.SetActive(b);
        }
        public void InitUI(Transform root, UnityAction btnLevelUpHandler)
        {
            ui_root = root;
            ui_root.gameObject.SetActive(true);
            // Starts with the buy button hidden; UpdateItem reads that button's active state to
            // decide whether the arrow may show.
            ui_root.Find("Btn_Buy").gameObject.SetActive(false);
            ui_root.Find("Txt_Number").GetComponent<Text>().text = "";

            if (btnLevelUpHandler != null)
            {
                // Level-up goes through a LongPress component on the button, so the handler is
                // invoked through that component rather than a plain click listener.
                ui_root.Find("Btn_LevelUp").gameObject.AddComponent<LongPress>().SetInvoke(btnLevelUpHandler);
            }
        }
        public void SetIcon(string pathIcon, bool bNativeSize)
        {
            if (pathIcon.Equals(l_ignore))
                return;

            // strPathIcon caches the last loaded path, so repeated refreshes with the same icon do
            // not reload or release anything.
            if (!strPathIcon.Equals(pathIcon))
            {
                zResourceManager.Instance.LoadSync(pathIcon, (o) =>
                    {
                        RawImage img = ui_root.Find("RawImg_Icon").GetComponent<RawImage>();
                        img.texture = null;

                        // 释放资源
                        zResourceManager.Instance.ReleaseResource(strPathIcon);

                        img.texture = o as Texture;

                        if (bNativeSize)
                            img.SetNativeSize();

                        // The cache is updated inside the load callback, so it only records a path
                        // once its texture has been assigned.
                        strPathIcon = pathIcon;
                    });
            }
        }
       
        /// <summary>
        /// Shows one fill object for segment seg and hides the others. For seg = 2, Fill3 stays and
        /// becomes slider.fillRect. If no Fill(seg+1) exists, for example seg &gt;= 10, all
        /// numbered fills are hidden and it falls back to Fill10, then Fill1, then a plain Fill.
        /// </summary>
        public virtual void RefreshSliderDisplay(int seg)
        {
            Slider slider = ui_root.Find("Slider").GetComponent<Slider>();
            Transform lastFill = null;
            for(int jj = 0; jj < ui_farm_props.common_num_for_one_seg; ++jj)
            {
                Transform tfillRect = slider.transform.Find("Fill Area/Fill"+(jj + 1));
                if(tfillRect != null)
                {
                    if(seg == jj)
                    {
                        lastFill = tfillRect;
                    }
                    else
                    {
                        tfillRect.gameObject.SetActive(false);
                    }
                }
            }
            if(lastFill == null)
            {
                lastFill = slider.transform.Find("Fill Area/Fill10");
            }
            if(lastFill == null)
            {
                lastFill = slider.transform.Find("Fill Area/Fill1");
            }
            if(lastFill == null)
            {
                lastFill = slider.transform.Find("Fill Area/Fill");
            }
            if(lastFill)
            {
                lastFill.gameObject.SetActive(true);
                slider.fillRect = lastFill.GetComponent<RectTransform>();
            }
        }

        /// <summary>
        /// Writes all row texts in one pass. bFull replaces the level text with "MAX" and hides the
        /// level-up button. The button is interactable only while the player's money is at least
        /// costMoney. checkBuffType selects which buff can light the arrow.
        /// </summary>
        public virtual void UpdateItem(string pathIcon, string name, string desc, int level, bool bFull, float prgsRatio, string prgsStr, string num, long costMoney, zUserData.BUFF_TYPE checkBuffType)
        {
            Text desc_txt = ui_root.Find("Txt_Desc").GetComponent<Text>();
            desc_txt.text = desc;

            ui_root.Find("Txt_Level").GetComponent<Text>().text = name;
            string s = "";
            if (bFull)
            {
                s = "MAX";
            }
            else
            {
                s = string.Format(zData.GetString(4), level);
            }
            ui_root.Find("Txt_Level/Image/Txt_Level").GetComponent<Text>().text = s;

            RectTransform rtf = ui_root.Find("Txt_Level").GetComponent<RectTransform>();
            // Re-applies the vertical size of the Txt_Level rect with its current anchors after
            // its text is changed.
            rtf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rtf.rect.size.y);

            ui_root.Find("Slider").GetComponent<Slider>().value = prgsRatio;
            ui_root.Find("Slider/Txt_Slider").GetComponent<Text>().text = prgsStr;

            // Icons are drawn at native size here; callers that need another size pass l_ignore
            // and call SetIcon themselves.
            SetIcon(pathIcon, true);

            ui_root.Find("Btn_LevelUp/RawImg_Icon/Text").GetComponent<Text>().text = zUtils.FormatMoney(costMoney);

            Text txt_number = ui_root.Find("Txt_Num").GetComponent<Text>();
            txt_number.text = num;

            Component obj_lvup = ui_root.Find("Btn_LevelUp");
            obj_lvup.gameObject.SetActive(!bFull);
            Button btn_lvup = obj_lvup.gameObject.GetComponent<Button>();
            zUIMan.Instance().SetButtonInteractable(btn_lvup, zUserData.Instance.money >= costMoney);

            RectTransform SpriteArrow = ui_root.Find("Arrow") as RectTransform;
            // MAX_BUFF means no buff arrow for this row, and a visible buy button means the row is
            // not yet owned. In both cases the arrow is hidden and both texts get the plain
            // colour.
            if (checkBuffType == zUserData.BUFF_TYPE.MAX_BUFF || ui_root.Find("Btn_Buy").gameObject.activeSelf)
            {
                SpriteArrow.gameObject.SetActive(false);
                txt_number.color = new Color(0.5f, 0.33f, 0.26f);
                desc_txt.color = txt_number.color;
            }
            else
            {
                // For ALL_REAPER_SPEEDUP the buff arrow goes next to the description text; for other
                // buffs it goes next to the number text.
                Text destTextRect = (checkBuffType == zUserData.BUFF_TYPE.ALL_REAPER_SPEEDUP) ? desc_txt : txt_number;
                // The arrow shows only while the buff scale is above 1, meaning the buff currently
                // changes the value.
                bool bActive = zUserData.Instance.GetBuff(checkBuffType).GetBuffScale() > 1;
                SpriteArrow.gameObject.SetActive(bActive);
                if (bActive)
                {
                    // Places the arrow at the right end of the chosen text: its x plus the text's
                    // preferred width, minus 10 so it overlaps slightly, at the same y.
                    SpriteArrow.anchoredPosition = new Vector2(destTextRect.rectTransform.anchoredPosition.x + destTextRect.preferredWidth - 10, destTextRect.rectTransform.anchoredPosition.y);
                    destTextRect.color = new Color(0.18f, 0.58f, 0.43f);
                }
                else
                {
                    destTextRect.color = new Color(0.5f, 0.33f, 0.26f);
                }
            }
        }
        /// <summary>
        /// Remembers the last loaded icon path for SetIcon.
        /// </summary>
        private string strPathIcon = "";
    }
    /// <summary>
    /// Adds a buy state to the row: the auto slot shows either the normal upgrade controls or only
    /// a buy button with a price.
    /// </summary>
    public class AutoItemViewSetter : CommonItemViewSetter
    {
        static string[] l_ctrl_names_hide_in_buy = {
            "Txt_Desc", "Txt_Level", "Btn_LevelUp", "Slider", "Txt_Num"
        };
        static string[] l_ctrl_names_show_in_buy = {
            "Btn_Buy"
        };
        void InitUI(Transform root, UnityAction btnLevelUpHandler)
        { }
        /// <summary>
        /// Sets up the shared row, then adds the buy click and an index-based title; string id
        /// 10001 + autoIdx gives slot 0 id 10001, slot 1 id 10002, and so on.
        /// </summary>
        public void InitUI(Transform root, int autoIdx, UnityAction btnLevelUpHandler, UnityAction btnBuyHandler)
        {
            base.InitUI(root, btnLevelUpHandler);
            if (btnBuyHandler != null)
            {
                ui_root.Find("Btn_Buy").GetComponent<Button>().onClick.AddListener(btnBuyHandler);
            }
            Transform tf_number = ui_root.Find("Txt_Number");
            if (tf_number != null)
            {
                tf_number.GetComponent<Text>().text = zData.GetString(10001 + autoIdx);
            }
        }
        /// <summary>
        /// Hides the upgrade controls while buying and shows them otherwise. It only forces the
        /// arrow off in buy state, so when bBuy is false the arrow is left for UpdateItem to
        /// decide.
        /// </summary>
        public void SetBuyState(bool bBuy, bool buyBtnInteractable)
        {
            foreach (string l_ctrl in l_ctrl_names_hide_in_buy)
            {
                ui_root.Find(l_ctrl).gameObject.SetActive(!bBuy);
            }
            Transform tf_buy = ui_root.Find("Btn_Buy");
            tf_buy.gameObject.SetActive(bBuy);

            if (bBuy)
            {
                ui_root.Find("Arrow").gameObject.SetActive(false);

                zUIMan.Instance().SetButtonInteractable(tf_buy.gameObject.GetComponent<Button>(), buyBtnInteractable);
            }
        }

        /// <summary>
        /// Sets the icon's sizeDelta directly, as an alternative to the native sizing done in
        /// UpdateItem.
        /// </summary>
        public void ResizeIcon(Vector2 sizeDelta)
        {
            RectTransform rtfIcon = ui_root.Find("RawImg_Icon").GetComponent<RectTransform>();
            rtfIcon.sizeDelta = sizeDelta;
        }
        public void SetBuyPrice(long price)
        {
            ui_root.Find("Btn_Buy/RawImg_Icon/Text").GetComponent<Text>().text = zUtils.FormatMoney(price);
        }
}
    /// <summary>
    /// Page for the farm's package sell price: one upgrade row plus a header with icon, name,
    /// description, speed text and an encourage button.
    /// </summary>
    public class subView_Box : PageBase
    {
        #region inherited
        public override void InitUI(Transform root, GameObject itemViewTempl)
        {
            // The Btn_PriceUp handler rechecks the encourage unlock and availability on click. It
            // gives a sound and tip when the encourage is locked or unavailable, and otherwise
            // hands the reward to ui_mainmenu_hud.
            base.InitUI(root, itemViewTempl);

            // redPack click 
            ui_root.Find("Widget/AutoPicture/Btn_PriceUp").GetComponent<Button>().onClick.AddListener(delegate()
                {
                    if (!zUserData.Instance.IsEncourageUnlocked())
                    {
                        zUIMan.Instance().UISound(3008);
                        zUIMan.Instance().FlashTip(zData.GetString(660));
                        return;
                    }
                    if (zUserData.Instance.CheckEncourage(zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE))
                    {
                        ui_mainmenu_hud._HandleEncourage(zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE);
                    }
                    else
                    {
                        zUIMan.Instance().UISound(3008);
                        zUIMan.Instance().FlashTip(zData.GetString(618));
                    }
                });

            // init common item
            GameObject itemView = GameObject.Instantiate(itemViewTempl, ui_root.Find("Widget/Items"), false);
            itemView.name = "commonItem";
            // The row's level-up handler acts only when a farm is selected. A failed
            // LevelUpPackage plays the sound and stops before any fly effect, and a success flies
            // an effect from the row's button to the HUD.
            mItem.InitUI(itemView.transform, delegate()
                {
                    int farmId = ui_farm_props.s_cur_farm_id;
                    if (farmId > 0)
                    {
                        if (!zUserData.Instance.LevelUpPackage(ui_farm_props.s_cur_farm_id))
                        {
                            zUIMan.Instance().UISound(3008);
                            return;
                        }

                        OnClickLevelUp(itemView.transform, "ui_mainmenu_hud/Widget/CT/InfoPanel_Total/Img_Bg1", true);
                    }
                });

            // money_changed, transport_levelup_event
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.money_changed, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            // Like the money_changed handler above, these handlers are bound to the panel's
            // mCleaner. Any of these events redraws this page, but RefreshUI returns at once while
            // the page is hidden.
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.transport_levelup_event, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.encourage_changed, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);

            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.package_sell_lv_changed, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
        }

        public override void RefreshUI()
        {
            // Hidden or uninitialised pages skip the work; SelectPage activates a panel before
            // refreshing it, so the shown page passes this check.
            if (ui_root == null)
                return;

            if (!ui_root.gameObject.activeInHierarchy)
                return;

            // farmId - 1 indexes both the config icon array and the string ids, so farm 1 uses
            // name 1101 and description 1201.
            int farmId = ui_farm_props.s_cur_farm_id;
            zUserData.FarmData farmData = zUserData.Instance.GetFarmData(farmId);
            // icon
            string pathIcon = zConfig.path_factory_stuff_jiagongchang[farmId - 1];
            zResourceManager.Instance.LoadSync(pathIcon, (o) =>
                {
                    ui_root.Find("Widget/AutoPicture/RawImg_Icon").GetComponent<RawImage>().texture = o as Texture;
                });
            // name
            ui_root.Find("Widget/AutoPicture/Txt_Name").GetComponent<Text>().text = zData.GetString(1101 + (farmId - 1));
            // desc
            ui_root.Find("Widget/AutoPicture/Txt_Desc").GetComponent<Text>().text = zData.GetString(1201 + (farmId - 1));
            // speed
            long money;
            long cost;
            // Returns whether the sell level is at its maximum. The second out value ('cost')
            // fills both the green speed text and the row's number label, while the first
            // ('money') is what the level-up button shows and compares with the player's balance.
            bool isFullPackageLv = zUserData.Instance.GetPackagePriceAndLvUpCost(farmId, out money, out cost);

            ui_root.Find("Widget/AutoPicture/Txt_Speed").GetComponent<Text>().text = zUIMan.ColorText(string.Format(zData.GetString(101), zUtils.FormatMoney(cost)), "2f950b");
            int segIdx;
            float prgsRatio;
            int maxLv = zUserData.Instance.GetMaxLimit("price" + farmId);
            // The level cap comes from the per-farm limit key "price" + farmId, for example
            // "price2" for farm 2.
            ui_farm_props.handle_prgs(farmData.package_sell_lv, maxLv, common_num_for_one_seg, out prgsRatio, out segIdx);
            mItem.RefreshSliderDisplay(segIdx);

            string prgsStr = string.Format(zData.GetString(4), farmData.package_sell_lv);

            string str_num = zUtils.FormatMoney(cost);

            // The progress label shows segIdx + 1, so the first segment shows as 1. MAX_BUFF keeps
            // the buff arrow hidden on this row.
            mItem.UpdateItem("ui/art/zhujiemian_anniu_tishenghuojia", zData.GetString(102), zData.GetString(103), farmData.package_sell_lv, isFullPackageLv,
                prgsRatio, string.Format(zData.GetString(305), segIdx + 1),
                str_num, money, zUserData.BUFF_TYPE.MAX_BUFF);

            // RedPack
            Transform buyRedPack = ui_root.Find("Widget/AutoPicture/Btn_PriceUp");
            // The encourage button is visible only once encourages are unlocked, and it is
            // clickable only while a DOUBLE_PRICE encourage can be taken.
            if (zUserData.Instance.IsEncourageUnlocked())
            {
                buyRedPack.gameObject.SetActive(true);

                bool canget = zUserData.Instance.CheckEncourage(zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE);
                zUIMan.Instance().SetButtonInteractable(buyRedPack.GetComponent<Button>(), canget);
            }
            else
                buyRedPack.gameObject.SetActive(false);
        }


        #endregion

        /// <summary>
        /// The single upgrade row of this page.
        /// </summary>
        ui_farm_props.CommonItemViewSetter mItem = new ui_farm_props.CommonItemViewSetter();
    }
    /// <summary>
    /// Page for one transporter, chosen by the index passed to the constructor (OnCreate builds
    /// pages for 0 and 1). It shows capacity, load-time and travel-time rows plus a recall button
    /// and countdown while the transporter is in CD.
    /// </summary>
    public class subView_Transporter : PageBase
    {
        int m_TransId;
        CommonItemViewSetter mItemCap = new CommonItemViewSetter();
        CommonItemViewSetter mItemLoad = new CommonItemViewSetter();
        CommonItemViewSetter mItemCD = new CommonItemViewSetter();

        public subView_Transporter(int transIdx)
        {
            m_TransId = transIdx;
        }
        /// <summary>
        /// Id of the repeating countdown task, or 0 when none runs; it is started by RefreshUI and
        /// stopped by Release.
        /// </summary>
        private int tickerTimer;

        /// <summary>
        /// Timer callback: shows the recall button and clock only while the transporter is in CD
        /// with more than 9 seconds left. The clock displays the remaining seconds, for example
        /// 65.0 seconds formatted by zUtils.FormatTime.
        /// </summary>
        void RefreshReadyTime(int t)
        {
            if (ui_root == null)
                return;

            int farmId = ui_farm_props.s_cur_farm_id;
            if (zUserData.Instance.GetTransporterState(farmId, m_TransId) != zUserData.TRANSPORTOR.TRANSPORTER_STATE.CD)
            {
                ui_root.Find("Widget/Btn_Recall").gameObject.SetActive(false);
                ui_root.Find("Widget/Img_Clock").gameObject.SetActive(false);
                return;
            }
            double nextReadyTime = zUserData.Instance.GetTransporterNextReadyTime(farmId, m_TransId);
            double now = zTimeUtil.GetNowUtcTime();
            // With 9 seconds or fewer left, recall is hidden; the click handler in InitUI uses the
            // same threshold.
            if (nextReadyTime - now <= 9)
            {
                ui_root.Find("Widget/Btn_Recall").gameObject.SetActive(false);
                ui_root.Find("Widget/Img_Clock").gameObject.SetActive(false);
                return;
            }

            ui_root.Find("Widget/Btn_Recall").gameObject.SetActive(true);
            ui_root.Find("Widget/Img_Clock").gameObject.SetActive(true);
            ui_root.Find("Widget/Img_Clock/Text").GetComponent<Text>().text = zUtils.FormatTime(Convert.ToSingle(nextReadyTime - now));
        }

        public override void RefreshUI()
        {
            if (ui_root == null)
                return;

            if (null == ui_root.gameObject || !ui_root.gameObject.activeInHierarchy)
                return;

            int farmId = ui_farm_props.s_cur_farm_id;
            zUserData.FarmData farmData = zUserData.Instance.GetFarmData(farmId);

            ui_root.Find("Widget/AutoPicture/Txt_Name").GetComponent<Text>().text = zData.GetString(14);// "运输机";
            ui_root.Find("Widget/AutoPicture/Txt_Desc").GetComponent<Text>().text = zData.GetString(104);// "不需要其他工具，运输次数不限";
            ui_root.Find("Widget/AutoPicture/Txt_Number").GetComponent<Text>().text = zData.GetString(10001 + m_TransId);// "运输机" + (m_TransId + 1);

            float speed = zUserData.Instance.Display_GetTransportSpeed(farmId, m_TransId);
            ui_root.Find("Widget/AutoPicture/Txt_Speed").GetComponent<Text>().text = zUIMan.ColorText(string.Format(zData.GetString(105), zUtils.FormatFloat(speed, 2)), "2f950b");


            // item1
            int segIdx;
            long costMoney;
            // Each row reads its own level from this transporter's entry in farmData.transporters,
            // so m_TransId must be a valid index there.
            int cap_lv = farmData.transporters[m_TransId].cap_lv;
            bool bFullLv = zUserData.Instance.GetTransporterLevelUpCost_Cap(cap_lv, farmId, out costMoney);

            int cap = zUserData.Instance.GetTransporterCap(farmId, m_TransId);
            float prgsRatio;
            int maxLv = zUserData.Instance.GetMaxLimit("cap" + farmId);
            // Capacity has its cap under "cap" + farmId, load time under "loadT" + farmId and
            // travel time under "transT" + farmId.
            ui_farm_props.handle_prgs(cap_lv, maxLv, common_num_for_one_seg, out prgsRatio, out segIdx);
            mItemCap.RefreshSliderDisplay(segIdx);

            mItemCap.UpdateItem("ui/art/icon_zaihuoliang", zData.GetString(201)/*|载货量|*/, zData.GetString(204)/*|提高运输机的载货量|*/,
                cap_lv, bFullLv, prgsRatio, "", cap.ToString() + zData.GetString(21)/*|件|*/,
                costMoney, zUserData.BUFF_TYPE.MAX_BUFF);


            // item2
            int load_lv = farmData.transporters[m_TransId].load_lv;
            // costMoney is reused: each GetTransporterLevelUpCost call overwrites it just before
            // the matching UpdateItem reads it.
            bool bFullLoadLv = zUserData.Instance.GetTransporterLevelUpCost_Load(load_lv, farmId, out costMoney);

            int maxLoadLv = zUserData.Instance.GetMaxLimit("loadT" + farmId);
            ui_farm_props.handle_prgs(load_lv, maxLoadLv, common_num_for_one_seg, out prgsRatio, out segIdx);
            mItemLoad.RefreshSliderDisplay(segIdx);

            float costLoadTime = zUserData.Instance.GetTransporterLoadTime(farmId, m_TransId);
            mItemLoad.UpdateItem("ui/art/icon_banyunshijian", zData.GetString(202)/*|搬运时间|*/, zData.GetString(205)/*|减少运输机的搬运时间|*/,
                load_lv, bFullLoadLv, prgsRatio, "", zUtils.FormatFloat(costLoadTime, 2) + zData.GetString(30)/*|秒|*/,
                costMoney, zUserData.BUFF_TYPE.ALL_TRANSPORTS_LOAD_SPEEDUP);


            // item3
            int cd_lv = farmData.transporters[m_TransId].cd_lv;
            // The travel-time row is the only one tied to ALL_TRANSPORTS_CD_SPEEDUP, so its arrow
            // can light when that buff is active.
            bool bFullCDLv = zUserData.Instance.GetTransporterLevelUpCost_CD(cd_lv, farmId, out costMoney);

            int maxCDLv = zUserData.Instance.GetMaxLimit("transT" + farmId);
            ui_farm_props.handle_prgs(cd_lv, maxCDLv, common_num_for_one_seg, out prgsRatio, out segIdx);
            mItemCD.RefreshSliderDisplay(segIdx);

            float costCDTime = zUserData.Instance.GetTransporterCD(farmId, m_TransId);
            mItemCD.UpdateItem("ui/art/icon_yunshushijian", zData.GetString(203),/*|运输时间|*/ zData.GetString(206),/*|减少运输机的运输时间|*/
                cd_lv, bFullCDLv, prgsRatio, "", zUtils.FormatFloat(costCDTime, 2) + zData.GetString(30)/*|秒|*/,
                costMoney, zUserData.BUFF_TYPE.ALL_TRANSPORTS_CD_SPEEDUP);


            // The countdown is scheduled once per page lifetime, and RefreshReadyTime is called
            // directly so the clock is correct before the first tick.
            if (tickerTimer == 0)
            {
                tickerTimer = zTimer.Instance.RunScheduleTask(1.0f, -1, RefreshReadyTime);
                RefreshReadyTime(tickerTimer);
            }
        }

        public override void InitUI(Transform root, GameObject itemViewTempl) 
        {
            // The recall button shows a tip when 9 seconds or fewer remain. Otherwise it opens a
            // diamond-cost message box, whose confirm callback checks the player's diamonds
            // against the cost before recalling.
            base.InitUI(root, itemViewTempl);

            ui_root.Find("Widget/Btn_Recall").GetComponent<Button>().onClick.AddListener(delegate()
                { 
                    int curFarmId = ui_farm_props.s_cur_farm_id;
                    double nextReadyTime = zUserData.Instance.GetTransporterNextReadyTime(curFarmId, m_TransId);
                    double now = zTimeUtil.GetNowUtcTime();                    
                    if (nextReadyTime - now <= 9)
                    {
                        zUIMan.Instance().FlashTip(zData.GetString(70));
                        return;
                    }

                    zUIMan.Instance().MsgBox(delegate(ui_msgbox msgbox)
                        { 
                            int farmId = ui_farm_props.s_cur_farm_id;
                            // The recall cost is read when the message box is built, and the
                            // confirm callback compares that same value with the diamond balance.
                            long cost = zUserData.Instance.GetTransporterRecallCost(farmId, m_TransId);
                            msgbox.SetCostDiamondParams(zData.GetString(25)/*|运输机|*/, zData.GetString(26)/*|加速召回所需要的钻石不足|*/, cost,
                                delegate() { 
                                    if (zUserData.Instance.diamond < cost)
                                    {
                                        zUIMan.Instance().FlashTip(zData.GetString(27)/*|钻石不足|*/);
                                    }
                                    else
                                    {
                                        // FastRecallTransporter takes the transporter index as a
                                        // byte.
                                        zUserData.Instance.FastRecallTransporter(farmId, (byte)m_TransId);
                                    } 
                                }, 
                                null
                                );
                            zEventManager.Instance.RaiseEvent(zEventManager.ask_cost_diamond, null);

                        });
                });

            // init common item
            for(int jj = 0; jj < 3; ++jj)
            {
                // itemView is declared inside the loop body, so each level-up closure captures its
                // own row rather than the last one.
                GameObject itemView = GameObject.Instantiate(itemViewTempl, ui_root.Find("Widget/Items"), false);
                itemView.name = "commonItem"+(jj+1);
                // Row order fixes the mapping: the first clone becomes capacity, the second load
                // time, the third travel time.
                switch(jj)
                {
                    case 0:
                        mItemCap.InitUI(itemView.transform, delegate()
                            {
                                int farmId = ui_farm_props.s_cur_farm_id;
                                if (!zUserData.Instance.LevelUpTransCap(farmId, m_TransId))
                                {
                                    zUIMan.Instance().UISound(3008);
                                    return;
                                }
                                // A successful upgrade flies two effects, to Img_Bg1 and Img_Bg3;
                                // only the second plays the button effect, so it plays once.
                                OnClickLevelUp(itemView.transform, "ui_mainmenu_hud/Widget/CT/InfoPanel_Total/Img_Bg1", false);
                                OnClickLevelUp(itemView.transform, "ui_mainmenu_hud/Widget/CT/InfoPanel_Total/Img_Bg3", true);
                            });
                        break;
                    case 1:
                        mItemLoad.InitUI(itemView.transform, delegate()
                            {
                                int farmId = ui_farm_props.s_cur_farm_id;
                                if (!zUserData.Instance.LevelUpTransLoadTime(farmId, m_TransId))
                                {
                                    zUIMan.Instance().UISound(3008);
                                    return;
                                }
                                OnClickLevelUp(itemView.transform, "ui_mainmenu_hud/Widget/CT/InfoPanel_Total/Img_Bg1", false);
                                OnClickLevelUp(itemView.transform, "ui_mainmenu_hud/Widget/CT/InfoPanel_Total/Img_Bg3", true);
                            });
                        break;
                    case 2:
                        mItemCD.InitUI(itemView.transform, delegate()
                            {
                                int farmId = ui_farm_props.s_cur_farm_id;
                                if (!zUserData.Instance.LevelUpTransCDTime(farmId, m_TransId))
                                {
                                    zUIMan.Instance().UISound(3008);
                                    return;
                                }
                                OnClickLevelUp(itemView.transform, "ui_mainmenu_hud/Widget/CT/InfoPanel_Total/Img_Bg1", false);
                                OnClickLevelUp(itemView.transform, "ui_mainmenu_hud/Widget/CT/InfoPanel_Total/Img_Bg3", true);
                            });
                        break;
                }                
            }            

            // transport_cd_event, transport_levelup_event
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.transport_cd_event, delegate(zEventManager.zGameEvent e)
            {
                Debug.Log(" === transport_cd_event ===");
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            // Same cleaner binding as the Box page, here covering CD changes, level-ups, sell
            // level, money and encourage changes.
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.transport_levelup_event, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.package_sell_lv_changed, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.money_changed, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.encourage_changed, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            // The page draws itself once right after setup; this only takes effect if the root is
            // active in the hierarchy at this point.
            RefreshUI();
        }

        public override void Release()
        {
            // Stops the countdown task and resets the id, so a later RefreshUI would start a fresh
            // one.
            if (tickerTimer != 0)
            {
                zTimer.Instance.StopScheduleTask(tickerTimer);
                tickerTimer = 0;
            }
        }
    }
    /// <summary>
    /// Page listing auto-reaper slots up to zConfig.max_auto_reaper_count. Each slot is either
    /// upgradable (owned) or in buy state, and the header shows the summed speed of owned slots.
    /// </summary>
    public class subView_Autos : PageBase
    {
        public class viewOneAutoSetter 
        {
            /// <summary>
            /// Holds a slot index only; the page itself drives the views through mAutoViews.
            /// </summary>
            public int mAutoId;
        }

        /// <summary>
        /// One view per possible slot, filled in InitUI; RefreshUI indexes it by slot number.
        /// </summary>
        AutoItemViewSetter[] mAutoViews = new AutoItemViewSetter[zConfig.max_auto_reaper_count];
        public override void RefreshUI()
        {
            if (ui_root == null)
                return;

            if (null == ui_root.gameObject || !ui_root.gameObject.activeInHierarchy)
                return;

            int farmId = ui_farm_props.s_cur_farm_id;
            // Unlike the Box page, this page stops when no farm is selected.
            if (farmId <= 0)
            {
                return;
            }
            zUserData.FarmData farmData = zUserData.Instance.GetFarmData(farmId);
            int segIdx;
            float prgsRatio;

            float speed = 0;
            int maxNum = zUserData.Instance.GetMaxAutoReaperNum(farmId);
            for (int jj = 0; jj < zConfig.max_auto_reaper_count; jj++)
            {
                // Slots at or beyond the farm's current maximum are hidden; with maxNum 3, slots 0
                // to 2 show and the rest are hidden.
                if (jj >= maxNum)
                {
                    mAutoViews[jj].SetActive(false);
                    continue;
                }

                mAutoViews[jj].SetActive(true);
                zUserData.AUTO_REAPER aData = farmData.autos[jj];
                bool prevOwned = jj > 0 && farmData.autos[jj - 1].lv > 0;
                if (aData.lv > 0)
                {// 自动收集机已购买
                    // Buy state must be cleared before UpdateItem, which hides the arrow while the
                    // buy button is active.
                    mAutoViews[jj].SetBuyState(false, true);
                    float outValue = 0;
                    long outCost;
                    bool isFull = zUserData.Instance.GetAutoReaperSpeedEx(farmId, aData.lv, out outValue, out outCost);
                    float curSpeed = zUserData.Instance.Display_GetAutoReapSpeed(farmId, jj);
                    // Only owned slots add to the header speed; unowned slots add nothing.
                    speed += curSpeed;

                    int maxLv = zUserData.Instance.GetMaxLimit("auto");
                    ui_farm_props.handle_prgs(aData.lv, maxLv, common_num_for_one_seg, out prgsRatio, out segIdx);
                    mAutoViews[jj].RefreshSliderDisplay(segIdx);

                    // l_ignore skips the icon here; the shared SetIcon call after the branch loads
                    // it without native sizing.
                    mAutoViews[jj].UpdateItem(l_ignore,
                        zData.GetString(304), string.Format(zData.GetString(303), zUtils.FormatFloat(curSpeed, 2)), aData.lv, isFull,
                        prgsRatio, string.Format(zData.GetString(305), segIdx + 1), "", outCost, zUserData.BUFF_TYPE.ALL_REAPER_SPEEDUP);
                }
                else
                {// 自动收集机购买待解锁
                    long buyPrice = zUserData.Instance.GetAutoPrice(farmId, jj);
                    // '|' binds tighter than '&&', so the button is enabled when (slot 0 or
                    // previous slot owned) and money covers the price. For example, slot 2 with
                    // slot 1 unbought stays disabled however much money the player has.
                    mAutoViews[jj].SetBuyState(true, (jj == 0) | prevOwned && !(zUserData.Instance.money < buyPrice));
                    mAutoViews[jj].SetBuyPrice(buyPrice);
                }
                // Same path on every refresh, so after the first load the cached path makes this a
                // no-op.
                mAutoViews[jj].SetIcon("ui/art/icon_zidongshougeji", false);
            }

            ui_root.Find("Widget/AutoPicture/Txt_Name").GetComponent<Text>().text = zData.GetString(301)/*|自动收集机|*/;
            ui_root.Find("Widget/AutoPicture/Txt_Desc").GetComponent<Text>().text = zData.GetString(302)/*|每收集指定数量的农产品，角色就会提升级别提高收集效率|*/;

            ui_root.Find("Widget/AutoPicture/Txt_Speed").GetComponent<Text>().text = zUIMan.ColorText(string.Format(zData.GetString(303)/*|自动收集速度:+{0}/秒|*/, zUtils.FormatFloat(speed, 2)), "2f950b");


        }
 
        public override void InitUI(Transform root, GameObject itemViewTempl)
        {
            // Handlers refresh this page on auto changes, auto count changes, money, encourage and
            // buff state; all are bound to the panel's mCleaner.
            base.InitUI(root, itemViewTempl);
            // host_auto_changed
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_auto_changed, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_auto_number_change, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.money_changed, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.encourage_changed, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);
            // buff_state_changed
            zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.buff_state_changed, delegate(zEventManager.zGameEvent e)
            {
                RefreshUI();
            }, ui_farm_props.Instance.mCleaner);

            // init common item view
            for (int jj = 0; jj < zConfig.max_auto_reaper_count; ++jj )
            {
                // Rows go into the scroll view's Content, so slot order matches child order.
                mAutoViews[jj] = new AutoItemViewSetter();
                GameObject itemView = GameObject.Instantiate(itemViewTempl, ui_root.Find("Widget/Scroll View/Viewport/Content"), false);
                itemView.name = "commonItem" + jj;
                // Copy of jj, because the for variable is shared across iterations; without it
                // every closure would see the final count.
                int autoIdx = jj;
                mAutoViews[autoIdx].InitUI(itemView.transform, autoIdx/*| auto no|*/,
                    delegate()
                    {
                        int farmId = ui_farm_props.s_cur_farm_id;
                        if (!zUserData.Instance.LevelUpAuto(farmId, autoIdx))
                        {
                            zUIMan.Instance().UISound(3008);
                            return;
                        }

                        OnClickLevelUp(itemView.transform, "ui_mainmenu_hud/Widget/CT/InfoPanel_Total/Img_Bg2", true);
                    },
                    delegate() {
                        int farmId = ui_farm_props.s_cur_farm_id;
                        // A failed purchase only plays a sound; a success relies on the auto
                        // events to redraw the page.
                        if (!zUserData.Instance.BuyAuto(farmId, autoIdx))
                        {
                            zUIMan.Instance().UISound(3008);
                        }
                    });
            }
        }



    }
    
    #endregion

    #region sub views def

    /// <summary>
    /// Built in OnCreate in subToggles order: Box, transporter 0, transporter 1, Autos.
    /// </summary>
    ui_farm_props.PageBase[] mPageViews = new PageBase[ui_farm_props.subToggles.Length];
    /// <summary>
    /// Stays -1 until a tab is picked; RefreshUI does nothing until then.
    /// </summary>
    int mCurSelectPage = -1;

    #endregion
    #endregion
    /// <summary>
    /// HUD paths used as targets for fly effects.
    /// </summary>
    const string hud_hud_part_root = "ui_mainmenu_hud/Widget/CT/InfoPanel_Total";
    const string hud_hud_part_lvupBtn = "ui_mainmenu_hud/Widget/CT/HostReaperInfo/Btn_HostLevelUp";
    /// <summary>
    /// Farm ids shown in the picker, with a 0 at each end that matches the spacer children; index
    /// ii lines up with the Content child ii.
    /// </summary>
    List<int> m_UnlockedFarmIds = new List<int>();

    /// <summary>
    /// Flies an effect from 40 units below the row's level-up button to a HUD control and, if
    /// asked, plays the button's own effect.
    /// </summary>
    static void OnClickLevelUp(Transform root, string targetControlObj, bool bPlayButton)
    {
        Transform tfLvUp = root.transform.Find("Btn_LevelUp");
        Transform hud_part = zUIMan.Instance().FindControl(targetControlObj);
        zUIMan.Instance().FlyGfxP2P(tfLvUp, Vector3.down * 40,
            hud_part, Vector3.zero, zConfig.fix_fx_ui_fly_duration, 2.0f);
        if (bPlayButton)
            zUIMan.PlayBtnFx(tfLvUp, 1.0f);
    }

    /// <summary>
    /// Maps a level to a slider segment and a fill ratio. When maxLv is not a multiple of segNum,
    /// the last segment is shorter. With maxLv 25 and segNum 10: level 13 gives segment 1 and ratio
    /// 0.3; level 20 gives segment 2 and ratio 0 (out of 5); level 25 gives segment 2 and ratio 1.
    /// </summary>
    static void handle_prgs(int lv, int maxLv, int segNum, out float ratio, out int displaySeg)
    {
        bool bFull = lv >= maxLv;

        int numInMaxSeg = maxLv % segNum;
        // The short last segment applies once lv + remainder reaches maxLv; when maxLv divides
        // evenly the remainder is 0, and the next line resets seg to segNum.
        int seg = bFull ? 
            numInMaxSeg : (  lv + numInMaxSeg >= maxLv ? Mathf.Min(segNum, numInMaxSeg) : segNum);
        if (seg == 0) seg = segNum;
        int displayLv = lv;
        // An exact multiple below the cap moves to the next, empty segment: level 10 of 25 shows
        // segment 1 with ratio 0 instead of a full segment 0. Level 0 shows segment 0 with ratio
        // 0.
        if ((displayLv % segNum == 0) && !bFull) displayLv++;
        displaySeg = (displayLv - 1) / segNum;
        ratio = (float)(lv - displaySeg * segNum) / (float)seg;
    }
   
    /// <summary>
    /// False until the slide-in tween completes and again once closing starts, so DestroyPanel
    /// ignores early or repeated close requests.
    /// </summary>
    bool bCanClose = false;
    /// <summary>
    /// Collects every event handler this panel and its pages register; disposed in OnDestroyed.
    /// </summary>
    zUtils.zCleaner mCleaner = new zUtils.zCleaner();
    #region overrides
    public override void OnCreate()
    {
        base.OnCreate();
        // init widgets
        // close button
        transform.Find("Widget/Btn_Close").GetComponent<Button>().onClick.AddListener(delegate()
            {
                // The close button always closes; the full-screen catcher below refuses while the
                // guide's current step is "mask" and the guide is unfinished.
                zUIMan.Instance().UISound(3005);
                DestroyPanel();
            });
        // 触空间关闭面板
        transform.Find("FullScreenClose").GetComponent<Button>().onClick.AddListener(delegate()
        {
            if (!zUserData.Instance.IsGuideFinished() && zUIGuideMan.Instance.curOp == "mask")
                return;
            zUIMan.Instance().UISound(3005);
            DestroyPanel();
        });
        // init top toggle buttons
        for(int jj = 0; jj < ui_farm_props.subToggles.Length; ++jj)
        {
            // iSub copies the loop index for the closure. Only a toggle turning on selects a page,
            // so the toggle turned off in the same group does nothing.
            string name = ui_farm_props.subToggles[jj];
            int iSub = jj;
            transform.Find("Widget/ToggleGroup/"+name).GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool b)
                {
                    if (!b)
                        return;
                    zUIMan.Instance().UISound(3005);
                    SelectPage(iSub);
                });
        }
        // init pages views..
        mPageViews[0] = new subView_Box();
        // Page index must match subpanels and subToggles: indices 1 and 2 are transporters 0 and
        // 1.
        mPageViews[1] = new subView_Transporter(0);
        mPageViews[2] = new subView_Transporter(1);
        mPageViews[3] = new subView_Autos();

        // The template is deactivated before cloning, so clones start inactive;
        // CommonItemViewSetter.InitUI activates each row.
        GameObject itemView = transform.Find("Widget/ItemCommon").gameObject;
        itemView.SetActive(false);
        for(int jj = 0; jj < mPageViews.Length; ++jj)
        {
            mPageViews[jj].InitUI(transform.Find("Widget/subpanels/"+subpanels[jj]), itemView);
        }

        RectTransform rectTrans = transform.Find("Widget").GetComponent<RectTransform>();
        Vector2 origPos = rectTrans.anchoredPosition;
        Vector2 origSize = rectTrans.sizeDelta;
        // Starts the widget below its resting position by its own height plus the tab bar height
        // (l_toggle_hei), then tweens it back up.
        rectTrans.anchoredPosition = new Vector2(origPos.x, -origSize.y - l_toggle_hei);
        rectTrans.DOAnchorPos(origPos, zConfig.fix_ui_slide_inout, false).onComplete = delegate()
        {
            // Closing becomes possible only after the open event is raised at the end of the
            // slide.
            zEventManager.Instance.RaiseEvent(zEventManager.ui_open_farm_props, null);
            bCanClose = true;
        };

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.guide_state_changed, delegate(zEventManager.zGameEvent e)
            {
                UpdateToggle();
            }, mCleaner);
        // Order matters: the picker items must exist before UpdateFarmSelection selects one.
        InitFarmSelection();
        UpdateFarmSelection();
        UpdateToggle();

        zTimer.Instance.RunDelayTask(0, delegate()
            {
                // Centering is deferred through zTimer rather than run inline.
                AlignFarmSelectionCenter();
            });
    }

    void UpdateFarmSelection()
    {
        ScrollRect scrollView = transform.Find("Widget/Img_BottomBar/Scroll View").GetComponent<ScrollRect>();
        Transform content = transform.Find("Widget/Img_BottomBar/Scroll View/Viewport/Content");

        // Skips the padding entries at both ends of m_UnlockedFarmIds, matching the spacer
        // children.
        for (int ii = 1; ii < m_UnlockedFarmIds.Count - 1; ++ii)
        {
            int farmId = m_UnlockedFarmIds[ii];
            Toggle tlItem = content.GetChild(ii).Find("ToggleItem").GetComponent<Toggle>();
            if (farmId == ui_farm_props.s_cur_farm_id)
            {
                // Setting false then true makes the toggle fire onValueChanged even if it was
                // already on, so the selection handler runs.
                tlItem.isOn = false;
                tlItem.isOn = true;
            }

        }
    }
    void AlignFarmSelectionCenter()
    {
        ScrollRect scrollView = transform.Find("Widget/Img_BottomBar/Scroll View").GetComponent<ScrollRect>();
        Transform content = transform.Find("Widget/Img_BottomBar/Scroll View/Viewport/Content");
        
        for (int ii = 1; ii < m_UnlockedFarmIds.Count - 1; ++ii)
        {
            int farmId = m_UnlockedFarmIds[ii];
            Transform tfItem = content.GetChild(ii);
            if (farmId == ui_farm_props.s_cur_farm_id)
            {
                // Scrolls so the current farm's item sits in the middle of the picker.
                zUtils.CenterOnItem(scrollView, tfItem.GetComponent<RectTransform>(), 0.01f);
            }

            // Only the selected farm's name text is visible.
            tfItem.transform.Find("ToggleItem/Text").gameObject.SetActive(farmId == ui_farm_props.s_cur_farm_id);
        }
    }
    void InitFarmSelection()
    {
        // Child 0 is the layout template; it stays in place with its toggle hidden and serves as
        // the leading spacer.
        Transform templItem = transform.Find("Widget/Img_BottomBar/Scroll View/Viewport/Content").GetChild(0);

        // The list is padded with 0 at both ends. With farms 1 and 3 unlocked it becomes [0, 1, 3,
        // 0], matching children: template, farm_1, farm_3, tail spacer.
        m_UnlockedFarmIds.Add(0);
        for (int jj = 0; jj < zConfig.fix_farm_count; ++jj)
        {
            int id = jj + 1;
            if (zUserData.Instance.GetFarmData(id).unlocked > 0)
            {
                m_UnlockedFarmIds.Add(id);
            }
        }
        m_UnlockedFarmIds.Add(0);

        // Only positive ids get a clone; clones are appended after the template in list order,
        // keeping child index equal to list index.
        for (int ii = 0; ii < m_UnlockedFarmIds.Count; ++ii)
        {
            int farmId = m_UnlockedFarmIds[ii];
            if (farmId > 0)
            {
                GameObject newItem = GameObject.Instantiate(templItem.gameObject, templItem.parent, false) as GameObject;
                // The "farm_" prefix is what the onCenter handler checks to tell farm items from
                // spacers.
                newItem.name = "farm_" + farmId;

                string path_icon = zConfig.path_overview_icon[farmId - 1];
                zResourceManager.Instance.LoadSync(path_icon, (o) =>
                    {
                        newItem.transform.Find("ToggleItem/RawImg_Icon").GetComponent<RawImage>().texture = o as Texture;
                    });
                newItem.transform.Find("ToggleItem/Text").GetComponent<Text>().text = zUserData.Instance.GetFarmName(farmId);

                Toggle tlItem = newItem.transform.Find("ToggleItem").GetComponent<Toggle>();
                zUserData.FarmData data = zUserData.Instance.GetFarmData(farmId);
                tlItem.interactable = data.unlocked > 0;

                newItem.transform.Find("ToggleItem/RawImg_Lock").gameObject.SetActive(data.unlocked <= 0);

                tlItem.onValueChanged.AddListener(delegate(bool bSel)
                    {
                        if (bSel)
                        {
                            // Selecting a farm updates the shared id, recenters the picker and
                            // redraws the current page.
                            ui_farm_props.s_cur_farm_id = farmId;
                            AlignFarmSelectionCenter();
                            RefreshUI();
                        }
                    });
            }
        }
        // Trailing spacer with its toggle hidden, so the last farm can also scroll to the centre.
        GameObject tailItem = GameObject.Instantiate(templItem.gameObject, templItem.parent, false) as GameObject;
        tailItem.transform.Find("ToggleItem").gameObject.SetActive(false);

        templItem.transform.Find("ToggleItem").gameObject.SetActive(false);

        ScrollRect sv = transform.Find("Widget/Img_BottomBar/Scroll View").GetComponent<ScrollRect>();
        // The centering component is added only once, and centering on a farm item switches its
        // toggle on, which selects that farm.
        if (sv.GetComponent<zCenterOnChild>() == null)
        {
            zCenterOnChild cenChild = sv.gameObject.AddComponent<zCenterOnChild>();
            cenChild.onCenter += delegate(GameObject centerObj)
            {
                if (centerObj.name.StartsWith("farm_"))
                {
                    Toggle tlItem = centerObj.transform.Find("ToggleItem").GetComponent<Toggle>();
                    tlItem.isOn = true;
                }
            };
        }
    }
    void UpdateToggle()
    {
        // Both transporter tabs share a single unlock check.
        transform.Find("Widget/ToggleGroup/Toggle_Box").GetComponent<Toggle>().interactable = zUserData.Instance.IsBoxUnlock();
        transform.Find("Widget/ToggleGroup/Toggle_Trans1").GetComponent<Toggle>().interactable = zUserData.Instance.IsTransporterUnlocked();
        transform.Find("Widget/ToggleGroup/Toggle_Trans2").GetComponent<Toggle>().interactable = zUserData.Instance.IsTransporterUnlocked();
        transform.Find("Widget/ToggleGroup/Toggle_Auto").GetComponent<Toggle>().interactable = zUserData.Instance.IsAutoUnlocked();
    }
    
    public void SelectToggle(int subpanelIdx)
    {
        // Same false-then-true pattern as the farm picker, so the tab's selection handler runs
        // even if it was already on.
        transform.Find("Widget/ToggleGroup/" + subToggles[subpanelIdx]).GetComponent<Toggle>().isOn = false;
        transform.Find("Widget/ToggleGroup/" + subToggles[subpanelIdx]).GetComponent<Toggle>().isOn = true;
    }
    /// <summary>
    /// Tab bar height added to the slide distance so the whole widget is offscreen when hidden.
    /// </summary>
    const float l_toggle_hei = 93;
    void SelectPage(int subpanelIdx)
    {
        for (int jj = 0; jj < subpanels.Length; ++jj)
        {
            // The panel is activated before SwitchOn, so the chosen page's activeInHierarchy guard
            // passes when it refreshes.
            transform.Find("Widget/subpanels/" + subpanels[jj]).gameObject.SetActive(subpanelIdx == jj);

            mPageViews[jj].SwitchOn(subpanelIdx == jj);
        }
        this.mCurSelectPage = subpanelIdx;

        RefreshUI();

        // event
        if (subpanelIdx == 1)
        {
            // Tabs 1 to 3 raise their own events; selecting the Box tab raises none.
            zEventManager.Instance.RaiseEvent(zEventManager.toggle_change_trans1, null);
        }
        else if (subpanelIdx == 2)
        {
            zEventManager.Instance.RaiseEvent(zEventManager.toggle_change_trans2, null);
        }
        else if (subpanelIdx == 3)
        {
            zEventManager.Instance.RaiseEvent(zEventManager.toggle_change_auto, null);
        }
    }

    void RefreshUI()
    {
        // Redraws only the selected page; before any tab is chosen this does nothing.
        if (this.mCurSelectPage >= 0)
            mPageViews[mCurSelectPage].RefreshUI();
    }

    public override void OnDestroyed()
    {
        // Disposing the cleaner removes every handler the pages registered, before Release stops
        // the transporter timers.
        mCleaner.DisposeCleaner();
        foreach (PageBase pb in mPageViews)
        {
            pb.Release();
        }
        base.OnDestroyed();
    }
    public override void DestroyPanel()
    {
        // Ignored until the slide-in finishes, so a close cannot start twice.
        if (!bCanClose)
            return;

        bCanClose = false;

        RectTransform rectTrans = transform.Find("Widget").GetComponent<RectTransform>();
        Vector2 origPos = rectTrans.anchoredPosition;
        Vector2 origSize = rectTrans.sizeDelta;
        // Slides out by the same distance used on open, and only then destroys the panel and
        // raises the close event.
        rectTrans.DOAnchorPos(new Vector2(origPos.x, -origSize.y - l_toggle_hei), zConfig.fix_ui_slide_inout, false).onComplete = delegate()
        {
            base.DestroyPanel();
            zEventManager.Instance.RaiseEvent(zEventManager.ui_close_farm_props, null);
        };
    }
    #endregion
}
