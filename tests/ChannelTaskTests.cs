using System.IO;
using Xunit;

public class ChannelTaskTests
{
    // A new game opened by the channel's link, left in the save folder as the native side leaves it.
    static HostRun OpenedByLink(string token)
    {
        var game = new HostRun();
        Directory.CreateDirectory(game.SaveFolder);
        File.WriteAllText(Path.Combine(game.SaveFolder, "on_open_url_content"), "gecaobigsale://?token=" + token);
        return game.Start("--local-time", "--skip-guide");
    }

    // The 15 s countdown, then frames until the server's answer (which takes real time) is handled.
    static string ScreenAfterAnswer(HostRun game, string state)
    {
        game.Send("wait 16");
        for (int i = 0; i < 100 && !game.LogText().Contains("channel task checked: " + state); i++) game.Send("wait 1");
        return game.Send("screen");
    }

    [Fact]
    public void TheServerConfirmsTheTaskAndOkOpensTheReturnLink()
    {
        using var server = new TaskServer();
        using var game = OpenedByLink("tk42");
        Assert.Matches(@"waiburenwu\n\s+Btn_NotOK \[Button\]\n\s+Text ""Keep playing: 1\ds left""", game.Send("wait 3") + game.Send("screen"));
        Assert.Matches(@"waiburenwu\n\s+Btn_OK \[Button\]\n\s+Text ""Task done! Tap to go back""", ScreenAfterAnswer(game, "SUCC"));
        Assert.Equal("ok\n", game.Send("click RC/waiburenwu/Btn_OK"));
        Assert.DoesNotContain("waiburenwu", game.Send("screen"));
        game.Quit();
        Assert.Contains("Application.OpenURL: http://127.0.0.1:47231/return?token=tk42", game.LogText());
        Assert.Equal("", game.Save().GetProperty("chn_task").GetProperty("token").GetString());
    }

    [Fact]
    public void WithTheServerDownTheTaskEndsInErrorUntilANewLinkStartsItAgain()
    {
        using var game = OpenedByLink("tk42");
        string screen = ScreenAfterAnswer(game, "ERROR");
        Assert.Matches(@"waiburenwu\n(?!\s+(Btn_|Slider))", screen); // the banner stays, empty
        game.Send("pause");
        Assert.Equal((int)zUserData.TASK_STATE.ERROR, game.Save().GetProperty("chn_task").GetProperty("sta").GetInt32());

        using var server = new TaskServer();
        File.WriteAllText(Path.Combine(game.SaveFolder, "on_open_url_content"), "gecaobigsale://?token=tk43");
        game.Send("resume"); // the native side hands the new link over as the app comes back
        Assert.Matches(@"waiburenwu\n\s+Btn_OK \[Button\]", ScreenAfterAnswer(game, "SUCC"));
        game.Quit();
        Assert.Equal((int)zUserData.TASK_STATE.SUCC, game.Save().GetProperty("chn_task").GetProperty("sta").GetInt32());

        using var again = new HostRun(game.SaveFolder).Start("--local-time", "--skip-guide");
        again.Send("wait 1");
        Assert.Equal("ok\n", again.Send("click RC/waiburenwu/Btn_OK")); // the answer's return link was saved with it
        again.Quit();
        Assert.Contains("Application.OpenURL: http://127.0.0.1:47231/return?token=tk43", again.LogText());
    }
}
