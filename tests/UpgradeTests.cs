/*
 * Checks the upgrades that cost coins or diamonds: body, blade and wheel levels, skins, box price,
 * truck rows, truck recall, auto reapers and farm unlocks. Each test seeds exact money so that the
 * last purchase is refused as too costly, or a level cap is hit. Prepared starts from an edited
 * save with the calendar already fully signed, so no popup adds coins. Click requires an "ok"
 * reply and returns the screen, where refusals show as flash tips. Int reads dotted paths from the
 * save written at quit.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

public class UpgradeTests
{
    const string Reaper = "ui_reaper_main/Widget/";
    const string Props = "ui_farm_props/Widget/";
    /// <summary>
    /// An item index is appended to this prefix, giving commonItem0 up to commonItem3 for the four
    /// auto reapers.
    /// </summary>
    const string Auto = Props + "subpanels/ui_auto/Widget/Scroll View/Viewport/Content/commonItem";

    // A prepared game whose 7-day calendar is all signed, so no popup opens and the coins stay as set.
    static HostRun Prepared(Action<JsonObject> edit)
    {
        // daily_cnt is set before edit, so a test's own edit could still change it.
        var game = HostRun.WithSave(save => { save["daily_cnt"] = 7; edit(save); }).Start("--local-time", "--skip-guide");
        game.Send("wait 2");
        return game;
    }

    // Clicks, then returns the screen print, where a refusal shows as a flash tip.
    static string Click(HostRun game, string path)
    {
        // Requiring "ok" makes a blocked or missing target fail here, not later.
        Assert.Equal("ok\n", game.Send("click " + path));
        return game.Send("screen");
    }

    static string TransRow(int truck, int row)
    {
        // truck is 1 or 2 and picks the transporter tab. row 1 to 3 picks capacity, load time and
        // trip time, the order the test's assertion reads them in.
        return Props + "subpanels/ui_transporter" + truck + "/Widget/Items/commonItem" + row + "/Btn_LevelUp";
    }

    static int Int(JsonElement e, string path)
    {
        // Each dot-separated key goes one level deeper, so "farm1.trans0.cap_lv" reads farm1, then
        // trans0, then cap_lv. A missing key throws.
        foreach (string key in path.Split('.')) e = e.GetProperty(key);
        return e.GetInt32();
    }

    [Fact]
    public void TheBodyLevelsUpForItsCoinRewardAndNotWithoutTheExperience()
    {
        using var game = Prepared(save => save["host_exp"] = 90);
        game.Send("click ui_mainmenu_hud/Widget/CB/Btn_HostReaper");
        game.Send("wait 1");
        // 90 experience is enough to go from Lv.1 to Lv.2, whose reward is 50 coins.
        Assert.Contains("Txt_Desc \"+50\"", Click(game, Reaper + "LevelInfo/Btn_LevelUp"));
        Assert.DoesNotContain("ui_levelup_reward", Click(game, "ui_levelup_reward/Widget/Buttons/Btn_Get"));
        Click(game, Reaper + "Btn_Close");
        game.Send("wait 0.5");
        string refused = Click(game, "ui_mainmenu_hud/Widget/CT/HostReaperInfo/Btn_HostLevelUp"); // 90 of the 210 for Lv.3
        Assert.Contains("Text \"Not enough experience\"", refused);
        Assert.DoesNotContain("ui_levelup_reward", refused);
        game.Quit();
        Assert.Equal(2, Int(game.Save(), "host_part_level_0"));
        // The 50 coins are all from the level-up reward, because the save starts without money.
        Assert.Equal(50, Int(game.Save(), "money"));
    }

    [Fact]
    public void BladeAndWheelCostCoinsAndStopAtTheBodyLevel()
    {
        // 114 coins cover the blade's 64 and the wheel's 50 exactly. The blade is 2 against a body
        // of 3, so it can rise only once.
        using var game = Prepared(save => { save["host_part_level_0"] = 3; save["host_exp"] = 210; save["host_part_level_1"] = 2; save["money"] = 114; });
        game.Send("click ui_mainmenu_hud/Widget/CB/Btn_HostReaper");
        game.Send("wait 1");
        game.Send("click " + Reaper + "ToggleGroup/Toggle_Blade");
        game.Send("click " + Reaper + "LevelInfo/Btn_LevelUp"); // 64 coins
        Assert.Contains("Text \"Blade and wheels cannot go above the body level\"", Click(game, Reaper + "LevelInfo/Btn_LevelUp"));
        game.Send("click " + Reaper + "ToggleGroup/Toggle_Wheel");
        game.Send("click " + Reaper + "LevelInfo/Btn_LevelUp"); // 50 coins
        Assert.Contains("Text \"Not enough coins\"", Click(game, Reaper + "LevelInfo/Btn_LevelUp"));
        game.Quit();
        var save = game.Save();
        Assert.Equal(3, Int(save, "host_part_level_1"));
        Assert.Equal(2, Int(save, "host_part_level_2"));
        // 114 - 64 - 50 = 0, and neither refused click cost anything.
        Assert.Equal(0, Int(save, "money"));
    }

    [Fact]
    public void ASkinIsPickedFromTheListUnlessItIsLocked()
    {
        using var game = Prepared(save => { save["host_part_level_0"] = 6; save["host_exp"] = 810; });
        game.Send("click ui_mainmenu_hud/Widget/CB/Btn_HostReaper");
        game.Send("wait 1");
        // "Row(Clone)" matches the first cloned row, which the test treats as the list's second
        // row.
        string list = Reaper + "Levels/Scroll View/Viewport/Content/Row(Clone)"; // the second row: the body's Lv.6 skin, the wheel's Lv.4 skin
        game.Send("click " + list);
        game.Send("click " + Reaper + "ToggleGroup/Toggle_Wheel");
        Assert.Contains("Text \"Wheels skin unlocks at Lv.4\"", Click(game, list));
        game.Quit();
        Assert.Equal(2, Int(game.Save(), "host_part_skin_0"));
        // Only the body's skin changed. The wheel keeps skin 1 because it is below Lv.4.
        Assert.Equal(1, Int(game.Save(), "host_part_skin_2"));
    }

    [Fact]
    public void TheBoxPriceRisesForThisFarmAndAnotherPickedInTheBottomBar()
    {
        using var game = Prepared(save => { save["money"] = 200; save["farm2"]["unlocked"] = 1; });
        game.Send("click ui_mainmenu_hud/Widget/CB/Btn_BoxLevel");
        game.Send("wait 1");
        string levelUp = Props + "subpanels/ui_box/Widget/Items/commonItem/Btn_LevelUp";
        game.Send("click " + levelUp); // farm 1: 40 coins
        game.Send("click " + Props + "Img_BottomBar/Scroll View/Viewport/Content/farm_2/ToggleItem");
        Assert.Contains("Txt_Name \"Flour\"", Click(game, levelUp)); // farm 2: 120 coins
        Assert.Contains("Text \"Not enough coins\"", Click(game, levelUp));
        game.Quit();
        var save = game.Save();
        Assert.Equal(2, Int(save, "farm1.package_sell_lv"));
        Assert.Equal(2, Int(save, "farm2.package_sell_lv"));
        // 200 - 40 - 120 = 40, which is too little for farm 2's next level.
        Assert.Equal(40, Int(save, "money"));
    }

    [Fact]
    public void TrucksGainCapacityLoadTimeAndTripTime()
    {
        using var game = Prepared(save => save["money"] = 120);
        game.Send("click ui_mainmenu_hud/Widget/CB/Btn_Transporter");
        game.Send("wait 1");
        for (int row = 1; row <= 3; row++)
            game.Send("click " + TransRow(1, row)); // 30 coins each
        game.Send("click " + Props + "ToggleGroup/Toggle_Trans2");
        game.Send("click " + TransRow(2, 1));
        Assert.Contains("Text \"Not enough coins\"", Click(game, TransRow(2, 2)));
        game.Quit();
        var farm = game.Save().GetProperty("farm1");
        // Truck 0 rose in all three rows. Truck 1 rose only in capacity, because the load row was
        // refused.
        Assert.Equal(new[] { 2, 2, 2, 2, 1 }, new[] { Int(farm, "trans0.cap_lv"), Int(farm, "trans0.load_lv"), Int(farm, "trans0.cd_lv"), Int(farm, "trans1.cap_lv"), Int(farm, "trans1.load_lv") });
    }

    [Fact]
    public void DiamondsRecallATruckThatIsAwayIfThereAreEnough()
    {
        using var game = Prepared(save =>
        {
            save["diamond"] = 7;
            // The save's offline_time serves as the present for the trucks' timestamps.
            double now = save["offline_time"].GetValue<double>();
            for (int t = 0; t < 2; t++)
            {
                var truck = save["farm1"]["trans" + t];
                truck["cur_state"] = 3; // CD: away
                truck["s_b_t"] = now;
                truck["state_end_timestamp"] = now + 270 + 300 * t; // 5 and 10 diamonds
                truck["box_loaded_cnt"] = 4;
            }
        });
        game.Send("click ui_mainmenu_hud/Widget/CB/Btn_Transporter");
        game.Send("wait 1");
        game.Send("click " + Props + "ToggleGroup/Toggle_Trans2");
        Assert.Contains("Txt_Cost \"10\"", Click(game, Props + "subpanels/ui_transporter2/Widget/Btn_Recall"));
        // Recalling truck 2 costs 10 and only 7 diamonds are held, so the diamonds stay at 7.
        Assert.Contains("Text \"Not enough gems\"", Click(game, "ui_msgbox/Widget/CostDiamond/Btn_Yes"));
        game.Send("click " + Props + "ToggleGroup/Toggle_Trans1");
        game.Send("click " + Props + "subpanels/ui_transporter1/Widget/Btn_Recall");
        game.Send("click ui_msgbox/Widget/CostDiamond/Btn_Yes");
        game.Quit();
        var save = game.Save();
        Assert.Equal(2, Int(save, "diamond"));
        Assert.Equal(0, Int(save, "farm1.trans0.cur_state"));
        // Truck 0 is back home. Truck 1 is still away after its refused recall.
        Assert.Equal(3, Int(save, "farm1.trans1.cur_state"));
    }

    [Fact]
    public void AutoReapersAreBoughtInTurnThenAppearReapAndLevelUp()
    {
        // The host reaper works in farm 2, so farm 1's camera is free and only the auto reapers reap there.
        // 16776 coins: the four reapers (200, 900, 3500, 12000) and two level-ups (80, 96).
        using var game = Prepared(save => { save["money"] = 16776; save["farm2"]["unlocked"] = 1; save["host_reaper_in_farmId"] = 2; });
        game.Send("click ui_mainmenu_hud/Widget/CB/Btn_Auto");
        game.Send("wait 1");
        // The auto reapers must be bought in order, so index 1 is refused before index 0.
        Assert.Contains("Text \"Buy auto harvester 1 first\"", Click(game, Auto + "1/Btn_Buy"));
        game.Send("click " + Auto + "0/Btn_Buy");
        Assert.Equal("ok\n", game.Send("hold " + Auto + "0/Btn_LevelUp 1")); // held down: it levels up again and again
        game.Send("click " + Auto + "1/Btn_Buy");
        game.Send("click " + Auto + "2/Btn_Buy");
        // A click on a button outside the scroll viewport is answered "blocked: ", not "ok".
        Assert.StartsWith("blocked: ", game.Send("click " + Auto + "3/Btn_Buy")); // below the list's viewport
        game.Send("drag 360 300 360 600 0.5"); // the list scrolls up
        game.Send("click " + Auto + "3/Btn_Buy");
        // All 16776 coins are spent by this point, so the level-up is refused.
        Assert.Contains("Text \"Not enough coins\"", Click(game, Auto + "3/Btn_LevelUp"));
        game.Send("click " + Props + "Btn_Close");
        game.Send("wait 1");
        game.Send("drag 100 600 600 600 1"); // pan to the new reaper at the field's left edge
        game.Send("drag 100 600 600 600 1");
        // Tapping the reaper in the field opens its auto page.
        Assert.Equal("ok\n", game.Send("tap AutoReaper1/HitRoot"));
        game.Send("wait 1");
        Assert.Contains("Toggle_Auto [Toggle] isOn=true", game.Send("screen"));
        game.Send("wait 20");
        game.Quit();
        var save = game.Save();
        // the first bought, then levelled up once at the long press and once at the release
        Assert.Equal(new[] { 3, 1, 1, 1 }, new[] { Int(save, "farm1.auto0.lv"), Int(save, "farm1.auto1.lv"), Int(save, "farm1.auto2.lv"), Int(save, "farm1.auto3.lv") });
        // The experience comes from the auto reapers' cutting during the 20-second wait.
        Assert.True(Int(save, "host_exp") > 0);
    }

    [Fact]
    public void TheBottomBarCentresTheOpenFarmAndADragPicksTheFarmLeftAtItsCentre()
    {
        using var game = Prepared(save => { for (int farm = 2; farm <= 6; farm++) save["farm" + farm]["unlocked"] = 1; save["last_scene_id"] = 5; });
        string bar = Props + "Img_BottomBar/Scroll View/Viewport/Content/farm_";
        game.Send("click ui_mainmenu_hud/Widget/CB/Btn_BoxLevel");
        game.Send("wait 1");
        // The open farm, 5, is centred and clickable. Farm 2 is off-screen to the left.
        Assert.Equal("ok\n", game.Send("click " + bar + "5/ToggleItem"));
        Assert.StartsWith("blocked: ", game.Send("click " + bar + "2/ToggleItem")); // off the screen's left edge
        game.Send("drag 300 70 450 70 0.5"); // one item to the right: farm 4's
        game.Send("wait 1");
        // Sunflower Seeds is the name shown once farm 4 is picked.
        Assert.Contains("Txt_Name \"Sunflower Seeds\"", game.Send("screen"));
        game.Quit();
    }

    [Fact]
    public void AFarmUnlocksFromTheOverviewOnceTheBodyLevelIsMet()
    {
        using var game = Prepared(save => { save["last_scene_id"] = 0; save["host_part_level_0"] = 4; save["host_exp"] = 560; });
        game.Send("tap Farm2"); // needs body Lv.5
        game.Send("wait 1");
        string refused = Click(game, "ui_farm_unlock/Widget/Btn_Unlock");
        Assert.Contains("Text \"Farm unlock conditions not met\"", refused);
        // A two-space indent marks the panel at top level, so the refused unlock leaves it open.
        Assert.Contains("  ui_farm_unlock", refused);
        game.Send("click ui_farm_unlock/Widget/Btn_Close");
        game.Send("click ui_mainmenu_hud/Widget/CT/HostReaperInfo/Btn_HostLevelUp");
        // Taking the reward brings the body to Lv.5, which meets farm 2's condition.
        game.Send("click ui_levelup_reward/Widget/Buttons/Btn_Get");
        game.Send("tap Farm2");
        game.Send("wait 1");
        // After a successful unlock, the panel is no longer on the screen.
        Assert.DoesNotContain("  ui_farm_unlock", Click(game, "ui_farm_unlock/Widget/Btn_Unlock"));
        game.Quit();
        Assert.Equal(1, Int(game.Save(), "farm2.unlocked"));
        Assert.Equal(100, Int(game.Save(), "money")); // the Lv.4 reward
    }
}
