/*
 * Drives the host reaper panel, where three toggles pick a part type (body, blade or wheel) and
 * each pick rebuilds the skin list and the level panel for that part from zUserData. OnCreate
 * wires the buttons, toggles and event handlers, turns the body toggle on, calls RefreshUI, and
 * then slides the widget up from below; closing is refused until that slide ends and sets
 * bCanClose. Handlers registered through mCleaner re-run the matching refresh methods when the
 * skin, state, level, money or experience changes, and OnDestroyed releases them. The reaper model
 * turns slowly in Update and can be spun by dragging, which pauses the automatic turning for one
 * second.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ui_reaper_main : ui_base, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Collects every event handler added in OnCreate, so the single DisposeCleaner call in
    /// OnDestroyed removes them all together.
    /// </summary>
    zUtils.zCleaner mCleaner = new zUtils.zCleaner();

    JsonData[] mDatas = new JsonData[3];
    /// <summary>
    /// The part type whose skins and level are shown. It is set only by the toggle listeners and is
    /// used as an index into host_part_level and host_part_skin.
    /// </summary>
    zUserData.SKIN_TYPE mCurSelType = zUserData.SKIN_TYPE.INVALID;

    /// <summary>
    /// List helper whose root and template are reassigned at the top of each UpdateItemList call;
    /// the first child of Content serves as the template.
    /// </summary>
    zUIMan.ViewList mViewListCtrl = new zUIMan.ViewList();

    /// <summary>
    /// Builds and holds the reaper model from the three part paths. Update and OnDrag rotate its
    /// mModelPrefab, and OnDestroyed cleans it up and sets it to null, which is why both of those
    /// methods check it first.
    /// </summary>
    zModelViewModel mModel = new zModelViewModel();

    /// <summary>
    /// False until the opening slide completes, and set false again when a closing slide starts, so
    /// DestroyPanel ignores requests during either animation.
    /// </summary>
    private bool bCanClose = false;

    /// <summary>
    /// Extra distance added below the widget's own height to get the hidden position. With a widget
    /// height of 600, the hidden y is -600 - 100 = -700.
    /// </summary>
    const float l_toggle_hei = 100;

        /// <summary>
        /// Seconds left before automatic rotation resumes. A drag on the model sets it to 1, and
        /// Update counts it down by the frame time.
        /// </summary>
        private float m_dragCDTime = 0f;

    /// <summary>
    /// Loads the icon of the equipped skin for each part into the RawImage of the matching toggle.
    /// Toggles are indexed by the part type number, so the order of the array is tied to the
    /// SKIN_TYPE numbering.
    /// </summary>
    void UpdateToggleIcon()
    {
        Toggle t_tog_body = transform.Find("Widget/ToggleGroup/Toggle_Body").GetComponent<Toggle>();
        Toggle t_tog_blade = transform.Find("Widget/ToggleGroup/Toggle_Blade").GetComponent<Toggle>();
        Toggle t_tog_wheel = transform.Find("Widget/ToggleGroup/Toggle_Wheel").GetComponent<Toggle>();

        Toggle[] t_toggles = new Toggle[] {t_tog_body, t_tog_blade, t_tog_wheel};

        for (int i = 0; i < (int)zUserData.SKIN_TYPE.MAX_TYPES; ++i)
        {
            // host_part_skin holds one skin resource id per part type, indexed the same way as the
            // toggles.
            byte t_part_resid = zUserData.Instance.host_part_skin[i];
            string t_icon_path = zUserData.Instance.GetReaperPartIconByResId((zUserData.SKIN_TYPE)i, t_part_resid);

            zResourceManager.Instance.LoadSync(t_icon_path, (UnityEngine.Object o)=>
            {
                t_toggles[i].transform.Find("RawImage").GetComponent<RawImage>().texture = o as Texture;
            });
        }
    }


    //刷新列表
    void UpdateItemList()
    {
        // Rebuilds the skin list for the current part type: the skins are sorted, each item is
        // filled, clicks are wired, and the list scrolls to the skin that is equipped.
        mViewListCtrl.root = transform.Find("Widget/Levels/Scroll View/Viewport/Content");
        mViewListCtrl.templ = mViewListCtrl.root.GetChild(0).gameObject;

        // Copies the sequence into a new list so the sort below cannot reorder what GetSkinSeq
        // returned.
        List<byte> t_all_skins = new List<byte>(zUserData.Instance.GetSkinSeq(mCurSelType));

        int t_cur_lv = zUserData.Instance.host_part_level[(int)mCurSelType];

        // Unlocked skins come first. Within each group, skins that have an unlock level come
        // before skins with a negative level, in ascending level. For example, at part level 5,
        // skins with levels 8, -1 (directly unlocked), 3 and 1 sort as 1, 3, -1, 8.
        t_all_skins.Sort((byte left, byte right) =>
        {
            int t_left_lv = zUserData.Instance.GetSkinUnlockLevel( mCurSelType, left );
            int t_right_lv = zUserData.Instance.GetSkinUnlockLevel( mCurSelType, right );

            // A negative unlock level means the part level does not unlock the skin, so
            // IsSkinDirectlyUnlocked decides instead.
            bool t_left_unlocked = (t_left_lv >= 0) ? (t_cur_lv >= t_left_lv) : zUserData.Instance.IsSkinDirectlyUnlocked(mCurSelType, left);
            bool t_right_unlocked = (t_right_lv >= 0) ? (t_cur_lv >= t_right_lv) : zUserData.Instance.IsSkinDirectlyUnlocked(mCurSelType, right);

            if (t_left_unlocked && !t_right_unlocked)
            {
                return -1;
            }
            if (!t_left_unlocked && t_right_unlocked)
            {
                return 1;
            }
            else
            {
                // Both skins are on the same side of the lock here, so a level-based skin wins
                // over a skin with a negative level.
                if (t_left_lv < 0 && t_right_lv >= 0)
                {
                    return 1;
                }
                if (t_right_lv < 0 && t_left_lv >= 0)
                {
                    return -1;
                }
                // Two skins with negative levels compare equal, and List.Sort is not stable, so
                // their relative order is not fixed.
                if (t_left_lv < 0 && t_right_lv < 0)
                {
                    return 0;
                }

                if (t_left_lv < t_right_lv)
                {
                    return -1;
                }
                else if (t_left_lv > t_right_lv)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        });

        // Finds where the equipped skin landed after sorting. It stays -1 if the equipped skin is
        // not in the sequence, and then the scroll below is skipped.
        int t_cur_sel_idx = -1;
        for (int i = 0; i < t_all_skins.Count; ++i)
        {
            if (zUserData.Instance.host_part_skin[(int)mCurSelType] == t_all_skins[i])
            {
                t_cur_sel_idx = i;
                break;
            }
        }

        // The callback fills the item at each index from the sorted list, so the display order
        // matches the sort above.
        mViewListCtrl.SetItemCount( t_all_skins.Count, (GameObject item, int uiIndex)=>
        {
            byte t_resid = t_all_skins[uiIndex];

            //lv
            int t_level = zUserData.Instance.GetSkinUnlockLevel(mCurSelType, t_resid);
            // For a level-based skin, shows the unlock level and the lock icon while the part
            // level is still below it.
            if (t_level >= 0)
            {
                int t_host_lvl = zUserData.Instance.host_part_level[(int)mCurSelType];
                item.transform.Find("Txt_Level").GetComponent<Text>().text = zUtils.Format(zData.GetString(4), t_level);

                item.transform.Find("RawImage_Lock").gameObject.SetActive(t_host_lvl < t_level);
            }
            else
            {
                // For a skin without an unlock level, shows fixed text and shows the lock icon
                // until the skin is directly unlocked.
                item.transform.Find("Txt_Level").GetComponent<Text>().text = zData.GetString(431);
                item.transform.Find("RawImage_Lock").gameObject.SetActive( !zUserData.Instance.IsSkinDirectlyUnlocked(mCurSelType, t_resid) );
            }

            //icon
            string t_icon_path = zUserData.Instance.GetReaperPartIconByResId(mCurSelType, t_resid);
            zResourceManager.Instance.LoadSync(t_icon_path, (UnityEngine.Object o)=>{
                item.transform.Find("RawImage_Icon").GetComponent<RawImage>().texture = o as Texture;
            });

            //hilight
            item.transform.Find("Img_Select").gameObject.SetActive(zUserData.Instance.host_part_skin[(int)mCurSelType] == t_resid);

            //click handler            
            item.GetComponent<Button>().onClick.RemoveAllListeners();
            // Old listeners are cleared on the line above, so an item object that is filled again
            // by a later rebuild runs only one handler. The click checks the lock again at click
            // time with the same rule used for the display.
            item.GetComponent<Button>().onClick.AddListener(()=>
            {
                //判断解锁
                int t_unlock_lv = zUserData.Instance.GetSkinUnlockLevel(mCurSelType, t_resid);
                if (t_unlock_lv >= 0)
                {
                    if (zUserData.Instance.host_part_level[(int)mCurSelType] < t_unlock_lv)
                    {
                        // The part name text is looked up at a base id offset by the part type
                        // number, so the order of SKIN_TYPE must match the order of those texts.
                        zUIMan.Instance().FlashTip(string.Format(zData.GetString(50), zData.GetString(51+(int)mCurSelType), t_unlock_lv));
                        return ;
                    }
                }
                else
                {
                    if (!zUserData.Instance.IsSkinDirectlyUnlocked(mCurSelType, t_resid))
                    {
                        zUIMan.Instance().FlashTip(string.Format( zData.GetString(432), zData.GetString(51+(int)mCurSelType) ));
                        return ;
                    }
                }

                // After the skin changes, the list is rebuilt so the highlight moves and the sort
                // reflects the new state.
                zUserData.Instance.ChangeSkin(mCurSelType, t_resid);

                UpdateItemList();                
            });
        });

        // Uses the sorted index as the child index under Content to find the item to align in the
        // scroll view.
        if (t_cur_sel_idx >= 0)
        {
            ScrollRect t_scrollView = transform.Find("Widget/Levels/Scroll View").GetComponent<ScrollRect>();
            Transform t_root = t_scrollView.transform.Find("Viewport/Content");

            zUtils.AlignScrollObj(t_scrollView, t_root.GetChild(t_cur_sel_idx).GetComponent<RectTransform>());
        }
    }


    void Start()
    {
    }

    /// <summary>
    /// Shows a tip for the reaper's current work state, with the farm name for manual or auto. Any
    /// other state gets text without a farm. The Auto button calls this after it flips the state.
    /// </summary>
    void _FlashTipState()
    {
        int t_farm_id = zUserData.Instance.host_reaper_in_farmId;
        string t_farm_name = zUserData.Instance.GetFarmName(t_farm_id);

        string t_tips;
        if (zUserData.Instance.host_reaper_cur_state == zUserData.REAPER_WORK_STATE.Working_Manually)
        {
            t_tips = string.Format(zData.GetString(17), t_farm_name);
        }
        else if (zUserData.Instance.host_reaper_cur_state == zUserData.REAPER_WORK_STATE.Working_Auto)
        {
            t_tips = string.Format(zData.GetString(16), t_farm_name);
        }
        else
        {
            t_tips = zData.GetString(15);
        }

        zUIMan.Instance().FlashTip(t_tips);
    }

    /// <summary>
    /// Maps 0, 1 and 2 to the body, blade and wheel toggles; any other value does nothing. Setting
    /// isOn fires that toggle's listener only when the value actually changes, and the listener
    /// switches mCurSelType and refreshes the panel.
    /// </summary>
    public void SelectToggle(int i)
    {
        Toggle t_tog_body = transform.Find("Widget/ToggleGroup/Toggle_Body").GetComponent<Toggle>();
        Toggle t_tog_blade = transform.Find("Widget/ToggleGroup/Toggle_Blade").GetComponent<Toggle>();
        Toggle t_tog_wheel = transform.Find("Widget/ToggleGroup/Toggle_Wheel").GetComponent<Toggle>();

        if (i == 0)
            t_tog_body.isOn = true;
        else if (i == 1)
            t_tog_blade.isOn = true;
        else if (i == 2)
            t_tog_wheel.isOn = true;
    }

    /// <summary>
    /// Shows the farm name and loads the farm's icon from path_overview_icon at farm id minus one.
    /// For example, farm id 3 reads index 2. A farm id of 0 gives -1, so the icon is left
    /// unchanged.
    /// </summary>
    void RefreshLocation()
    {
        int t_farm_id = zUserData.Instance.host_reaper_in_farmId;
        string t_farm_name = zUserData.Instance.GetFarmName(t_farm_id);
        transform.Find("Widget/Location/Txt_Location").GetComponent<Text>().text = t_farm_name;

        int t_idx = t_farm_id -1;
        if (t_idx < 0)
            return;
        string t_icon_path = zConfig.path_overview_icon[t_idx];
        zResourceManager.Instance.LoadSync(t_icon_path, (UnityEngine.Object o)=>{
            transform.Find("Widget/Location/RawImg_Icon").GetComponent<RawImage>().texture = o as Texture;
        });
    }

    public override void OnCreate()
    {
        base.OnCreate();

        transform.Find("Widget/Btn_Close").GetComponent<Button>().onClick.AddListener(() => { 
            zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);
            DestroyPanel(); 
        });

        // Refused with a tip until switching is unlocked. Auto becomes manual, and every other
        // state becomes auto; then the state text and the tip are refreshed.
        transform.Find("Widget/Btn_Auto").GetComponent<Button>().onClick.AddListener(()=>{
            if (!zUserData.Instance.IsAutoManuallySwitchUnlocked())
            {
                zUIMan.Instance().FlashTip(zData.GetString(660));
                return ;
            }

            zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);
            if (zUserData.Instance.host_reaper_cur_state == zUserData.REAPER_WORK_STATE.Working_Auto)
            {
                zUserData.Instance.ChangeHostReaperWorkState(zUserData.REAPER_WORK_STATE.Working_Manually);
            }
            else 
            {
                zUserData.Instance.ChangeHostReaperWorkState(zUserData.REAPER_WORK_STATE.Working_Auto);
            }

            UpdateState();

            _FlashTipState();
        });
        // Refused when no farm is current (id 0). If the reaper is on another farm, it moves to
        // this one and host_state_changed is raised. If it is already here, only the tip is shown.
        transform.Find("Widget/Btn_Summon").GetComponent<Button>().onClick.AddListener(()=>
        {
            int t_current_farmid = zGameLogic.Instance().GetCurFarmID();
            if (t_current_farmid == 0)
            {
                zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_BubbleReject);
                zUIMan.Instance().FlashTip(zData.GetString(90) );
                return;
            }

            zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);

            if (zUserData.Instance.host_reaper_in_farmId != t_current_farmid)
            {
                int t_last_farmid = zUserData.Instance.host_reaper_in_farmId;
                zUserData.Instance.host_reaper_in_farmId = zGameLogic.Instance().GetCurFarmID();
                zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_HostReaper);
                zFarmLand t_farm = zGameLogic.Instance().GetFarm();
                // If GetFarm returns nothing, the farm id stays changed and the event is still
                // raised, but no summon or location refresh happens.
                if (t_farm)
                {
                    // If the summon fails, this returns before the state event and the tip, and
                    // the farm id goes back to where the reaper still is.
                    if( ! t_farm.TrySummonHostReaper() )
                    {
                        zUserData.Instance.host_reaper_in_farmId = t_last_farmid;
                        Debug.LogWarning("Failed to summon host reaper");
                        return;
                    }

                    RefreshLocation();
                }

                zEventManager.Instance.RaiseEvent(zEventManager.host_state_changed, null);
            }

            string t_prefix = zData.GetString(54);
            string t_farm_name = zUserData.Instance.GetFarmName(t_current_farmid);

            zUIMan.Instance().FlashTip(string.Format(zData.GetString(73), t_prefix, t_farm_name));
        });
        // Body levels go through the shared body routine. Blade and wheel call LevelUpHost, and on
        // success an effect flies from the button to the HUD total panel and the button plays its
        // effect.
        transform.Find("Widget/LevelInfo/Btn_LevelUp").GetComponent<Button>().onClick.AddListener(()=>{
            if (mCurSelType == zUserData.SKIN_TYPE.BODY)
            {
                zUIMan.CommonBodyLevelUpRoutine();
                return;
            }

            bool bSucc = zUserData.Instance.LevelUpHost(mCurSelType);
            if (bSucc)
            {
                RectTransform t_rt_btn =  transform.Find("Widget/LevelInfo/Btn_LevelUp") as RectTransform;
                Transform t_target = zUIMan.Instance().FindControl("ui_mainmenu_hud/Widget/CT/InfoPanel_Total/Img_Bg2");

                zUIMan.Instance().FlyGfxP2P(t_rt_btn, Vector3.up * 10, t_target, Vector3.zero, zConfig.fix_fx_ui_fly_duration, 2.0f);

                zUIMan.PlayBtnFx(t_rt_btn, 1.0f);
            }
        });

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_reaper_skin_changed, ( zEventManager.zGameEvent e ) => {
            RefreshHostReaper();
            UpdateToggleIcon();
        }, mCleaner);
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_state_changed, ( zEventManager.zGameEvent e ) => {
            UpdateState();
        }, mCleaner);
        // The lock icons and the sort order depend on the part level, so a level change rebuilds
        // the list as well as the level panel.
        zEventManager.Instance.AddEventHandlerWithCleaner( zEventManager.host_level_changed, (zEventManager.zGameEvent e) => { 
            UpdateItemList(); 
            UpdateLevelInfo();          
        }, mCleaner);
        // Money and experience affect only the level panel, through the cost and the checks that
        // enable the button.
        zEventManager.Instance.AddEventHandlerWithCleaner( zEventManager.money_changed, (zEventManager.zGameEvent e) =>
        {
            UpdateLevelInfo();
        }, mCleaner);
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_exp_changed, (zEventManager.zGameEvent e)=>
        {
            UpdateLevelInfo();
        }, mCleaner);


        Toggle t_tog_body = transform.Find("Widget/ToggleGroup/Toggle_Body").GetComponent<Toggle>();
        Toggle t_tog_blade = transform.Find("Widget/ToggleGroup/Toggle_Blade").GetComponent<Toggle>();
        Toggle t_tog_wheel = transform.Find("Widget/ToggleGroup/Toggle_Wheel").GetComponent<Toggle>();

        // Only the call with true acts, so a toggle being turned off does nothing and each switch
        // refreshes once.
        t_tog_body.onValueChanged.AddListener((bool b) =>
        {
            if (b)
            {
                zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);
                mCurSelType = zUserData.SKIN_TYPE.BODY;
                UpdateItemList();
                UpdateLevelInfo();
            }
        });
        t_tog_blade.onValueChanged.AddListener((bool b) =>
        {
            if (b)
            {
                zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);
                mCurSelType = zUserData.SKIN_TYPE.BLADE;
                UpdateItemList();
                UpdateLevelInfo();

                // Blade and wheel also raise their own toggle events; the body toggle raises none.
                zEventManager.Instance.RaiseEvent(zEventManager.toggle_change_blade, null);
            }
            
        });
        t_tog_wheel.onValueChanged.AddListener((bool b) =>
        {
            if (b)
            {
                zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);
                mCurSelType = zUserData.SKIN_TYPE.WHEEL;
                UpdateItemList();
                UpdateLevelInfo();

                zEventManager.Instance.RaiseEvent(zEventManager.toggle_change_wheel, null);
            }
        });

        // While the guide is unfinished and its current step is "mask", tapping outside does not
        // close the panel.
        transform.Find("FullScreenClose").GetComponent<Button>().onClick.AddListener(()=>{
            if (!zUserData.Instance.IsGuideFinished() && zUIGuideMan.Instance.curOp == "mask")
            {
                return ;
            }

            DestroyPanel();
        });

        // Turning body on first sets mCurSelType through its listener, because the list and level
        // methods in RefreshUI index arrays with it.
        t_tog_body.isOn = true;
        RefreshUI();

        // Saves the laid-out position, moves the widget below by its height plus l_toggle_hei, and
        // tweens it back. Only when the tween completes is the open event raised and closing
        // allowed.
        RectTransform t_widget_ct_rt = transform.Find("Widget").GetComponent<RectTransform>();
        Vector2 t_pos_target = t_widget_ct_rt.anchoredPosition;
        Vector2 t_pos_size = t_widget_ct_rt.sizeDelta;
        t_widget_ct_rt.anchoredPosition = new Vector2(t_pos_target.x, -t_pos_size.y - l_toggle_hei);

        t_widget_ct_rt.DOAnchorPos( t_pos_target, zConfig.fix_ui_slide_inout ).onComplete = ()=>
        {
            zEventManager.Instance.RaiseEvent(zEventManager.ui_open_host_reaper, null);
            bCanClose = true;
        };
    }

  /// <summary>
  /// Counts down the drag pause, and once it reaches zero turns the model 20 degrees per second
  /// around the up axis.
  /// </summary>
  void Update()
    {
        
        if (m_dragCDTime > 0f)
        {
            m_dragCDTime -= Time.deltaTime;
        }

        if(m_dragCDTime <= 0f && mModel != null && mModel.mModelPrefab != null)
        {
            
            mModel.mModelPrefab.transform.Rotate(Vector3.up, 20f*Time.deltaTime ); 
        }
    }

    /// <summary>
    /// Builds the model from the body, blade and wheel paths. When it is ready, the callback moves
    /// the whole hierarchy to the UIModel layer and hands the root to the zModelView on the reaper
    /// image.
    /// </summary>
    void RefreshHostReaper()
    {
        mModel.SetModel(zUserData.Instance.GetHostReaperBodyPath(), zUserData.Instance.GetHostReaperBladePath(), zUserData.Instance.GetHostReaperWheelPath(), ()=>
        {
            GameObject t_host_reaper = mModel.GetModelRoot();

            zUtils.RecursiveSetLayer( t_host_reaper, LayerMask.NameToLayer("UIModel"), true );

            transform.Find("Widget/HostReaperModel/RawImg_Reaper").GetComponent<zModelView>().SetModel( t_host_reaper );
        });
    }

    /// <summary>
    /// Cleaning up and nulling the model stops the rotation in Update and OnDrag; disposing the
    /// cleaner removes every handler added in OnCreate.
    /// </summary>
    public override void OnDestroyed()
    {
        if ( mModel != null )
            mModel.CleanUp();
        mModel = null;

        base.OnDestroyed();

        mCleaner.DisposeCleaner();
    }

    /// <summary>
    /// Farm id 0 or host_rest equal to 1 shows the resting text whatever the state is. Otherwise
    /// manual or auto text is shown with the farm name, and any other state leaves the text empty.
    /// </summary>
    void UpdateState()
    {
        string t_state_text = "";

        int t_farm_id = zUserData.Instance.host_reaper_in_farmId;
        zUserData.REAPER_WORK_STATE t_state = zUserData.Instance.host_reaper_cur_state;

        if (t_farm_id == 0 || zUserData.Instance.host_rest == 1)
        {
            t_state_text = zData.GetString(13);
        }
        else
        {

            string t_farm_name = zUserData.Instance.GetFarmName(t_farm_id);

            if (t_state == zUserData.REAPER_WORK_STATE.Working_Manually)
            {
                t_state_text = string.Format(zData.GetString(11), t_farm_name);
            }
            else if (t_state == zUserData.REAPER_WORK_STATE.Working_Auto)
            {
                t_state_text = string.Format(zData.GetString(12), t_farm_name);
            }
        }

        transform.Find("Widget/Txt_State").GetComponent<Text>().text = t_state_text;

        // The button label depends only on whether the state is Working_Manually.
        transform.Find("Widget/Btn_Auto/Text").GetComponent<Text>().text = (t_state == zUserData.REAPER_WORK_STATE.Working_Manually) ? zData.GetString(95): zData.GetString(96);
                
    }

    /// <summary>
    /// Shows the level panel for the current part. Only the body has an experience slider; blade
    /// and wheel show force (1 decimal) or speed (2 decimals) and an upgrade cost. The level-up
    /// button is hidden once the part is at its maximum.
    /// </summary>
    void UpdateLevelInfo()
    {
        long t_exp_to_next = 0;
        int t_host_lv = 0;
        long t_upgrade_cost = 0;

        bool t_bMax = false;
        t_host_lv = zUserData.Instance.host_part_level[(int)mCurSelType];

        GameObject t_goSlider = transform.Find("Widget/LevelInfo/Slider").gameObject;

        t_goSlider.SetActive(mCurSelType == zUserData.SKIN_TYPE.BODY);

        if (mCurSelType == zUserData.SKIN_TYPE.BODY)
        {
            long t_left_exp = zUserData.Instance.host_exp;
            long t_cur_begin = 0;

            // The return value reports the maximum level. The out values give the experience where
            // this level began and the experience needed for the next one.
            t_bMax = zUserData.Instance.GetExpToNext(t_host_lv, out t_cur_begin,  out t_exp_to_next);

            transform.Find("Widget/LevelInfo/Txt_Exp").gameObject.SetActive(false);

            long t_cur_state_delta = zUserData.Instance.host_exp - t_cur_begin;
            long t_cur_lv_range = t_exp_to_next - t_cur_begin;

            // Progress is measured within the current level. For example, with a start of 100, a
            // next value of 300 and 250 experience, the slider reads (250 - 100) / (300 - 100) =
            // 0.75. At the maximum level it is full.
            double t_percent = t_bMax ? 1.0f : (double)t_cur_state_delta/(double)t_cur_lv_range;

            t_goSlider.gameObject.GetComponent<Slider>().value = (float)t_percent;
        }
        else if (mCurSelType == zUserData.SKIN_TYPE.BLADE)
        {
            t_bMax = zUserData.Instance.GetBladeNextCost(t_host_lv, out t_upgrade_cost);
            transform.Find("Widget/LevelInfo/Txt_Exp").gameObject.SetActive(true);
            float t_force = 0.0f;
            zUserData.Instance.GetBladeForce(t_host_lv, out t_force);
            transform.Find("Widget/LevelInfo/Txt_Exp").GetComponent<Text>().text = string.Format(zData.GetString(93), zUtils.FormatFloat(t_force, 1));

        }
        else if (mCurSelType == zUserData.SKIN_TYPE.WHEEL)
        {
            t_bMax = zUserData.Instance.GetWheelNextCost(t_host_lv, out t_upgrade_cost);
            transform.Find("Widget/LevelInfo/Txt_Exp").gameObject.SetActive(true);
            float t_speed = 0.0f;
            zUserData.Instance.GetWheelSpeed(t_host_lv, out t_speed);
            transform.Find("Widget/LevelInfo/Txt_Exp").GetComponent<Text>().text = string.Format(zData.GetString(94), zUtils.FormatFloat(t_speed, 2));
        }

        string t_txt_lv;

        if (t_bMax)
        {
            t_txt_lv = "MAX";
        }
        else
        {
            t_txt_lv = string.Format(zData.GetString(4), t_host_lv);
        }

        transform.Find("Widget/LevelInfo/Txt_Level").GetComponent<Text>().text = t_txt_lv;

        Button t_btn_levelup = transform.Find("Widget/LevelInfo/Btn_LevelUp").GetComponent<Button>();
        t_btn_levelup.gameObject.SetActive(!t_bMax);

        // Money must cover the cost, which stays 0 for the body. The body also needs host_exp to
        // reach the next threshold, and blade or wheel must stay below the body level. For
        // example, with body at 5 and blade at 5, the blade button stays disabled until the body
        // reaches 6.
        if (!t_bMax)
        {
            bool t_enable = zUserData.Instance.money >= t_upgrade_cost && !t_bMax;
            if (t_enable)
            {
                if (mCurSelType == zUserData.SKIN_TYPE.BODY)
                {
                    t_enable = zUserData.Instance.host_exp >= t_exp_to_next;
                }
                else //blade or wheel
                {
                    int t_body_lv = zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BODY];
                    t_enable = t_host_lv < t_body_lv;
                }
            }

            // The cost icon and the cost text are shown only for blade and wheel; the body button
            // shows fixed text.
            transform.Find("Widget/LevelInfo/Btn_LevelUp/RawImg_Icon").gameObject.SetActive(mCurSelType != zUserData.SKIN_TYPE.BODY );

            zUIMan.Instance().SetButtonInteractable(t_btn_levelup, t_enable);
            if (mCurSelType != zUserData.SKIN_TYPE.BODY)
            {
                transform.Find("Widget/LevelInfo/Btn_LevelUp/Text").GetComponent<Text>().text = zUtils.FormatMoney(t_upgrade_cost);
            }
            else
            {
                transform.Find("Widget/LevelInfo/Btn_LevelUp/Text").GetComponent<Text>().text = zData.GetString(430);
            }
        }
    }

    /// <summary>
    /// UpdateItemList and UpdateLevelInfo read mCurSelType, so this runs only after a toggle has
    /// set it.
    /// </summary>
    void RefreshUI()
    {
        UpdateItemList();
        UpdateLevelInfo();
        UpdateState();
        RefreshHostReaper();
        UpdateToggleIcon();
        RefreshLocation();
    }
    /// <summary>
    /// Ignored until the opening slide has finished. Clearing the flag first makes repeated clicks
    /// start only one closing slide. DOComplete finishes any tween still running on the widget, and
    /// base.DestroyPanel runs only when the slide out ends.
    /// </summary>
    public override void DestroyPanel()
    {
        if (!bCanClose)
            return;

        bCanClose = false;

        RectTransform t_widget_ct_rt = transform.Find("Widget").GetComponent<RectTransform>();
        Vector2 t_pos_target = t_widget_ct_rt.anchoredPosition;
        Vector2 t_pos_size = t_widget_ct_rt.sizeDelta;

        t_widget_ct_rt.DOComplete();

        t_widget_ct_rt.DOAnchorPos(new Vector2(t_pos_target.x, -t_pos_size.y - l_toggle_hei), zConfig.fix_ui_slide_inout).onComplete = ()=>
        {
            base.DestroyPanel();
        };
    }

    /// <summary>
    /// True only when the raycast hit is the reaper model image itself.
    /// </summary>
    bool IsReaperModel(GameObject goEvent)
    {
        if (goEvent != null && goEvent == transform.Find("Widget/HostReaperModel/RawImg_Reaper").gameObject)
        {
            return true;
        }

        return false;
    }


    //拖动相关
    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("end Drag!" + eventData.dragging +  eventData.pointerDrag);
    }

    /// <summary>
    /// Only a drag that starts on the model image sets the pause timer, and OnDrag rotates only
    /// while that timer is positive.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        //开始拖动mdoel
        if(IsReaperModel(eventData.pointerCurrentRaycast.gameObject))
        {
            m_dragCDTime = 1f;
            Debug.Log("begin Drag!" + eventData.dragging +  eventData.pointerDrag);

        }
    }

    /// <summary>
    /// Rotates against the horizontal pointer movement, one degree per pixel, so dragging 15 px
    /// right turns the model by -15 degrees. Resetting the timer keeps automatic rotation paused
    /// until one second after the last drag movement.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if(m_dragCDTime > 0f)
        {
            if(mModel != null && mModel.mModelPrefab != null)
            {
                mModel.mModelPrefab.transform.Rotate(Vector3.up, -eventData.delta.x); 
            }
            m_dragCDTime = 1f;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }
}
