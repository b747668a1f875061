using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Foot scraping, acne and the tool offer, played through the host from the service menu.</summary>
public class TreatmentTests
{
    const string Menu = "wait 1.5;click WelcomePanel(Clone)/Start;wait 1;click MissionPanel(Clone)/Confirm;wait 1;";

    /// <summary>Three horizontal strokes over each dead-skin piece (rows at 15%, 50%, 85% of its
    /// height). One piece is shown; `@Piece` names no active object for the hidden ones, so the
    /// host skips their strokes.</summary>
    static string ScrapeFoot() =>
        string.Concat(new[] { ("Heel", 260, 116), ("Ball", 260, 116), ("Toe", 175, 72) }.SelectMany(p =>
            new[] { -p.Item3, 0, p.Item3 }.Select(dy => $"swipe @{p.Item1}+-{p.Item2},{dy} @{p.Item1}+{p.Item2},{dy} 0.3;")));

    /// <summary>The log from the echo of one command to the echo of the next.</summary>
    static string Step(string output, string command, bool last = false)
    {
        var at = last ? output.LastIndexOf("> " + command + "\n") : output.IndexOf("> " + command + "\n");
        var s = output.Substring(at + 2);
        var end = s.IndexOf("\n> ");
        return end < 0 ? s : s.Substring(0, end + 1);
    }

    /// <summary>The fee the pay screen lists, once, for a service; the game bills 200-300 plus 20-60%.</summary>
    static void AssertBilledOnce(string screen, string icon)
    {
        Assert.Single(Regex.Matches(screen, @"ServiceItem\(Clone\)/Icon "));
        var fee = int.Parse(Regex.Match(screen, $@"Icon  sprite={icon}\n\S+/Fee  ""(\d+)""").Groups[1].Value);
        Assert.InRange(fee, 240, 480);
    }

    [Fact]
    public void FootScrapingEndsTheGuideWithATapClearsTheSkinAndBills()
    {
        // `click` on an object without a button answers "nothing to click" when the object exists.
        var output = HostRun.Run(HostRun.NewData(), Menu + "click Content/Feet;wait 0.3;show;down GuidePanel(Clone)/FeetGuide;show;" +
            ScrapeFoot() + "wait 1.2;click WinFX(Clone);wait 2;show;click RecommendPanel(Clone)/Bg/No;wait 0.2;show");
        var screens = HostRun.Screens(output);
        Assert.Contains("GameTool[0]", Step(output, "click Content/Feet"));
        Assert.Contains("ToolBtn(Clone)[0]  sprite=tool_slot\n", screens[0]);
        Assert.Equal(4, Regex.Matches(screens[0], @"ToolBtn\(Clone\)\[\d\]  sprite=tool_slot \[locked\]").Count);
        Assert.Contains("GuidePanel(Clone)/FeetGuide/Tip/Hand", screens[0]);
        Assert.DoesNotContain("GuidePanel", screens[1]);
        Assert.Contains("[audio] play scrape_knife", output);
        Assert.Contains("脚皮清理完毕", output);
        Assert.Contains("host: nothing to click at WinFX(Clone)", Step(output, "click WinFX(Clone)"));
        Assert.Contains("RecommendPanel(Clone)/Bg/No", screens[2]);
        AssertBilledOnce(screens[3], "pay_feet");
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void AcneGuideLeadsToThePimpleASqueezePopsItAndBills()
    {
        var output = HostRun.Run(HostRun.NewData(), Menu + "click Content/Acne;wait 1.5;show;down FaceGuide/Pointer;wait 0.7;show;" +
            "touch @Acne(Clone) 0.1;touch @Acne(Clone)+-60,0 @Acne(Clone)+60,0 2.3;show;" +
            "click WinFX(Clone);wait 2;click WinFX(Clone);show;click RecommendPanel(Clone)/Bg/No;wait 0.2;show;" +
            "click PayPanel(Clone)/Single;wait 1.5;click Content/Acne;wait 1.5;click Acne(Clone)");
        var screens = HostRun.Screens(output);
        // The first play places one pimple and points the guide at it.
        Assert.Contains("FaceGuide/Text  \"点击一个痘痘可拉近视角\"", screens[0]);
        Assert.Contains("FaceGuide/Text  \" 试试双指挤压痘痘\"", screens[1]);
        Assert.Contains("锁定摄像机,立刻", Step(output, "touch @Acne(Clone) 0.1"));
        var squeeze = Step(output, "touch @Acne(Clone)+-60,0 @Acne(Clone)+60,0 2.3");
        Assert.Contains("[audio] one-shot squeeze", squeeze);
        Assert.True(squeeze.IndexOf("FaceGuideEnd") >= 0 && squeeze.IndexOf("FaceGuideEnd") < squeeze.IndexOf("挤痘完成"));
        Assert.DoesNotContain("GuidePanel", screens[2]);
        // The win effect and the recommendation come 2 s after the last pop.
        Assert.Contains("host: no active object at WinFX(Clone)", Step(output, "click WinFX(Clone)"));
        Assert.Contains("host: nothing to click at WinFX(Clone)", Step(output, "click WinFX(Clone)", last: true));
        Assert.Contains("RecommendPanel(Clone)/Bg/No", screens[3]);
        AssertBilledOnce(screens[4], "pay_acne");
        // Later rounds place the scene's count of pimples again.
        Assert.Contains("host: more than one object at Acne(Clone)", Step(output, "click Acne(Clone)"));
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void ToolOfferIsCancelledThenConfirmedAfterAVideoUnlockingAndSelectingTheTool()
    {
        var data = HostRun.NewData();
        const string Again = "click FeetSkinPanel(Clone)/Return;wait 1;click Content/Feet;wait 0.3;show;";
        var output = HostRun.Run(data, Menu + "click Content/Feet;wait 0.3;down GuidePanel(Clone)/FeetGuide;" +
            Again + "click SellPanel(Clone)/Cancel;wait 1.1;show;" + Again + "click SellPanel(Clone)/Confirm;wait 1.1;show;" +
            "swipe 600,1690 600,460 0.3");
        var screens = HostRun.Screens(output);
        // A second play shows no guide, but offers a locked tool; Cancel closes the offer.
        Assert.DoesNotContain("GuidePanel", screens[0]);
        Assert.Matches("SellPanel\\(Clone\\)/Info  \"看视频免费解锁.+\"", screens[0]);
        Assert.DoesNotContain("SellPanel", screens[1]);
        Assert.Equal(4, Regex.Matches(screens[1], @"\[locked\]").Count);

        var sprite = Regex.Match(screens[2], @"SellPanel\(Clone\)/Tool  sprite=(\w+)").Groups[1].Value;
        var i = Regex.Match(screens[2], $@"ToolBtn\(Clone\)\[(\d)\]/Icon  sprite={sprite}\n").Groups[1].Value;
        Assert.Contains($"ToolBtn(Clone)[{i}]  sprite=tool_slot [locked]", screens[2]);
        var confirm = Step(output, "click SellPanel(Clone)/Confirm");
        Assert.Matches($@"\[ads\] showVideo\n(.*\n)*==onVideoComplete==\n(.*\n)*GameTool\[{i}\]", confirm);
        Assert.Contains($"ToolBtn(Clone)[{i}]  sprite=tool_slot\n", screens[3]);
        Assert.Equal(3, Regex.Matches(screens[3], @"\[locked\]").Count);
        Assert.DoesNotContain("SellPanel", screens[3]);
        var unlock = string.Concat(Enumerable.Range(1, 4).Select(k => k.ToString() == i ? ",1" : ",0"));
        Assert.Contains($"\"gameToolUnlock\":[[1{unlock}]", HostRun.Save(data));
        // The selected tool is the one in use: its own sound plays on the skin.
        Assert.Contains("[audio] play scrape_" + sprite.Substring(5), Step(output, "swipe 600,1690 600,460 0.3"));
        Assert.DoesNotContain("[exception]", output);
    }
}
