/*
 * Builds a debug command panel. InitCmds registers each command as a Cmd with a name, a
 * description, a default input and an action, then clones a hidden Toggle template once per
 * command. Turning a toggle on shows its description, puts its default into the input field and
 * stores its action in mSelectedAction. Btn_Commit runs that action, which reads the input field
 * only at that moment through GetCmdString.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ui_debug_cmd : ui_base
{
    public class Cmd
    {
        public string name;
        public string desc;
        public string default_value;
        public Action perform;
    }

    /// <summary>
    /// Registration order is the display order; the first entry is selected when the list is built.
    /// </summary>
    private List<Cmd> mList = new List<Cmd>();
    /// <summary>
    /// Null until a toggle is turned on, and Commit does nothing while it is null.
    /// </summary>
    private Action mSelectedAction;

    public override void OnCreate()
    {
        base.OnCreate();
        transform.Find("Widget/Btn_Close")
            .GetComponent<Button>()
            .onClick.AddListener(() =>
            {
                zUIMan.Instance().UISound(3005);
                DestroyPanel();
            });
        transform.Find("Widget/Btn_Commit")
            .GetComponent<Button>()
            .onClick.AddListener(() =>
            {
                if (mSelectedAction != null)
                {
                    mSelectedAction();
                }
            });
        InitCmds();
    }

    void InitOneCmd(string name, string desc, Action perform, string defaultValue = "")
    {
        Cmd item = new Cmd();
        item.name = name;
        item.desc = desc;
        item.default_value = defaultValue;
        item.perform = perform;
        mList.Add(item);
    }

    string GetCmdString()
    {
        // Read fresh on every call, so a command sees whatever the user typed before pressing
        // Commit.
        return transform.Find("Widget/InputField").GetComponent<InputField>().text;
    }

    void InitCmds()
    {
        InitOneCmd("隐藏界面", "隐藏/显示主界面内容", () =>
        {
            // Both paths flip the mode through HideUI; the tip reports the result, so "UI Visible"
            // means hide mode was on and has just been turned off.
            if (zUIMan.Instance().isHideUIMode)
            {
                HideUI();
                zUIMan.Instance().FlashTip("UI Visible");
                return;
            }
            zUIMan.Instance().FlashTip("UI Hide!!");
            HideUI();
        });

        InitOneCmd("调整时间", "执行后，游戏的当前时间更新为设置的时间", () =>
        {
            string sTime = GetCmdString();
            zUIMan.Instance().FlashTip(sTime);
        });

        InitOneCmd("设置金币", "直接设置金币数量为填入值,不加经验", () =>
        {
            // long.Parse throws on empty or non-numeric input before anything is assigned. The
            // event carries the change rather than the new total: money 500 and input 1200 give
            // 700.
            long newMoney = long.Parse(GetCmdString());
            long diff = newMoney - zUserData.Instance.money;
            zUserData.Instance.money = newMoney;
            zEventManager.Instance.RaiseEvent(zEventManager.money_changed, new Dictionary<string, object>()
            {
                {"type", "coin"},
                {"value", diff},
            });
        });

        InitOneCmd("设置钻石", "直接设置钻石数量为填入值", () =>
        {
            long newDia = long.Parse(GetCmdString());
            // A lower input gives a negative diff in the event.
            long diff = newDia - zUserData.Instance.diamond;
            zUserData.Instance.diamond = newDia;
            zEventManager.Instance.RaiseEvent(zEventManager.money_changed, new Dictionary<string, object>()
            {
                {"type", "diamond"},
                {"value", diff},
            });
        });

        InitOneCmd("增加金币", "金币数增加填入值，增加经验", () =>
        {
            long addnum = long.Parse(GetCmdString());
            // Unlike the set commands, this goes through AddMoney and also reports an SDK event
            // with type "debug".
            zUserData.Instance.AddMoney(addnum);
            zSDKManager.SendEvent(SDKDataEvents.gain_coin, new Dictionary<string, object>()
            {
                {"num", addnum},
                {"type", "debug"},
            });
        });

        InitOneCmd("解锁特定农场", "填写ID的农场设置为解锁状态", () =>
        {
            int farmId = int.Parse(GetCmdString());
            var item = zUserData.Instance.GetFarmData(farmId);
            // An id with no farm data only shows a tip.
            if (item != null)
            {
                item.unlocked = 1;
                return;
            }
            zUIMan.Instance().FlashTip("farm not found!" + farmId);
        });

        InitOneCmd("解锁全部农场", "全部农场设置为解锁状态", () =>
        {
            // Farm ids 1..fix_farm_count are each unlocked.
            for (int i = 0; i < zConfig.fix_farm_count; ++i)
            {
                int farmId = i + 1;
                zUserData.Instance.GetFarmData(farmId).unlocked = 1;
            }
        });

        InitOneCmd("打印目录信息", "打印相应目录信息", () =>
        {
            zUIMan.Instance().FlashTip(zConfig.user_save_file());
        });

        string allInfo = string.Format("deviceModel:{0}\nName:{1}\nGra:{2}\nVer:{3}\nOS:{4}",
            SystemInfo.deviceModel, SystemInfo.deviceName, SystemInfo.graphicsDeviceName,
            SystemInfo.graphicsDeviceVersion, SystemInfo.operatingSystem);
        InitOneCmd("设备标识", allInfo, () =>
        {
            zUIMan.Instance().FlashTip(zConfig.user_save_file());
        });

        InitOneCmd("增加箱子", "模拟增加n个箱子，不填为1", () =>
        {
            int curFarmId = zGameLogic.Instance().GetCurFarmID();
            if (curFarmId <= 0)
            {
                zUIMan.Instance().FlashTip("<color=red>not in any farm</color>");
                return;
            }
            string input = GetCmdString();
            // Empty input means 1 box, and storage grows by boxes times Plant2Box(): 3 boxes at 20
            // per box add 60.
            int realNum = input.Length > 0 ? int.Parse(input) : 1;
            zUserData.FarmData fd = zUserData.Instance.GetFarmData(curFarmId);
            fd.cur_storage += realNum * fd.Plant2Box();
            zGameLogic.Instance().GetFarm().Debug_AddBoxToSpot(realNum);
        });
        InitOneCmd("减少箱子", "模拟减少n个箱子，不填为1", () =>
        {
            int curFarmId = zGameLogic.Instance().GetCurFarmID();
            if (curFarmId <= 0)
            {
                zUIMan.Instance().FlashTip("<color=red>not in any farm</color>");
                return;
            }
            string input = GetCmdString();
            int realNum = input.Length > 0 ? int.Parse(input) : 1;
            zUserData.FarmData fd = zUserData.Instance.GetFarmData(curFarmId);
            // The same conversion is subtracted, then the fill event is raised with the box count.
            fd.cur_storage -= realNum * fd.Plant2Box();
            zEventManager.Instance.RaiseEvent(zEventManager.encourage_take_effect_fillTrans, new Dictionary<string, object>()
            {
                {"count", realNum},
            });
        });

        InitOneCmd("瞬间装车测试", "触发瞬间装车的逻辑", () =>
        {
            DestroyPanel();
            // The panel closes first; the fast fill is then run through zTimer's delayed task.
            zTimer.Instance.RunDelayTask(1, () =>
            {
                zUserData.Instance.Debug_FastFillTrans(zEncourageReward.ENCOURAGE_TYPE.FILL_TRANS);
            });
        });

        InitOneCmd("激励清次数", "所有的激励已使用次数清零", () =>
        {
            zUserData.Instance.Debug_ClearEncourageCount();
            zUIMan.Instance().FlashTip("所有的激励已使用次数清零");
        });

        InitOneCmd("农场收益信息", "开关调试信息：开之后可以显示详细的9个农场当前收益情况", () =>
        {
            // Toggles the flag read every frame by ui_console's overlay.
            zUtils.g_showNotInFarmBenefit = !zUtils.g_showNotInFarmBenefit;
            string title = zUtils.g_showNotInFarmBenefit ? "<color=green>On</color>" : "<color=red>Off</color>";
            zUIMan.Instance().FlashTip(string.Format("Farm Information: {0}", title));
        });

        InitOneCmd("测试全屏切割", "关闭界面后播放全屏收割特效", () =>
        {
            DestroyPanel();
            zFarmLand farm = zGameLogic.Instance().GetFarm();
            if (farm != null)
            {
                farm.PlayReapAllEffectOnce();
            }
        });
        InitOneCmd("测试广告2", "测试加载广告", () =>
        {
            DestroyPanel();
            Debug.Log("------- start ------" + Time.timeSinceLevelLoad);
            zSDKManager.Instance.LoadAndShow(() =>
            {
                Debug.Log("------- finished ------" + Time.timeSinceLevelLoad);
            });
        });
        InitOneCmd("临时设置自动收割机速度", "文本里填入速度，不填为5", () =>
        {
            DestroyPanel();
            zFarmLand farm = zGameLogic.Instance().GetFarm();
            if (farm != null)
            {
                float vel;
                // Unparsable or empty input falls back to speed 5, which is applied to every auto
                // reaper in the current farm.
                if (!float.TryParse(GetCmdString(), out vel))
                {
                    vel = 5;
                }
                foreach (var p in farm.AutoReapers.Values)
                {
                    p.SetMoveSpeedBase(vel);
                }
            }
        });
        InitOneCmd("测试UI冒字", "点击按钮冒字", () =>
        {
            RectTransform moneyDig = transform.Find("Widget/Btn_Commit").GetComponent<RectTransform>();
            // Two float-up texts appear 50 units left and right of the Commit button, one coin
            // style and one diamond style.
            zUIMan.Instance().PlayFloatUpText(moneyDig, new Vector2(-50, 0), "+" + zUtils.FormatMoney(65535), 100, 2, zUIMan.UP_TYPE.UP_NORMAL);
            zUIMan.Instance().PlayFloatUpText(moneyDig, new Vector2(50, 0), "+" + zUtils.FormatMoney(65535), 100, 2, zUIMan.UP_TYPE.UP_DIAMOND);
        });
        InitOneCmd("挑战还有N秒开始", "修改上次结束时间。使下次挑战时间提前，填写秒数，不填位还剩10秒开始", () =>
        {
            string input = GetCmdString();
            // Empty input means 10 seconds.
            int need = input.Length > 0 ? int.Parse(input) : 10;
            DestroyPanel();
            if (zUserData.Instance.GetChallengeState() == zUserData.CHALLENGE_STATE.WAIT_FOR_START)
            {
                double now = zTimeUtil.GetNowUtcTime();
                zUserData.Instance.GetNextChallengeOpenTime();
                double before = zUserData.Instance.cfg_Challenge_cd_time_finish;
                // The end time passed is now + need - cfg_Challenge_cd_time_finish; with now
                // 10000, need 10 and a value of 3600 it is 6410.
                zUserData.Instance.RecordEndTime(now + need - before, before);
                // Must run after RecordEndTime because it reads challenge_last_end_time; the start
                // is placed one process duration before that end.
                zUserData.Instance.challenge_last_start_time = zUserData.Instance.challenge_last_end_time - zUserData.Instance.cfg_Challenge_process_duration;
            }
            else
            {
                zUIMan.Instance().FlashTip("此命令只在等待挑战cd时才生效。");
            }
        });
        InitOneCmd("重置自动收割机", "自动收割机", () =>
        {
            zFarmLand farm = zGameLogic.Instance().GetFarm();
            if (farm != null)
            {
                foreach (var p in farm.AutoReapers.Values)
                {
                    p.ResetAutoInitPos();
                }
            }
        });
        InitOneCmd("重置主界面自动收割机", "自动收割机", () =>
        {
            zHomeLand home = zGameLogic.Instance().GetHome();
            if (home != null)
            {
                home.ResetAllAutoReapersPos();
            }
        });
        InitOneCmd("Zoom Out", "zoom out", () =>
        {
            zFollowCamera.Instance.SetCameraDist(-40);
        });
        InitOneCmd("增加经验", "增加数值对应的经验", () =>
        {
            string inStr = GetCmdString();
            // Empty input adds 10 experience.
            int addnum = inStr.Length > 0 ? int.Parse(inStr) : 10;
            zUserData.Instance.AddExp(addnum);
        });

        InitOneCmd("重置buff", "重置场景内的buff对象", () =>
        {
            zFarmLand farm = zGameLogic.Instance().GetFarm();
            if (farm != null)
            {
                farm.Debug_RefreshBuffs();
            }
        });

        InitOneCmd("模拟收到外部任务", "模拟收到外部任务", () =>
        {
            zUserData.Instance.OnChannelTask("4d60aea82160c199fe5a080c71d593334afe8700da4e2a31e9dde25c61");
        });

        InitOneCmd("测试UI排队", "测试UI排队", () =>
        {
            {
                string path = "ui/prefabs/ui_login_7days";
                // Three panels are queued in turn; each callback shows its own panel, the tip with
                // usage FAIL and the offline panel with SetParam(100, 1).
                zUIMan.Instance().ShowUIExQueue(path, () =>
                    {
                        zUIMan.Instance().ShowUI(path);
                    });
            }

            {
                string path = "ui/prefabs/ui_challenge_tip";
                zUIMan.Instance().ShowUIExQueue(path, () =>
                {
                    zUIMan.Instance().ShowUIEx(path, (ui) =>
                    {
                        var tipui = ui as ui_challenge_tip;
                        tipui.SetUsage(ui_challenge_tip.USAGE.FAIL);
                    });
                });
            }

            {
                string path = "ui/prefabs/ui_offline";
                zUIMan.Instance().ShowUIExQueue(path, () =>
                {
                    zUIMan.Instance().ShowUIEx(path, (ui) =>
                    {
                        (ui as ui_offline).SetParam(100, 1);
                    });
                });
            }
        });

        InitOneCmd("测试领奖", "设置领奖时间为前n天", () =>
        {
            string inStr = GetCmdString();
            // Empty input reuses daily_reward_count. The value is taken mod 7, so 9 becomes 2, and
            // the last claim time moves back that many days (2 days = 172800 s) before saving and
            // opening the 7-day panel.
            int addnum = inStr.Length > 0 ? int.Parse(inStr) : zUserData.Instance.daily_reward_count;
            addnum = addnum % 7;
            zUserData.Instance.daily_reward_count = addnum;
            zUserData.Instance.last_daily_reward_get_time =
                zUserData.Instance.last_daily_reward_get_time - addnum * 24 * 60 * 60;
            zUserData.Instance.Save();
            DestroyPanel();
            zUIMan.Instance().ShowUI("ui/prefabs/ui_login_7days");
        });

        Transform content = transform.Find("Widget/Scroll View/Viewport/Content");
        GameObject prefab = content.Find("Toggle").gameObject;
        // The template stays hidden so only the clones show in the list.
        prefab.SetActive(false);
        for (int i = 0; i < mList.Count; ++i)
        {
            Cmd item = mList[i];
            var newItem = GameObject.Instantiate(prefab);
            newItem.transform.Find("Label").GetComponent<Text>().text = item.name;

            // Passing false keeps the clone's local layout under the content parent.
            newItem.transform.SetParent(content, false);

            newItem.SetActive(true);
            Toggle toggle = newItem.GetComponent<Toggle>();
            // item is declared inside the loop, so each toggle's listener keeps its own command;
            // only the switch to on acts.
            toggle.onValueChanged.AddListener((bOn) =>
            {
                if (bOn)
                {
                    transform.Find("Widget/Txt_Desc").GetComponent<Text>().text = item.desc;
                    transform.Find("Widget/InputField").GetComponent<InputField>().text = item.default_value;
                    mSelectedAction = item.perform;
                }
            });

            if (i == 0)
            {
                // Setting isOn raises onValueChanged when the value changes, which selects the
                // first command at startup.
                toggle.isOn = true;
            }
        }
    }

    void Update()
    {
    }

    void HideUI()
    {
        // Flips the global hide mode and shows or hides the HUD's Widget to match, if the HUD
        // instance exists.
        zUIMan.Instance().isHideUIMode = !zUIMan.Instance().isHideUIMode;
        if (ui_mainmenu_hud.Instance != null)
        {
            ui_mainmenu_hud.Instance.transform.Find("Widget").gameObject.SetActive(!zUIMan.Instance().isHideUIMode);
        }
    }

    public void Btn_Command()
    {
    }
}
