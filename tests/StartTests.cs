/*
 * Checks start-up and saving. A new game boots to a level-1 HUD on farm 1 and writes that farm's
 * data file. A pause writes the profile, production resumes online, and a second start shows the
 * saved money. The file is deleted before the pause, so it can only exist afterwards if the pause
 * wrote it. The last start removes a key from the save and checks the farms still load.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void ANewGameBootsToTheHudAndLoadsFarmOne()
    {
        using var game = new HostRun().Start("--local-time");
        // The wait's reply and the screen print are joined so that one string holds both.
        string screen = game.Send("wait 5") + game.Send("screen");
        Assert.Contains("ui_mainmenu_hud", screen);
        Assert.Contains("Txt_HostLevel \"Lv.1\"", screen);
        // The pattern ties the 0 to the image's own Text line, so some other 0 on the screen
        // cannot match.
        Assert.Matches(@"Img_Gold\n\s+Text ""0""", screen);
        Assert.Matches(@"Img_Diamond\n\s+Text ""0""", screen);
        game.Quit();
        Assert.Equal(1, game.Save().GetProperty("last_scene_id").GetInt32());
        Assert.True(File.Exists(Path.Combine(game.SaveFolder, "farm4_data_1.farm")));
    }

    [Fact]
    public void PauseSavesAndASecondStartLoadsTheSave()
    {
        using var first = new HostRun().Start("--local-time", "--skip-guide");
        first.Send("wait 5");
        first.Send("click ui_login_7days/Button_sign"); // the 7-day calendar opens over a new game
        Assert.Equal("ok\n", first.Send("click ui_mainmenu_hud/Widget/LT/Btn_Mode")); // the reaper works by itself
        first.Send("wait 60");
        string saveFile = Path.Combine(first.SaveFolder, "user_profile_4.dat");
        // Deleting the file first means it can only exist after the pause if the pause itself
        // wrote it.
        File.Delete(saveFile);
        first.Send("pause");
        Assert.True(File.Exists(saveFile));
        long moneyAtPause = first.Save().GetProperty("money").GetInt64();
        first.Send("resume");
        first.Send("wait 60");
        first.Quit();
        long money = first.Save().GetProperty("money").GetInt64();
        Assert.True(money > moneyAtPause); // production runs again once online

        using var second = new HostRun(first.SaveFolder).Start("--local-time", "--skip-guide");
        second.Send("wait 0.2");
        // The HUD shows money through zUtils.FormatMoney, so the expected text is built the same
        // way. A 0.2-second wait is enough to read the HUD before production changes the money.
        Assert.Contains("Text \"" + zUtils.FormatMoney(money) + "\"", second.Send("screen"));
        second.Quit();

        // a save from before a key was added still loads its farms
        using var older = second.EditSave(save => save.Remove("extra_money_for_exp")).Start("--local-time", "--skip-guide");
        older.Send("wait 5");
        Assert.Contains("Txt_HostLevel \"Lv.1\"", older.Send("screen"));
        older.Quit();
        // The money survives unchanged, so dropping extra_money_for_exp lost nothing else from the
        // save.
        Assert.Equal(money, older.Save().GetProperty("money").GetInt64());
    }
}
