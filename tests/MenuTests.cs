/*
 * Each test starts the host as a new process on a fresh data folder and runs a script of wait,
 * click, down, drag and show commands. Semicolons separate the commands. The output is split into
 * the screens that show printed, and each screen is checked by its paths, sprite names and texts.
 * Some tests also read the saved data.json or the log lines. ToMenu goes from the welcome panel
 * through the technician panel to the service list, and several scripts start with it. Each test
 * ends by checking that no [exception] line was printed.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using System.Linq;
using Xunit;

public class MenuTests
{
    const string ToMenu = "wait 1.5;click WelcomePanel(Clone)/Start;wait 1;click MissionPanel(Clone)/Confirm;wait 1;";

    [Fact]
    public void TechnicianScreenShowsEachTechnicianAndLeadsToTheMenuOrBack()
    {
        // s[0] is printed after Start, s[1] after Skiller2 is picked, and s[2] after Confirm. s[3]
        // is printed after Close and Back lead back to the welcome panel.
        var output = HostRun.Run(HostRun.NewData(), "wait 1.5;click WelcomePanel(Clone)/Start;wait 1;show;" +
            "click MissionPanel(Clone)/Skiller2;show;click MissionPanel(Clone)/Confirm;wait 1;show;" +
            "click ServiceSelectPanel(Clone)/Close;wait 1;click MissionPanel(Clone)/Back;wait 0.6;show");
        var s = HostRun.Screens(output);
        // On the first screen technician 0 is the one shown and selected, before any pick.
        Assert.Contains("MissionPanel(Clone)/Bg/Pic  sprite=skiller_0", s[0]);
        Assert.Contains("MissionPanel(Clone)/Skiller0  sprite=skiller_sel", s[0]);
        Assert.Contains("MissionPanel(Clone)/Bg  sprite=skiller_2", s[1]);
        Assert.Contains("MissionPanel(Clone)/Bg/Pic  sprite=skiller_2", s[1]);
        Assert.Contains("MissionPanel(Clone)/Status  sprite=status_2", s[1]);
        Assert.Contains("MissionPanel(Clone)/Dialog  \"我是小青", s[1]);
        // Picking technician 2 must also turn technician 0's button back to its unselected sprite.
        Assert.Contains("MissionPanel(Clone)/Skiller0  sprite=skiller_unsel", s[1]);
        Assert.Contains("MissionPanel(Clone)/Skiller2  sprite=skiller_sel", s[1]);
        Assert.Contains("ServiceSelectPanel(Clone)/Content/Feet", s[2]);
        Assert.DoesNotContain("MissionPanel", s[2]);
        Assert.Contains("WelcomePanel(Clone)/Start", s[3]);
        Assert.DoesNotContain("MissionPanel", s[3]);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void EachServiceButtonEntersItsTreatmentAndOnePastTheListShowsErro()
    {
        var steps = new[] { ("Feet", "FeetSkinPanel"), ("Acne", "FaceAcnePanel"), ("Scratch", "ScrachPanel"),
            ("Cupping", "CuppingPanel"), ("Moxibustion", "MoxibustionPanel") };
        // Each service adds one show and a Return, so screens 0 to 4 belong to the five treatments
        // in order. More gives screen 5, VIPRoom gives 6 and Pay gives 7.
        var cmds = ToMenu + string.Concat(steps.Select(p => $"click Content/{p.Item1};show;click {p.Item2}(Clone)/Return;wait 1;")) +
            "click Content/More;show;click Msg/OK;click Content/VIPRoom;show;" +
            "click VIPPanel(Clone)/Start;wait 0.6;click MissionPanel(Clone)/Confirm;wait 1;click Content/Pay;show";
        var output = HostRun.Run(HostRun.NewData(), cmds);
        var s = HostRun.Screens(output);
        // steps[i].Item2 is the panel name, so i = 2 expects "ScrachPanel(Clone)/Return" on the
        // third screen.
        for (int i = 0; i < steps.Length; i++) Assert.Contains($"{steps[i].Item2}(Clone)/Return", s[i]);
        Assert.Contains("NotificationPanel(Clone)/Msg/Text  \"Erro\"", s[5]);
        Assert.Contains("VIPPanel(Clone)/Start", s[6]);
        Assert.Contains("PayPanel(Clone)/Single", s[7]);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void ShopSellsALockedToolForItsCostRefusesWithoutCoinsAndGivesCoinsForAVideo()
    {
        var data = HostRun.NewData();
        // The second Buy click on Good[1] is not charged again, because the tool is already
        // unlocked.
        var output = HostRun.Run(data, "wait 1.5;click WelcomePanel(Clone)/Store;wait 0.3;show;" +
            "click Content/Good(Clone)[1]/Buy;click Content/Good(Clone)[1]/Buy;wait 0.8;show;click Content/Good(Clone)[3]/Buy;show;click Msg/OK;" +
            "click StorePanel(Clone)/GetCoins;click Msg/Video;wait 0.3;click Msg/OK;click StorePanel(Clone)/Back;wait 0.3;show");
        var s = HostRun.Screens(output);
        Assert.Contains("Good(Clone)[1]/Icon/Name  \"磨脚石\"", s[0]);
        Assert.Contains("Good(Clone)[1]/Icon/Cost/Text  \"300\"", s[0]);
        // 1000 starting coins minus the cost of 300 leaves 700.
        Assert.Contains("StorePanel(Clone)/Coins  \"700\"", s[1]);
        Assert.DoesNotContain("磨脚石", s[1]);
        Assert.Contains("Msg/Text  \"金币不足！\"", s[2]);
        // The refused purchase of Good[3] leaves the 700 coins untouched.
        Assert.Contains("StorePanel(Clone)/Coins  \"700\"", s[2]);
        // The video reward adds 1000 to the 700 left, giving 1700, and Coins reads it from the
        // last screen.
        Assert.Equal(1700, HostRun.Coins(output));
        Assert.DoesNotContain("Msg/Text", s[3]);
        var save = HostRun.Save(data);
        Assert.Contains("\"Coins\":1700", save);
        // Only the first row of the unlock table is checked. Tool 0 starts unlocked and tool 1 is
        // the one just bought.
        Assert.Contains("\"gameToolUnlock\":[[1,1,0,0,0],", save);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void AVideoClosedEarlyOrFailedGivesNoCoinsAndNoTool()
    {
        var data = HostRun.NewData();
        // With --video close the video ends early. The toast is printed and the balance stays at
        // the starting 1000.
        var closed = HostRun.Run(data, "wait 1.5;click WelcomePanel(Clone)/Store;wait 0.3;click StorePanel(Clone)/GetCoins;click Msg/Video;wait 0.3;show", "--video close");
        Assert.Contains("[ads] androidToast 未观看完整视频无法获得奖励", closed);
        Assert.Equal(1000, HostRun.Coins(closed));
        // Both runs share one data folder, so the second run starts from whatever the first one
        // saved. The guide is held down once before the first Return.
        var failed = HostRun.Run(data, ToMenu + "click Content/Feet;wait 0.3;down GuidePanel(Clone)/FeetGuide;click FeetSkinPanel(Clone)/Return;wait 1;" +
            "click Content/Feet;wait 0.3;click SellPanel(Clone)/Confirm;wait 1.1;show", "--video failed");
        Assert.Contains("[ads] androidToast 暂时无广告", failed);
        // With --video failed no tool is unlocked, so four of the five tools stay locked, matching
        // the [1,0,0,0,0] row in the save.
        Assert.Equal(4, Regex.Matches(HostRun.LastScreen(failed), @"\[locked\]").Count);
        Assert.Contains("\"Coins\":1000,", HostRun.Save(data));
        Assert.Contains("\"gameToolUnlock\":[[1,0,0,0,0],", HostRun.Save(data));
        Assert.DoesNotContain("[exception]", closed + failed);
    }

    [Fact]
    public void SettingsFromATreatmentToggleIconsMuteAudioSaveAndCloseOnAClickOutside()
    {
        var data = HostRun.NewData();
        // s[0] shows the settings opened from a treatment and s[1] shows them after all three
        // toggles. s[2] is printed after a click on the panel itself, outside its dialog.
        var output = HostRun.Run(data, ToMenu + "click Content/Feet;click FeetSkinPanel(Clone)/Setting;show;" +
            "click Dialog/Sound;click Dialog/Music;click Dialog/Vibrate;show;click SettingPanel(Clone);wait 0.3;show;" +
            "click FeetSkinPanel(Clone)/Return;wait 1;click Content/Pay");
        var s = HostRun.Screens(output);
        foreach (var b in new[] { "Sound", "Music", "Vibrate" })
        {
            Assert.Contains($"SettingPanel(Clone)/Dialog/{b}  sprite=btn_on", s[0]);
            Assert.Contains($"SettingPanel(Clone)/Dialog/{b}  sprite=btn_off", s[1]);
        }
        Assert.DoesNotContain("SettingPanel", s[2]);
        Assert.Contains("\"SoundEffect\":false,\"GameMusic\":false,\"Vibrate\":false", HostRun.Save(data));
        // Only the log after Return is searched, so the muted bgm and win lines must come from
        // audio played after the settings were saved as off.
        var after = output.Substring(output.IndexOf("> click FeetSkinPanel(Clone)/Return"));
        Assert.Contains("[audio] play bgm (muted)", after);
        Assert.Contains("[audio] one-shot win (muted)", after);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void NotificationShowsItsTextOkClosesItAndRunsItsPendingActionOnce()
    {
        var data = HostRun.NewData();
        // --add example/Notify puts up a message of its own about two seconds in. The second More
        // is closed through its Video button, not OK.
        var output = HostRun.Run(data, "wait 2;show;click Msg/OK;show;click WelcomePanel(Clone)/Start;wait 1;click MissionPanel(Clone)/Confirm;wait 1;" +
            "click Content/More;show;click Msg/OK;click Content/More;click Msg/Video;wait 0.3;show", "--add example/Notify");
        var s = HostRun.Screens(output);
        Assert.Contains("NotificationPanel(Clone)/Msg/Text  \"driver message\"", s[0]);
        Assert.Contains("NotificationPanel(Clone)/Msg/OK", s[0]);
        Assert.DoesNotContain("NotificationPanel", s[1]);
        Assert.Contains("NotificationPanel(Clone)/Msg/Text  \"Erro\"", s[2]);
        // The pending action must run once in all the output, even though OK and Video close later
        // messages as well.
        Assert.Single(Regex.Matches(output, "driver: pending action"));
        // The video button's reward comes outside the shop too, with no StorePanel to refresh.
        Assert.Equal(4, s.Length);
        // 1000 starting coins plus the 1000 video reward.
        Assert.Contains("\"Coins\":2000", HostRun.Save(data));
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void DebugToggleShowsAndHidesItsContentAndItsStateButtonsEnterStates()
    {
        // s[0] is printed before the toggle is used. s[1] is printed after it opens and s[2] after
        // a drag of the toggle. s[3] follows a second click and s[4] follows State4. s[5] follows
        // State8.
        var output = HostRun.Run(HostRun.NewData(), ToMenu + "click Content/Feet;show;click Toggle;show;drag Toggle 300 400;show;click Toggle;show;" +
            "click Toggle;click DebugPanel/Content/State4;wait 0.5;show;click DebugPanel/Content/State8;wait 0.3;show");
        var s = HostRun.Screens(output);
        Assert.DoesNotContain("DebugPanel/Content", s[0]);
        Assert.Contains("DebugPanel/Content  texture=", s[1]);
        Assert.Contains("DebugPanel/Toggle/Text  \"ToggleOff\"", s[1]);
        // Dragging the toggle must not count as a click, so the content stays open.
        Assert.Contains("DebugPanel/Content  texture=", s[2]);
        Assert.DoesNotContain("DebugPanel/Content", s[3]);
        Assert.Contains("DebugPanel/Toggle/Text  \"ToggleOn\"", s[3]);
        // State4 must replace the feet treatment with cupping and leave no message on screen.
        Assert.Contains("CuppingPanel(Clone)/Return", s[4]);
        Assert.DoesNotContain("FeetSkinPanel", s[4]);
        Assert.DoesNotContain("Msg/Text", s[4]);
        // State8 has no state to enter and brings up the Erro message instead.
        Assert.Contains("Msg/Text  \"Erro\"", s[5]);
        Assert.DoesNotContain("[exception]", output);
    }
}
