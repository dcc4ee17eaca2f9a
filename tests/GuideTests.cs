using Xunit;

public class GuideTests
{
    const string Hud = "ui_mainmenu_hud/Widget/", Props = "ui_farm_props/Widget/", Reaper = "ui_reaper_main/Widget/";
    const string Tap = "click ui_guide_worker"; // a tap on the guide's overlay, for the steps that go on at a tap

    // Gives the commands and returns the screen after them.
    static string Play(HostRun game, params string[] commands)
    {
        foreach (string command in commands) Assert.Equal("ok\n", game.Send(command));
        return game.Send("screen");
    }

    // Lets time pass until the guide says this.
    static void WaitFor(HostRun game, string text)
    {
        for (int i = 0; i < 60 && !game.Send("screen").Contains(text); i++) game.Send("wait 2");
        Assert.Contains(text, game.Send("screen"));
    }

    // Drives the harvester about the field until the guide's overlay is back (a drag on the overlay would be a tap).
    static void Drive(HostRun game)
    {
        string[] drags = { "drag 360 700 360 900 2", "drag 360 900 200 700 2", "drag 200 700 360 700 2" };
        string screen = "";
        for (int i = 0; i < 150 && !screen.Contains("ui_guide_worker"); i++) screen = Play(game, drags[i % 3]);
        Assert.Contains("ui_guide_worker", screen);
    }

    [Fact]
    public void ANewGameLeadsThePlayerThroughTheTutorialWhichUnlocksTheGameStepByStep()
    {
        using var game = new HostRun().Start("--local-time");
        Assert.DoesNotContain("Btn_BoxLevel", Play(game, "wait 5"));
        Assert.Equal("blocked: " + Hud + "CT/Btn_Setting by ui_guide_worker\n", game.Send("click " + Hud + "CT/Btn_Setting")); // only what the guide shows
        Assert.Matches(@"Img_Gold\n\s+Text ""100""", Play(game, "click ui_guide_reward/Widget/Btn_Get", "wait 0.5"));
        Play(game, Tap);
        Drive(game); // to the first bag, which the camera follows for 3 s
        Play(game, "wait 3.5");
        Drive(game); // to the first box
        Assert.Contains("Btn_BoxLevel", Play(game, Tap)); // step 7: the box page
        Play(game, "click " + Hud + "CB/Btn_BoxLevel", "wait 0.5", "click " + Props + "subpanels/ui_box/Widget/Items/commonItem/Btn_LevelUp",
            "wait 1", "click " + Props + "Btn_Close", "wait 0.5");
        Assert.Contains("ui_reaper_main", Play(game, "click " + Hud + "CB/Btn_HostReaper", "wait 0.5")); // step 10: the harvester panel
        Play(game, Tap);
        Drive(game); // until the harvester can level up
        Play(game, "click " + Hud + "CT/HostReaperInfo/Btn_HostLevelUp", "wait 0.5", "click ui_levelup_reward/Widget/Buttons/Btn_Get",
            "click " + Hud + "CB/Btn_HostReaper", "wait 0.5", "click " + Reaper + "ToggleGroup/Toggle_Blade", "click " + Reaper + "LevelInfo/Btn_LevelUp");
        Assert.Matches("Btn_Transporter(.|\n)*Btn_Auto", Play(game, Tap)); // step 19: trucks and auto harvesters
        Play(game, "wait 0.5", "click " + Hud + "CB/Btn_Transporter", "wait 0.5", "click " + Props + "subpanels/ui_transporter1/Widget/Items/commonItem1/Btn_LevelUp",
            "wait 0.5", Tap);
        Drive(game); // to 200 coins
        Play(game, "click " + Hud + "CB/Btn_Auto", "wait 0.5", "click " + Props + "subpanels/ui_auto/Widget/Scroll View/Viewport/Content/commonItem0/Btn_Buy", Tap);
        WaitFor(game, "Pinch"); // a full truck leaves
        Play(game, "pinch 0.3 1", Tap);
        Drive(game); // to 50 coins
        Assert.Contains("Btn_Mode", Play(game, "click " + Hud + "CB/Btn_HostReaper", "wait 0.5", "click " + Reaper + "ToggleGroup/Toggle_Wheel",
            "click " + Reaper + "LevelInfo/Btn_LevelUp", Tap, Tap, Tap)); // step 36: auto or manual
        Play(game, "wait 0.5", "click " + Hud + "LT/Btn_Mode", Tap);
        WaitFor(game, "speed up the trucks"); // the harvester earns by itself
        Assert.Contains("Btn_Home", Play(game, "click " + Hud + "CB/Btn_Transporter", "wait 0.5",
            "click " + Props + "subpanels/ui_transporter1/Widget/Items/commonItem2/Btn_LevelUp", "wait 0.5")); // step 41: home
        Assert.Contains("ui_farm_unlock", Play(game, "click " + Hud + "LT/Btn_Home", "wait 3", "tap Farm2", "wait 0.5"));
        Play(game, Tap, "tap Farm1", "wait 3", "tap farm_changjing2(Clone)/HitRoot", "wait 0.5", // the box pile
            "click " + Props + "subpanels/ui_box/Widget/Items/commonItem/Btn_LevelUp");
        WaitFor(game, "level up again");
        Play(game, "click " + Hud + "CT/HostReaperInfo/Btn_HostLevelUp", "wait 0.5", "click ui_levelup_reward/Widget/Buttons/Btn_Get");
        for (int i = 51; i < 58; i++) Play(game, Tap);
        Assert.Contains("Btn_Honor", Play(game, "wait 0.5")); // the last step: achievements
        Assert.Contains("ui_login_7days", Play(game, Tap, "wait 1"));
        game.Quit();
        Assert.Equal(58, game.Save().GetProperty("guide").GetInt32());
    }
}
