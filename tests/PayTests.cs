/*
 * Drives the host from the welcome screen into a back scraping, then checks what follows its end.
 * That is either the recommendation panel, or the pay panel directly when every service was done
 * in the visit, along with the bill's count-up and payout. Menu and Scratch are script fragments
 * joined into each run; Shown reads a quoted number printed after a screen path.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The recommendation and the payment, after a back scraping played to the end.</summary>
public class PayTests
{
    const string Menu = "wait 1.5;click WelcomePanel(Clone)/Start;wait 1.5;click MissionPanel(Clone)/Confirm;wait 1;";
    /// <summary>
    /// Cancel closes the tool offer; the swipe crosses the back skin from 100 px left to 100 px
    /// right and 50 px down over 4.3 s, and the 2.1 s wait passes the recommendation's 2 s delay.
    /// </summary>
    const string Scratch = "click Content/Scratch;wait 0.5;click SellPanel(Clone)/Cancel;wait 0.2;" +
        "swipe @Back(Clone)/Skin+-100,0 @Back(Clone)/Skin+100,50 4.3;wait 2.1;";

    /// <summary>
    /// Regex.Escape keeps the parentheses in paths literal; with no match the group is empty and
    /// int.Parse throws, failing the test.
    /// </summary>
    static int Shown(string screen, string path) => int.Parse(Regex.Match(screen, Regex.Escape(path) + @"\s+""(\d+)""").Groups[1].Value);

    [Fact]
    public void RecommendationOffersAServiceNotDoneYetAndStartEntersIt()
    {
        var output = HostRun.Run(HostRun.NewData(), Menu + Scratch + "show;click RecommendPanel(Clone)/Bg/Start;wait 0.5;show");
        var offered = Regex.Match(HostRun.Screens(output)[0], @"RecommendPanel\(Clone\)/Bg/Avatar\s+sprite=rec_(\w+)").Groups[1].Value;
        // An unknown avatar maps to values no log holds, so the next assert fails and shows the
        // offered name.
        var (state, panel) = offered switch
        {
            "feet" => ("FEETSKIN", "FeetSkinPanel"), "acne" => ("ACNE", "FaceAcnePanel"),
            "cupping" => ("CUPPING", "CuppingPanel"), "moxibustion" => ("MOXIBUSTION", "MoxibustionPanel"),
            _ => ("none", "none: " + offered),
        };
        Assert.Contains($"NEXT [{state}]", output);
        var screen = HostRun.LastScreen(output);
        Assert.Contains(panel + "(Clone)/Return", screen);
        Assert.DoesNotContain("RecommendPanel", screen);
        Assert.DoesNotContain("PayPanel", screen);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void WithEveryServiceDoneThisVisitPaymentOpensAtOnce()
    {
        // For example Feet:FeetSkin becomes a click on Content/Feet, a 0.3 s wait, a click on
        // FeetSkinPanel(Clone)/Return and a 1 s wait.
        var visits = string.Concat(new[] { "Feet:FeetSkin", "Acne:FaceAcne", "Cupping:Cupping", "Moxibustion:Moxibustion" }
            .Select(s => s.Split(':')).Select(s => $"click Content/{s[0]};wait 0.3;click {s[1]}Panel(Clone)/Return;wait 1;"));
        var output = HostRun.Run(HostRun.NewData(), Menu + visits + Scratch + "show");
        var screen = HostRun.LastScreen(output);
        Assert.Contains("PayPanel(Clone)/Services/ServiceItem(Clone)/Icon  sprite=pay_scratch", screen);
        Assert.DoesNotContain("RecommendPanel", output.Substring(output.IndexOf("> swipe")));
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void PaymentCountsUpAndCollectOrDoubleAddsTheTotalAndStartsANewVisit()
    {
        var data = HostRun.NewData();
        var output = HostRun.Run(data, Menu + Scratch + "click RecommendPanel(Clone)/Bg/No;wait 0.6;show;wait 1.6;show;" +
            "click PayPanel(Clone)/Single;wait 1.2;show;" +
            Scratch + "click RecommendPanel(Clone)/Bg/No;wait 2.2;show;click PayPanel(Clone)/Double;wait 1.2;show");
        var s = HostRun.Screens(output);
        var fee = Shown(s[0], "ServiceItem(Clone)/Icon/Fee");
        Assert.Contains("ServiceItem(Clone)/Icon  sprite=pay_scratch", s[0]);
        Assert.Contains("ToolItem(Clone)/Icon  sprite=scrach_horn", s[0]);
        var counting = Shown(s[0], "PayPanel(Clone)/Total");
        // The total is caught mid count-up: above zero and below the fee.
        Assert.InRange(counting, 1, fee - 1);
        Assert.Matches(@"PayPanel\(Clone\)/VipSp .*fill=0\.2\d", s[0]);
        Assert.Equal(fee, Shown(s[1], "PayPanel(Clone)/Total"));
        Assert.Contains("ServiceSelectPanel(Clone)/Content/Pay", s[2]);
        Assert.DoesNotContain("PayPanel", s[2]);

        // A new visit: the bill holds only the second scraping.
        Assert.Single(Regex.Matches(s[3], @"ServiceItem\(Clone\)/Icon "));
        var fee2 = Shown(s[3], "ServiceItem(Clone)/Icon/Fee");
        Assert.Contains("[ads] showVideo", output);
        Assert.Contains("ServiceSelectPanel(Clone)/Content/Pay", s[4]);
        var coins = double.Parse(Regex.Match(HostRun.Save(data), @"""Coins"":([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
        // Double pays the second bill twice.
        Assert.InRange(coins - 1000 - fee - 2 * fee2, 0, 3);
        Assert.DoesNotContain("[exception]", output);
    }
}
