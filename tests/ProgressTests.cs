/*
 * Drives the running game through its progress systems (the timed challenge, the Honor
 * achievements and star gifts, and the task tip) and checks both the screen print and the save
 * written at quit. Each test seeds a save, starts the game, gets past the sign-in calendar with
 * Signed, then sends clicks and waits. Rewards are checked by reading the HUD counters with Hud
 * before and after a claim. A test calls Quit before Save, so the assertions read the save as it
 * stands after quitting. Some tests edit that save and start again from it.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

// The challenge, achievements and tasks.
public class ProgressTests
{
    // Past the 7-day calendar that opens over the game.
    static HostRun Signed(HostRun game)
    {
        // The calendar needs these 5 seconds to open. Clicking sign earlier would miss it, and the
        // calendar would then cover the HUD for every later click.
        game.Send("wait 5");
        game.Send("click ui_login_7days/Button_sign");
        game.Send("wait 1");
        return game;
    }

    // The HUD's coins or diamonds ("Img_Gold" / "Img_Diamond").
    static long Hud(HostRun game, string img)
    {
        // The screen print puts the image's Text child on the next, indented line. If the image is
        // missing, the group is empty and long.Parse throws, so the test fails instead of reading
        // a zero.
        return long.Parse(Regex.Match(game.Send("screen"), img + @"\n\s+Text ""(\d+)""").Groups[1].Value);
    }

    /// <summary>
    /// Unix seconds, the same scale as the save's timestamps such as c_start, so an offset like
    /// Now() - 400 means 400 seconds ago.
    /// </summary>
    static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

    // The challenge's real conditions: the guide done (the first save holds it), body Lv.11, two farms with an auto reaper.
    static HostRun ChallengeGame(Action<JsonObject> edit)
    {
        // No --skip-guide is passed, so the guide state comes from the save alone.
        return Signed(HostRun.WithSave(save =>
        {
            save["host_part_level_0"] = 11;
            save["farm2"]["unlocked"] = 1;
            save["farm1"]["auto0"]["lv"] = 1;
            save["farm2"]["auto0"]["lv"] = 1;
            // edit runs after the defaults, so a test can override any of them. The locked test
            // uses this to put the body level back to 10.
            edit(save);
        }).Start("--local-time"));
    }

    [Fact]
    public void TheChallengeStartsFromTheHudShowsProgressAndMetTargetsPayCoinsAndTwoDiamonds()
    {
        // The empty edit keeps the defaults, which meet every condition for starting.
        using var game = ChallengeGame(save => { });
        game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Challenge1");
        Assert.Contains("Btn_Start", game.Send("screen"));
        game.Send("click ui_challenge/Widget/Btn_Start");
        // Ten seconds let the running challenge put its info panel up with a count of the form
        // n/m.
        game.Send("wait 10");
        Assert.Matches(@"InfoPanel_Challenge\n.*Time left.*\n\s+Txt_Info1 "".*\d+/\d+", game.Send("screen"));
        game.Quit();
        var started = game.Save();
        // c_coin is the coin reward chosen at the start. The win dialog must show this same number
        // and the HUD must rise by it.
        long coin = started.GetProperty("c_coin").GetInt64();
        Assert.True(started.GetProperty("c_n1").GetInt32() > 0 && started.GetProperty("c_n2").GetInt32() > 0);

        // Copying each target c_n1 and c_n2 into c_c1 and c_c2 marks both targets as met without
        // playing. The HUD then offers Btn_Challenge2 instead of Btn_Challenge1.
        using var again = Signed(game.EditSave(save => { save["c_c1"] = save["c_n1"].GetValue<int>(); save["c_c2"] = save["c_n2"].GetValue<int>(); }).Start("--local-time"));
        long gold = Hud(again, "Img_Gold"), diamond = Hud(again, "Img_Diamond");
        again.Send("click ui_mainmenu_hud/Widget/LT/Btn_Challenge2");
        Assert.Matches("Reward\n\\s+Txt_Coin \"" + coin + "\"\n\\s+Txt_Diamond \"2\"", again.Send("screen")); // what the win pays
        again.Send("click ui_challenge/Widget/Btn_GetReward");
        Assert.Equal(gold + coin, Hud(again, "Img_Gold"));
        Assert.Equal(diamond + 2, Hud(again, "Img_Diamond"));
        again.Quit();
        // The third argument is a precision in decimal places, so the gap between the challenge's
        // end and the next one must be 1800 seconds.
        Assert.Equal(1800, again.Save().GetProperty("c_next").GetDouble() - again.Save().GetProperty("c_end").GetDouble(), 3);
    }

    [Fact]
    public void TimeUpWithTargetsUnmetOpensTheFailureTipAndCancelPutsTheNextChallengeAMinuteAway()
    {
        using var game = ChallengeGame(save =>
        {
            // A start 400 seconds back is past the time limit, as this test expects. Targets of
            // 100 leave c_f1 = 2 and c_f2 = 1 far short, so the game starts straight into the
            // failure tip.
            save["c_start"] = Now() - 400; save["c_f1"] = 2; save["c_f2"] = 1;
            save["c_n1"] = 100; save["c_n2"] = 100; save["c_coin"] = 100; save["c_diamond"] = 2;
        });
        Assert.Contains("Txt_Title \"Challenge failed\"", game.Send("screen"));
        game.Send("click ui_challenge_tip/Widget/Btn_OK");
        game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Challenge1"); // the failure's minute is over
        game.Send("click ui_challenge/Widget/Btn_Start");
        game.Send("wait 1");
        game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Challenge1");
        // The pattern spans several lines with [\s\S]*, because progress, coin reward, the
        // Btn_Processing button and its time-left text are separate entries in the print.
        Assert.Matches(@"Txt_Progress "".*\d+/\d+.*""[\s\S]*Txt_Coin ""\d+""[\s\S]*Btn_Processing \[Button\]\n\s+Txt_TimeLimit ""Time left", game.Send("screen")); // the running challenge
        game.Send("click ui_challenge/Widget/Btn_Cancel");
        Assert.Contains("Challenge abandoned", game.Send("screen"));
        game.Quit();
        // Cancelling sets a 60-second gap to the next challenge, against 1800 after a win. It also
        // clears the coin reward to 0.
        Assert.Equal(60, game.Save().GetProperty("c_next").GetDouble() - game.Save().GetProperty("c_end").GetDouble(), 3);
        Assert.Equal(0, game.Save().GetProperty("c_coin").GetInt64());
    }

    [Fact]
    public void TheChallengeStaysLockedBelowBodyLevel11()
    {
        using var game = ChallengeGame(save => save["host_part_level_0"] = 10);
        string screen = game.Send("screen");
        Assert.Contains("Btn_Honor [Button]", screen); // the HUD's left column, without the challenge
        // The challenge has two HUD buttons, Btn_Challenge1 and Btn_Challenge2, and neither may
        // appear at level 10.
        Assert.DoesNotContain("Btn_Challenge", screen);
        game.Quit();
    }

    /// <summary>
    /// The achievement panel is nested inside itself in the UI tree, so every click path inside it
    /// starts with this doubled prefix.
    /// </summary>
    const string Achievements = "ui_achievement/Widget/subpanels/ui_achievement/Widget/";

    [Fact]
    public void HonorListsTheNineFarmsPaysACompletedAchievementAndGotoTravels()
    {
        using var game = Signed(HostRun.WithSave(save => save["farm2"]["unlocked"] = 1).Start("--local-time", "--skip-guide"));
        game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Honor");
        game.Send("wait 1");
        // Every farm is listed on the overview whether or not it is unlocked, so nine names appear
        // with only two unlocked.
        Assert.Equal(9, Regex.Matches(game.Send("screen"), "Txt_FarmName").Count);
        game.Send("click ui_achievement/Widget/ToggleGroup/Toggle_Achievement");
        Assert.Contains("Txt_Desc \"Unlock 1 farm\"", game.Send("screen"));
        long gold = Hud(game, "Img_Gold"), diamond = Hud(game, "Img_Diamond");
        // The first Item in the list is the unlock-farm achievement. Two unlocked farms complete
        // its first step.
        game.Send("click " + Achievements + "Scroll View/Viewport/Content/Item/RewardInfo/Btn_Reward");
        Assert.True(Hud(game, "Img_Gold") > gold);
        Assert.Equal(diamond + 2, Hud(game, "Img_Diamond"));
        // After the claim, the same row moves on to the next step of that achievement.
        Assert.Contains("Txt_Desc \"Unlock 2 farms\"", game.Send("screen"));
        game.Send("click ui_achievement/Widget/ToggleGroup/Toggle_Overview");
        // Item(Clone) addresses the first cloned overview row. Its Goto must travel to farm 2,
        // which is checked through last_scene_id at the end.
        game.Send("click ui_achievement/Widget/subpanels/ui_overview/Widget/Scroll View/Viewport/Content/Item(Clone)/Info/Btn_Goto");
        game.Send("wait 3");
        game.Quit();
        Assert.Equal(2, game.Save().GetProperty("last_scene_id").GetInt32());
        // got counts the steps claimed for a1, so exactly one claim was recorded.
        Assert.Equal(1, game.Save().GetProperty("achievement").GetProperty("a1").GetProperty("got").GetInt32());
    }

    [Fact]
    public void AnUnfinishedAchievementIsRefusedAndEachReachedGiftPaysOnce()
    {
        // Every achievement claimed but the body level's: 33 of 36 stars, enough for two gifts.
        using var game = Signed(HostRun.WithSave(save =>
        {
            // Achievement types run from a1 to a12. Type 2 stays at 0, type 1 is at 9, type 3 at 6
            // and the other nine at 4. This leaves only type 2 unclaimed.
            var got = new JsonObject();
            for (int type = 1; type <= 12; type++)
                got["a" + type] = new JsonObject { ["got"] = type == 1 ? 9 : type == 2 ? 0 : type == 3 ? 6 : 4 };
            save["achievement"] = got;
        }).Start("--local-time", "--skip-guide"));
        game.Send("click ui_mainmenu_hud/Widget/LT/Btn_Honor");
        game.Send("wait 1");
        game.Send("click ui_achievement/Widget/ToggleGroup/Toggle_Achievement");
        long diamond = Hud(game, "Img_Diamond");
        // This first list row is the one achievement left unfinished, so the click must be refused
        // and pay nothing.
        game.Send("click " + Achievements + "Scroll View/Viewport/Content/Item/RewardInfo/Btn_Reward");
        string mark = "click " + Achievements + "Progress/Slider/Mark/RawImg_Mark";
        game.Send(mark + "1/Btn_Get");
        // The repeated click on gift 1 must be refused as already received, so it pays only once.
        game.Send(mark + "1/Btn_Get");
        game.Send(mark + "2/Btn_Get");
        // Gift 3 needs more stars than the seeded save holds.
        game.Send(mark + "3/Btn_Get");
        string screen = game.Send("screen");
        Assert.Contains("Goal not reached yet", screen);
        Assert.Contains("Gift already received", screen);
        Assert.Contains("Not enough stars for this gift", screen);
        // Only gifts 1 and 2 paid, 20 and 50 diamonds. The refused clicks added nothing.
        Assert.Equal(diamond + 20 + 50, Hud(game, "Img_Diamond"));
        game.Quit();
        // achievement_gift counts the gifts taken. a2 still at 0 shows that the refused claim
        // wrote nothing.
        Assert.Equal(2, game.Save().GetProperty("achievement_gift").GetInt32());
        Assert.Equal(0, game.Save().GetProperty("achievement").GetProperty("a2").GetProperty("got").GetInt32());
    }

    [Fact]
    public void ADoneTaskPaysOnGetDoubleAfterTheAdAndGoOpensTheUpgradeItNames()
    {
        // 50 corn boxes sold: "Corn for sale" (10, coins) and "Corn trader" (50, 5 diamonds) are done.
        using var game = Signed(HostRun.WithSave(save => save["farm1"]["sold_box"] = 50).Start("--local-time", "--skip-guide"));
        // The task tip sits on the HUD and names the first task ready to claim.
        Assert.Contains("Txt_Desc \"Corn for sale\"", game.Send("screen"));
        game.Send("click ui_tasktip/Btn_Go");
        string info = game.Send("screen");
        Assert.Matches(@"Txt_Desc ""Sell 10 boxes from the Corn Farm""\n.*\n.*\n\s+Txt_Value ""10/10""", info);
        // The task's coin reward is read from the info panel's "+N" before claiming. The HUD must
        // then rise by exactly that amount.
        long reward = long.Parse(Regex.Match(info, @"Reward\n\s+RawImg_Icon\n\s+Txt_Value ""\+(\d+)""").Groups[1].Value);
        long gold = Hud(game, "Img_Gold");
        game.Send("click ui_taskinfo/Widget/Btn_Get");
        Assert.Equal(gold + reward, Hud(game, "Img_Gold"));

        // The one-second wait lets the tip switch to the next task before Go is clicked again.
        game.Send("wait 1");
        long diamond = Hud(game, "Img_Diamond");
        game.Send("click ui_tasktip/Btn_Go");
        Assert.Contains("Txt_Title \"Corn trader\"", game.Send("screen"));
        // Btn_Watch is a child of Btn_Get. Choosing it plays the ad and pays twice the task's 5
        // diamonds.
        game.Send("click ui_taskinfo/Widget/Btn_Get/Btn_Watch");
        game.Send("wait 1");
        Assert.Equal(diamond + 2 * 5, Hud(game, "Img_Diamond"));

        game.Send("wait 1");
        game.Send("click ui_tasktip/Btn_Go"); // "A helping hand": the Corn Farm's auto reaper page
        game.Send("click ui_taskinfo/Widget/Btn_Go");
        game.Send("wait 1");
        string screen = game.Send("screen");
        // Go on a task for the farm already loaded opens the named page in place and shows this
        // notice instead of travelling.
        Assert.Contains("You are already on this farm", screen);
        Assert.Contains("Toggle_Auto [Toggle] isOn=true", screen);
        game.Quit();
        var states = game.Save().GetProperty("task_states");
        // Tasks 1 and 4 are the two claimed above. State 3 is what a claimed task holds, the same
        // value the overview test seeds for a claimed "Corn for sale".
        Assert.Equal(3, states.GetProperty("1").GetProperty("state").GetInt32());
        Assert.Equal(3, states.GetProperty("4").GetProperty("state").GetInt32());
    }

    [Fact]
    public void OnTheOverviewTheTrackedTaskIsOnAnUnlockedFarmAndGoTravelsThere()
    {
        // "Corn for sale" claimed: "A helping hand" (the Corn Farm's auto reaper page) is next.
        using var game = Signed(HostRun.WithSave(save => { save["last_scene_id"] = 0; save["task_states"] = new JsonObject { ["1"] = new JsonObject { ["id"] = 1, ["state"] = 3 } }; }).Start("--local-time", "--skip-guide"));
        // last_scene_id 0 starts the game on the overview. The tip shows the farm that the tracked
        // task belongs to.
        Assert.Matches(@"Txt_Tip ""Corn""\n\s+Txt_Desc ""A helping hand""", game.Send("screen"));
        game.Send("click ui_tasktip/Btn_Go");
        game.Send("click ui_taskinfo/Widget/Btn_Go");
        // Four seconds allow the scene to load after the travel, before the auto reaper page is
        // checked.
        game.Send("wait 4");
        Assert.Contains("Toggle_Auto [Toggle] isOn=true", game.Send("screen"));
        game.Quit();
        Assert.Equal(1, game.Save().GetProperty("last_scene_id").GetInt32());
        Assert.False(game.Save().GetProperty("task_states").TryGetProperty("11", out _)); // the Tomato Farm's tasks wait for it
    }
}
