using Xunit;

public class DebugTests
{
    const string Commands = "ui_debug_cmd/Widget/Scroll View/Viewport/Content/Toggle(Clone)#";

    // A game on the overview, past the 7-day calendar, ten taps on the hidden debug collider.
    static HostRun TapDebugTenTimes(params string[] flags)
    {
        var game = HostRun.WithSave(save => save["last_scene_id"] = 0).Start(flags);
        game.Send("wait 5");
        game.Send("click ui_login_7days/Button_sign");
        for (int i = 0; i < 10; i++)
            Assert.Equal("ok\n", game.Send("tap CustomCollider"));
        return game;
    }

    static void Run(HostRun game, int command, string input = null)
    {
        game.Send("click " + Commands + command);
        if (input != null) game.Send("type ui_debug_cmd/Widget/InputField " + input);
        game.Send("click ui_debug_cmd/Widget/Btn_Commit");
    }

    [Fact]
    public void TenTapsOpenDebugModeWhoseCommandsSetCoinsAddExpUnlockFarmsAndShowIncome()
    {
        using var game = TapDebugTenTimes("--local-time", "--skip-guide", "--debug");
        Assert.Contains("\"Debug Mode Open\"", game.Send("screen"));
        game.Send("tap Farm1"); // on a farm the debug button lies beside the farm's own buttons
        game.Send("wait 3");
        Assert.Equal("ok\n", game.Send("click ui_mainmenu_hud/DEBUG/Button_DebugCmd"));
        Run(game, 3, "5000");   // set coins
        Run(game, 23, "40");    // add experience
        Run(game, 7);           // unlock all farms
        Run(game, 14);          // farm income in ui_console
        string screen = game.Send("screen");
        Assert.Contains("Text \"5000\"", screen);
        Assert.Contains("\"40/90\"", screen);
        Assert.Contains("Farm:9, 作物", screen);
        game.Quit();
        var save = game.Save();
        Assert.Equal(5000, save.GetProperty("money").GetInt64());
        Assert.Equal(1, save.GetProperty("farm9").GetProperty("unlocked").GetInt32());
    }

    [Fact]
    public void DebugModeNeedsTheDebugBuildAndBadInputOrNoFarmOnlyStopsTheCommand()
    {
        using (var release = TapDebugTenTimes("--local-time", "--skip-guide"))
            Assert.Equal("not found: ui_mainmenu_hud/DEBUG/Button_DebugCmd\n", release.Send("click ui_mainmenu_hud/DEBUG/Button_DebugCmd"));

        using var game = TapDebugTenTimes("--local-time", "--skip-guide", "--debug");
        game.Send("click ui_mainmenu_hud/DEBUG/Button_DebugCmd");
        Run(game, 3, "");       // set coins with an empty input: long.Parse throws
        Run(game, 10);          // add boxes, on the overview
        Assert.Contains("not in any farm", game.Send("screen"));
        Run(game, 3, "777");    // the panel still works after the exception
        Assert.Contains("Text \"777\"", game.Send("screen"));
        for (int i = 0; i < 100 && !game.LogText().Contains("FormatException"); i++)
            System.Threading.Thread.Sleep(50); // the log arrives a little later than the screen
        Assert.Contains("FormatException", game.LogText());
    }
}
