/*
 * Turns music, sound effects and vibration off in the settings panel, checks the tips and saved
 * values, then starts again from the same save. It checks that all three toggles start off and
 * that cutting plants logs no haptic. The second run relies on the save written at the first quit.
 */
using Xunit;

public class SettingsTests
{
    [Fact]
    public void TogglesTurnMusicSoundAndVibrationOffShowTipsAndSurviveANewStart()
    {
        using var first = new HostRun().Start("--local-time", "--skip-guide");
        first.Send("wait 5");
        first.Send("click ui_login_7days/Button_sign");
        first.Send("click ui_mainmenu_hud/Widget/CT/Btn_Setting");
        first.Send("click ui_setting/Widget/Toggle_Music");
        first.Send("click ui_setting/Widget/Toggle_SFX");
        first.Send("click ui_setting/Widget/Toggle_Shake");
        string screen = first.Send("screen");
        Assert.Contains("\"Music off\"", screen);
        Assert.Contains("\"Sound effects off\"", screen);
        Assert.Contains("\"Vibration off\"", screen);
        first.Quit();
        var save = first.Save();
        Assert.Equal(0, save.GetProperty("bgm").GetDouble());
        Assert.Equal(0, save.GetProperty("sfx").GetDouble());
        Assert.Equal(0, save.GetProperty("shake").GetInt32());

        using var second = new HostRun(first.SaveFolder).Start("--local-time", "--skip-guide");
        second.Send("wait 2");
        second.Send("click ui_mainmenu_hud/Widget/CT/Btn_Setting");
        // All three toggles read isOn=false, which shows the settings were loaded from the save.
        Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(second.Send("screen"), @"Toggle_\w+ \[Toggle\] isOn=false").Count);
        second.Send("click ui_setting/Widget/Btn_Close");
        second.Send("drag 360 700 360 900 3"); // the reaper cuts plants, which vibrates when vibration is on
        second.Quit();
        // Experience above 0 proves the drag really cut plants. Without that, the missing haptic
        // line would prove nothing.
        Assert.True(second.Save().GetProperty("host_exp").GetInt64() > 0);
        Assert.DoesNotContain("Haptic LightImpact", second.Log.ToString());
    }
}
