/*
 * Runs the game's reward offers and checks the coins, diamonds, buffs and save fields they change,
 * counting the showAd lines in the log to confirm an ad played. Farm1 gives most tests a started
 * game on farm 1 with the calendar signed. TakeOffer finds an offer's HUD button with PathOf, then
 * opens and accepts it. Number and Gold pull numbers out of the indented screen print. Offline
 * earnings, the sign-in calendar and the level-up reward are also tested across restarts that
 * share one save folder, which EditSave changes between runs.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class RewardTests
{
    // A game on farm 1 (new, or from a save that edit prepares), past the 7-day calendar.
    static HostRun Farm1(Action<JsonObject> edit = null)
    {
        // A null edit starts a brand-new game. Otherwise the edited save is used.
        var game = (edit == null ? new HostRun() : HostRun.WithSave(edit)).Start("--local-time", "--skip-guide");
        game.Send("wait 5");
        game.Send("click ui_login_7days/Button_sign");
        return game;
    }

    // The click path of the UI object called name in a screen print: its parents by indentation.
    static string PathOf(string screen, string name)
    {
        string[] lines = screen.Split('\n');
        // The name must be followed by a space or the end of the line, so Btn_Gain cannot match
        // Btn_GainMoney. The first line found wins.
        int at = Array.FindIndex(lines, l => Regex.IsMatch(l, @"^\s*" + name + @"( |$)"));
        Assert.True(at >= 0, name + " not on the screen");
        string path = name;
        // The loop walks upward and treats each line indented less than the current one as the
        // next parent. It stops once it reaches an indent of 2. For example, a button at indent 6
        // below a widget at 4 and a panel at 2 gives panel/widget/button, and lines at indent 0
        // never join the path.
        for (int indent = lines[at].Length - lines[at].TrimStart().Length, i = at - 1; indent > 2; i--)
        {
            int own = lines[i].Length - lines[i].TrimStart().Length;
            // A parent line's first word is its name. The rest, such as [Button], is dropped.
            if (own < indent) { path = lines[i].Trim().Split(' ')[0] + "/" + path; indent = own; }
        }
        return path;
    }

    static long Number(string screen, string pattern)
    {
        return long.Parse(Regex.Match(screen, pattern).Groups[1].Value);
    }

    static long Gold(HostRun game)
    {
        return Number(game.Send("screen"), @"Img_Gold\n\s+Text ""(\d+)""");
    }

    // Opens the offer behind a HUD button and accepts it (the ad plays); returns the dialog as shown.
    static string TakeOffer(HostRun game, string button)
    {
        // A click reply other than "ok" means the button was missing or blocked, so the test stops
        // here.
        Assert.Equal("ok\n", game.Send("click " + PathOf(game.Send("screen"), button)));
        // The dialog is captured before accepting, because accepting can change or close it.
        string dialog = game.Send("screen");
        Assert.Equal("ok\n", game.Send("click ui_encouragement/Widget/Btn_Yes"));
        // This wait gives the ad time to play and its reward time to land.
        game.Send("wait 1");
        return dialog;
    }

    [Fact]
    public void DoublePriceOfferPlaysTheAdDoublesTheGainAndStaysOpenWithCountAndTimeLeft()
    {
        using var game = Farm1();
        long perMinute = Number(game.Send("screen"), @"Img_Bg1\n\s+Text ""(\d+) coins/min""");
        // The count in the dialog taken before accepting is 0 of 30. The dialog printed after the
        // ad must show 1.
        Assert.Contains("Txt_Count \"0/30\"", TakeOffer(game, "Btn_PriceUp"));
        string dialog = game.Send("screen");
        Assert.Contains("Txt_Count \"1/30\"", dialog);
        // The boost lasts about ten minutes, and a second or so has passed, so the time left reads
        // 9 minutes and 50-something seconds.
        Assert.Matches(@"Txt_Time ""Time left: 9m5\ds""", dialog);
        Assert.Equal(2 * perMinute, Number(dialog, @"Img_Bg1\n\s+Text ""(\d+) coins/min"""));
        game.Send("click ui_encouragement/Widget/Btn_Close");
        Assert.DoesNotContain("ui_encouragement", game.Send("screen"));
        game.Quit();
        Assert.Contains("[MSDK] showAd", game.Log.ToString());
        var offer = game.Save().GetProperty("encourage1");
        Assert.Equal(1, offer.GetProperty("already_cnt").GetInt32());
        // The saved end minus the last use falls within 590 to 600 seconds, matching the boost of
        // about ten minutes.
        Assert.InRange(offer.GetProperty("end_time").GetDouble() - offer.GetProperty("last_time").GetDouble(), 590, 600); // the close came after
    }

    [Fact]
    public void WithAPileOfBoxesTheFillOfferSendsTheTrucksAndTheRecallOfferBringsThemBack()
    {
        // 100 boxes are stored as 200 units each, which is enough to fill both trucks.
        using var game = Farm1(save => save["farm1"]["cur_storage"] = 200 * 100); // 100 boxes
        Assert.DoesNotContain("Btn_TransportRecall", game.Send("screen")); // no truck away yet
        TakeOffer(game, "Btn_FillTrans");
        string screen = game.Send("screen");
        // Both trucks show a trip progress bar once they have been sent out full.
        Assert.Contains("Transporter_CD_Progress_0", screen);
        Assert.Contains("Transporter_CD_Progress_1", screen);
        Assert.Contains("Text \"Trucks filled\"", screen);
        TakeOffer(game, "Btn_TransportRecall");
        screen = game.Send("screen");
        Assert.DoesNotContain("Transporter_CD_Progress", screen);
        // After the recall, the trip bars are gone and truck 0 shows its load bar again.
        Assert.Contains("Transporter_LoadCap_Progress_0", screen);
        game.Quit();
        // Two accepted offers give two ads.
        Assert.Equal(2, Regex.Matches(game.Log.ToString(), @"\[MSDK\] showAd").Count);
    }

    [Fact]
    public void TimedOffersShowAfterTheirCooldownsAndGiveCoinsReapAllAndSpeedUpAndCancelRestartsTheCooldown()
    {
        using var game = Farm1();
        // 225 seconds is enough for the four offers below to appear but not for the recall.
        game.Send("wait 225");
        string screen = game.Send("screen");
        foreach (string button in new[] { "Btn_GainMoney", "Btn_ReapAll", "Btn_ReaperSpeedUp", "Btn_FillTrans" })
            Assert.Contains(button + " [Button]", screen);
        Assert.DoesNotContain("Btn_TransportRecall", screen); // its 255 s have not passed

        game.Send("click " + PathOf(screen, "Btn_FillTrans"));
        // Cancelling the fill offer plays no ad. It hides both its dialog and its HUD button, so
        // the button stays gone while its cooldown restarts.
        game.Send("click ui_encouragement/Widget/Btn_Cancel");
        game.Send("wait 1");
        screen = game.Send("screen");
        Assert.DoesNotContain("Btn_FillTrans", screen);
        Assert.DoesNotContain("ui_encouragement", screen);

        long gold = Gold(game);
        // The reward is read from the dialog captured before accepting, and the gold must rise by
        // exactly that amount.
        long reward = Number(TakeOffer(game, "Btn_GainMoney"), @"Txt_Detail ""\+(\d+)""");
        Assert.True(reward > 0);
        Assert.Equal(gold + reward, Gold(game));

        TakeOffer(game, "Btn_ReaperSpeedUp");
        screen = game.Send("screen");
        Assert.Matches(@"Img_ReaperSpeedUp\n\s+Progress", screen);
        Assert.DoesNotContain("Btn_ReaperSpeedUp", screen);

        TakeOffer(game, "Btn_ReapAll");
        // pause makes the game write its save, so the storage can be read while the game is still
        // running.
        game.Send("pause");
        // A full field is taken as 4900 units. The allowance of two boxes of 200 each gives a
        // bound of 4500.
        Assert.True(game.Save().GetProperty("farm1").GetProperty("cur_storage").GetInt64() >= 4900 - 2 * 200); // the whole field, less what the workers took
        game.Send("resume");
        screen = game.Send("screen");
        Assert.DoesNotContain("Btn_GainMoney", screen);
        Assert.DoesNotContain("Btn_ReapAll", screen);
        game.Quit();
        // The fill offer was cancelled without an ad, so only money, speed-up and reap-all count,
        // which makes three.
        Assert.Equal(3, Regex.Matches(game.Log.ToString(), @"\[MSDK\] showAd").Count);
    }

    [Fact]
    public void APickedUpBuffOffersTheDoubleWhoseAdDoublesIt()
    {
        // Buffs show from body level 2; the reaper and two auto reapers drive over them by themselves.
        using var game = Farm1(save =>
        {
            save["guide2"] = 1004; // the challenge guide and the diamond-recall guide finished: CanSeeDouble
            save["guide3"] = 3006;
            save["host_part_level_0"] = 2;
            save["host_exp"] = 90;
            save["host_reaper_cur_state"] = 1;
            save["farm1"]["auto0"]["lv"] = 1;
            save["farm1"]["auto1"]["lv"] = 1;
        });
        string screen = "";
        // Each pass waits 10 seconds and then prints the screen. At most 60 passes means about 10
        // minutes before the loop gives up with the last print.
        for (int i = 0; i < 60 && !screen.Contains("ui_buffinfo"); i++) // half of the pick-ups offer it
            screen = game.Send("wait 10") + game.Send("screen");
        Assert.Contains("Txt_Duration \"Lasts 2m", screen);
        game.Send("click ui_buffinfo/Widget/Btn_Yes");
        // pause writes the buffs to the save for reading.
        game.Send("pause");
        var save = game.Save();
        Assert.Contains(new[] { "buff1", "buff2", "buff3" }, name =>
        {
            var buff = save.GetProperty(name);
            // Any one of the three buff slots is enough. It must have d set to 1 and a span from b
            // to e of at least 120 seconds, the 2 minutes shown.
            return buff.GetProperty("d").GetInt32() == 1 && buff.GetProperty("e").GetDouble() - buff.GetProperty("b").GetDouble() >= 120;
        });
        game.Quit();
        Assert.Contains("[MSDK] showAd", game.Log.ToString());
    }

    [Fact]
    public void OfflineEarningsShowAfterMoreThan30sAwayAndAreTakenOnceOrTwiceAfterTheAd()
    {
        // Moving the saved quit time an hour back makes the start count as an hour away.
        using var game = HostRun.WithSave(save => save["offline_time"] = (double)save["offline_time"] - 3600).Start("--local-time", "--skip-guide");
        game.Send("wait 2");
        string screen = game.Send("screen");
        long amount = Number(screen, @"Detail\n\s+Txt_Desc ""\+(\d+)""");
        long gold = Number(screen, @"Img_Gold\n\s+Text ""(\d+)""");
        Assert.True(amount > 0);
        game.Send("click ui_offline/Widget/Btn_Yes");
        Assert.Equal(gold + amount, Gold(game));
        game.Send("pause");
        // The pause and resume are immediate, so the absence is under the 30 seconds that earnings
        // need and no dialog opens.
        game.Send("resume"); // back at once: nothing to pay
        game.Send("wait 1");
        Assert.DoesNotContain("ui_offline", game.Send("screen"));
        game.Quit();

        // The edit runs on the save folder after the first run has quit. The second run starts
        // from that folder.
        game.EditSave(save => save["offline_time"] = (double)save["offline_time"] - 3600);
        using var next = new HostRun(game.SaveFolder).Start("--local-time", "--skip-guide");
        next.Send("wait 2");
        screen = next.Send("screen");
        amount = Number(screen, @"Detail\n\s+Txt_Desc ""\+(\d+)""");
        gold = Number(screen, @"Img_Gold\n\s+Text ""(\d+)""");
        next.Send("click ui_offline/Widget/Btn_Double");
        // Btn_Double plays the ad and pays twice the shown amount.
        Assert.Equal(gold + 2 * amount, Gold(next));
        next.Quit();
        Assert.Contains("[MSDK] showAd", next.Log.ToString());
    }

    [Fact]
    public void AfterAnAdTheNextAbsenceStillEarnsOffline()
    {
        using var game = Farm1();
        TakeOffer(game, "Btn_PriceUp"); // the ad pauses and resumes the app: that absence pays nothing
        game.Send("click ui_encouragement/Widget/Btn_Close");
        game.Send("pause");
        game.Send("wait 60");
        // 60 seconds paused is well past 30, unlike the ad's own pause, so this absence pays.
        game.Send("resume");
        game.Send("wait 1");
        string screen = game.Send("screen");
        Assert.Contains("Txt_Desc \"You were away for 59s. Earnings counted for 59s.\"", screen);
        Assert.True(Number(screen, @"Detail\n\s+Txt_Desc ""\+(\d+)""") > 0);
        game.Quit();
    }

    [Fact]
    public void TheCalendarPaysTheDaysRewardOnceADay()
    {
        using var game = new HostRun().Start("--local-time", "--skip-guide");
        game.Send("wait 5");
        Assert.Matches(@"day1\n.*\n.*\n\s+unsigned\n\s+text ""Coins""", game.Send("screen"));
        game.Send("click ui_login_7days/Button_sign");
        // A new game starts at 0 gold, so the day-1 coins are the whole HUD value.
        Assert.Equal(114, Gold(game)); // day 1: 600 s of a new farm 1's offline earnings
        game.Send("pause");
        game.Send("resume"); // Online() asks again the same day
        game.Send("wait 1");
        Assert.DoesNotContain("ui_login_7days", game.Send("screen"));
        game.Quit();
        // daily_cnt counts the days signed.
        Assert.Equal(1, game.Save().GetProperty("daily_cnt").GetInt32());

        // Moving daily_time a day back lets the calendar offer the next day when the game starts
        // again.
        game.EditSave(save => { save["daily_cnt"] = 6; save["daily_time"] = (double)save["daily_time"] - 24 * 3600; }); // day 6 signed yesterday
        using var day7 = new HostRun(game.SaveFolder).Start("--local-time", "--skip-guide");
        day7.Send("wait 5");
        Assert.Matches(@"icon1\n\s+sfx", day7.Send("screen")); // day 7 is the one to take
        day7.Send("click ui_login_7days/Button_sign");
        day7.Quit();
        var save = day7.Save();
        Assert.Equal(7, save.GetProperty("daily_cnt").GetInt32());
        // A new game has no diamonds elsewhere in this test, so 30 is what day 7 pays.
        Assert.Equal(30, save.GetProperty("diamond").GetInt64());
        Assert.Equal(8, save.GetProperty("host_skin_directly_unlock_0").GetProperty("0").GetInt32());

        // game.SaveFolder is the folder that day7 also wrote to, so this edit changes the day-7
        // save.
        game.EditSave(save => save["daily_time"] = (double)save["daily_time"] - 24 * 3600);
        using var after = new HostRun(game.SaveFolder).Start("--local-time", "--skip-guide");
        after.Send("wait 6");
        Assert.DoesNotContain("ui_login_7days", after.Send("screen")); // all seven taken
        after.Quit();
    }

    [Fact]
    public void TheLevelUpRewardsDoubleButtonPaysThreeTimesAfterTheAd()
    {
        using var game = Farm1(save => save["host_exp"] = 100);
        long gold = Gold(game);
        game.Send("click ui_mainmenu_hud/Widget/CT/HostReaperInfo/Btn_HostLevelUp");
        // The panel's "+N" is the normal reward. The double button must leave the gold 3 times
        // that amount higher.
        long reward = Number(game.Send("screen"), @"Detail\n\s+Txt_Desc ""\+(\d+)""");
        game.Send("click ui_levelup_reward/Widget/Buttons/Btn_Double");
        string screen = game.Send("screen");
        Assert.Contains("Txt_HostLevel \"Lv.2\"", screen);
        Assert.Equal(gold + 3 * reward, Number(screen, @"Img_Gold\n\s+Text ""(\d+)"""));
        game.Quit();
        Assert.Contains("[MSDK] showAd", game.Log.ToString());
    }
}
