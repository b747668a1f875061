using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Back scraping, cupping and moxibustion, each entered from the service menu.</summary>
public class ScrapingCuppingMoxibustionTests
{
    // The tool offer opens because tools are locked; Cancel closes it, and the menu slides away.
    static string Enter(string service) =>
        $"wait 1.1;click WelcomePanel(Clone)/Start;wait 1.1;click Confirm;wait 0.9;click Content/{service};click SellPanel(Clone)/Cancel;wait 0.3;";

    // The win effect lies 1 s after the end, the recommendation 2 s; No goes to the bill.
    const string Finish = "wait 1.2;click WinFX(Clone);wait 1;show;click RecommendPanel(Clone)/Bg/No;wait 0.2;show";

    static string Screen(string output, int n) => output.Split("--- screen")[n];

    static void AssertFinished(string output, string service)
    {
        Assert.Contains("host: nothing to click at WinFX(Clone)", output);
        Assert.Contains("RecommendPanel(Clone)/Bg/Start", Screen(output, output.Split("--- screen").Length - 2));
        var bill = HostRun.LastScreen(output);
        Assert.Contains($"ServiceItem(Clone)/Icon  sprite=pay_{service}", bill);
        Assert.Matches(@"ServiceItem\(Clone\)/Icon/Fee  ""(2[4-9]\d|3\d\d|4[0-7]\d)""", bill);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void MovingFingersFillTheScrapingSliderThenTheServiceIsBilled()
    {
        var output = HostRun.Run(HostRun.NewData(), Enter("Scratch") +
            "touch 540,1000 0.5;show;swipe 300,600 300,1400 1;show;" +
            "swipe 700,600 700,1400 300,600 300,1400 1;show;swipe 300,1400 300,600 700,1400 700,600 0.6;" + Finish);
        Assert.Contains("Progress  value=0.00", Screen(output, 1));
        Assert.Contains("Progress  value=0.25", Screen(output, 2));
        Assert.Contains("Progress  value=0.75", Screen(output, 3));
        Assert.Contains("Attitude  sprite=att_good_", Screen(output, 3));
        Assert.Contains("搓澡完成", output);
        AssertFinished(output, "scratch");
    }

    [Fact]
    public void PullingCupsOnTheMarkedPointsCountsDownToTheBill()
    {
        string[] points = { "332,1293", "748,1293", "332,877", "748,877", "540,543" };
        var output = HostRun.Run(HostRun.NewData(), Enter("Cupping") +
            "touch 540,1000 0.2;show;touch 640,1000 0.2;wait 1.9;" + string.Join(";", points.Select(p => $"touch {p} 0.2")) +
            ";show;" + string.Join(";", points.Select(p => $"touch {p} 0;touch {p} 0")) + ";" + Finish);
        // A cup off the points is a miss; one 100 px from it is too close and is discarded.
        Assert.Contains("Attitude  sprite=att_bad_", Screen(output, 1));
        Assert.Matches(@"> touch 640,1000 0.2\ndistance:", output);
        Assert.Equal(6, Regex.Matches(output, "one-shot cup_push").Count);
        // Three of the five points are marked: pulling those erases their mark and counts down.
        var firstPull = output.Substring(output.IndexOf("> touch 332,1293 0\n"));
        firstPull = firstPull.Substring(0, firstPull.IndexOf("> touch", 2));
        bool hit = firstPull.Contains("Draw zero");
        Assert.Contains(hit ? "Attitude  sprite=att_good_" : "Attitude  sprite=att_bad_", Screen(output, 2));
        Assert.Equal(3, Regex.Matches(output, "Draw zero").Count);
        // A double tap pulls the cup twice, but its target counts once: the three are three points.
        Assert.Equal(3, points.Count(p => output.Split($"> touch {p} 0\n").Skip(1).Any(s => ("\n" + s).Split("\n> ")[0].Contains("Draw zero"))));
        Assert.Matches(@"剩余：2(.|\n)*剩余：1(.|\n)*剩余：0(.|\n)*拔罐完毕", output);
        AssertFinished(output, "cupping");
    }

    [Fact]
    public void HoldingTheToolOnEachColdSpotClearsItThenTheServiceIsBilled()
    {
        var output = HostRun.Run(HostRun.NewData(), Enter("Moxibustion") + "swipe @A4/Back @A4/Back+0,-900 0.5;click MoxaStick(Clone);" +
            string.Join(";", Enumerable.Range(0, 5).Select(i => $"touch @ColdPoints(Clone)/P{i} 2.3")) + ";" + Finish);
        // Three of the five spots show; the other two are hidden and cannot be touched.
        Assert.Equal(2, Regex.Matches(output, @"host: no active object at ColdPoints\(Clone\)/P\d").Count);
        // The treatment still runs on the third spot: the count reaches zero only when it clears.
        Assert.Equal(3, Regex.Matches(output.Substring(output.IndexOf("> touch")), @"play moxa_burn \(loop\)").Count);
        // A finger lifted off the skin hides the tool too.
        Assert.Contains("host: no active object at MoxaStick(Clone)", output);
        Assert.Contains("Attitude  sprite=att_good_", Screen(output, 1));
        AssertFinished(output, "moxibustion");
    }
}
