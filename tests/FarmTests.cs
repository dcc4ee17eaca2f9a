/*
 * Drives the game through HostRun by sending it text commands such as wait, click on a UI path,
 * tap on a scene object, drag, pinch and screen, and reading their replies. Each test starts a
 * fresh run, some from a save edited beforehand through WithSave, and first clicks
 * ui_login_7days/Button_sign. Checks are made against the screen reply, against files in the save
 * folder, or against properties read with Save(), mostly after Quit.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class FarmTests
{
    // A new game on farm 1, past the 7-day calendar that opens over it.
    static HostRun NewGameOnFarm1()
    {
        // The run is returned undisposed, and every caller takes it with a using declaration.
        var game = new HostRun().Start("--local-time", "--skip-guide");
        game.Send("wait 5");
        game.Send("click ui_login_7days/Button_sign");
        game.Send("wait 1");
        return game;
    }

    static string Camera(HostRun game)
    {
        // Keeps only the camera part of the screen reply, up to the last closing bracket on that
        // line, so two readings differ exactly when that text does.
        return Regex.Match(game.Send("screen"), @"camera \(.*\)").Value;
    }

    [Fact]
    public void TappingAFarmOnTheOverviewEntersItWhenUnlockedElseOffersTheUnlock()
    {
        // Farm 2 is unlocked and farm 3 is left as the save has it, and the run starts on scene 0.
        // So tapping Farm3 must bring up ui_farm_unlock, and tapping Farm2 must end with
        // last_scene_id 2.
        using var game = HostRun.WithSave(save => { save["last_scene_id"] = 0; save["farm2"]["unlocked"] = 1; }).Start("--local-time", "--skip-guide");
        game.Send("wait 5");
        game.Send("click ui_login_7days/Button_sign");
        game.Send("tap Farm3");
        game.Send("wait 1");
        Assert.Contains("  ui_farm_unlock", game.Send("screen"));
        game.Send("click ui_farm_unlock/Widget/Btn_Close");
        game.Send("tap Farm2");
        game.Send("wait 3");
        game.Quit();
        Assert.Equal(2, game.Save().GetProperty("last_scene_id").GetInt32());
    }

    [Fact]
    public void GoingHomeLoadsTheOverviewAndSavesTheFarmsGrass()
    {
        using var game = NewGameOnFarm1();
        string grass = Path.Combine(game.SaveFolder, "farm4_data_1.farm");
        // It is deleted first so that finding it after the Home click shows it was written then.
        File.Delete(grass);
        Assert.Equal("ok\n", game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Home"));
        game.Send("wait 3");
        Assert.True(File.Exists(grass));
        game.Quit();
        Assert.Equal(0, game.Save().GetProperty("last_scene_id").GetInt32());
    }

    [Fact]
    public void DragPansTheCameraWithinTheFarmAndPinchZoomsAndIsSaved()
    {
        using var game = NewGameOnFarm1();
        game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Mode"); // auto: the camera follows no reaper
        game.Send("wait 1");
        string before = Camera(game);
        game.Send("drag 360 600 100 600 1");
        string moved = Camera(game);
        Assert.NotEqual(before, moved);
        // Seven more drags carry the camera to its limit, and the ninth drag must leave the
        // reading unchanged.
        for (int i = 0; i < 7; i++)
            game.Send("drag 360 600 100 600 1");
        string far = Camera(game);
        game.Send("drag 360 600 100 600 1");
        Assert.Equal(far, Camera(game)); // held at the farm's limit
        game.Send("pinch 0.3 1");
        game.Quit();
        // The pinch is checked only through camdist, read from the save after Quit.
        Assert.True(game.Save().GetProperty("camdist").GetDouble() < -10);
    }

    [Fact]
    public void DraggingDrivesTheHostReaperWhichCutsPlantsIntoBoxesWithVibration()
    {
        using var game = NewGameOnFarm1();
        game.Send("drag 360 700 360 900 3");
        game.Send("drag 360 700 200 700 3");
        game.Quit();
        var farm = game.Save().GetProperty("farm1");
        // Boxes may sit in storage or on the loading count, so only their sum must be positive.
        Assert.True(farm.GetProperty("cur_storage").GetInt32() + farm.GetProperty("loading_box_cnt").GetInt32() > 0);
        Assert.True(game.Save().GetProperty("host_exp").GetInt64() > 0);
        Assert.Contains("Haptic", game.Log.ToString());
    }

    [Fact]
    public void ModeSwitchesBetweenManualAndAutoAndSummonBringsTheReaper()
    {
        using var game = HostRun.WithSave(save => { save["farm2"]["unlocked"] = 1; save["host_reaper_in_farmId"] = 2; }).Start("--local-time", "--skip-guide");
        game.Send("wait 5");
        game.Send("click ui_login_7days/Button_sign");
        Assert.Equal("ok\n", game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Summon"));
        game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Mode");
        game.Send("wait 1");
        // The save is read here while paused, before Quit, between the two Mode clicks.
        game.Send("pause");
        Assert.Equal(1, game.Save().GetProperty("host_reaper_in_farmId").GetInt32());
        Assert.Equal(1, game.Save().GetProperty("host_reaper_cur_state").GetInt32());
        game.Send("resume");
        game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Mode");
        game.Quit();
        Assert.Equal(0, game.Save().GetProperty("host_reaper_cur_state").GetInt32());
    }

    [Fact]
    public void WorkersLoadTheTrucksWhichSellTheBoxes()
    {
        using var game = NewGameOnFarm1();
        game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Mode");
        // This is the gold shown after signing in, taken from the Text line under Img_Gold in the
        // screen reply.
        long signed = long.Parse(Regex.Match(game.Send("screen"), @"Img_Gold\n\s+Text ""(\d+)""").Groups[1].Value);
        game.Send("wait 180");
        game.Quit();
        int sold = game.Save().GetProperty("farm1").GetProperty("sold_box").GetInt32();
        Assert.True(sold > 0);
        // With 3 boxes sold, money must be exactly signed + 15, so any other income or spending
        // during the wait fails the test.
        Assert.Equal(signed + 5 * sold, game.Save().GetProperty("money").GetInt64()); // farm 1's box sells for 5 coins at level 1
    }

    [Fact]
    public void AReaperPassingAFieldBuffTakesIt()
    {
        using var game = NewGameOnFarm1();
        game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Mode");
        game.Send("wait 300");
        game.Quit();
        var save = game.Save();
        int taken = 0;
        for (int type = 0; type < 3; type++) // the reaper's speed, the loading time, the trip time
        {
            var buff = save.GetProperty("buff" + (type + 1));
            // An e of 0 marks a buff that was never taken, and it is skipped.
            if (buff.GetProperty("e").GetDouble() == 0) continue;
            taken++;
            Assert.Equal(0, buff.GetProperty("d").GetInt32()); // not doubled without the ad
            double lasts = buff.GetProperty("e").GetDouble() - buff.GetProperty("b").GetDouble();
            // For a buff_time of 30, a span of 60.2 rounds to 60 and passes, while 45 would fail.
            Assert.Equal(0, Math.Round(lasts) % zConfig.buff_time[type]); // its own duration, once or again while it lasted
        }
        Assert.True(taken > 0);
    }
}
