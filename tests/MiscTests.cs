/*
 * Five tests each start the host through HostRun.Run with a new data folder, a semicolon-separated
 * command script and an --add argument naming one example prefab, then read the returned log as
 * text. Screens are cut from that log with HostRun.LastScreen or HostRun.Screens. Matches run on
 * the exact path and value layout the host prints. Every test ends by requiring that no
 * "[exception]" line appears.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Ads bridge, language, build settings tool, small behaviours and development scripts, each
/// placed in the scene from the host's example prefabs with --add.</summary>
public class MiscTests
{
    [Fact]
    public void AdsBridgeSpacesInterstitialsAnswersTheActivityAndStaysQuietWhenAdsAreOff()
    {
        // One trip into the store and back; each trip asks for an interstitial, so repeating it
        // tests the spacing between shows.
        const string store = "click WelcomePanel(Clone)/Store;click StorePanel(Clone)/Back;";
        // The activity commands feed video callbacks to the bridge; the closing part asks for a
        // video from the shop through GetCoins and Msg/Video and then closes it.
        var on = HostRun.Run(HostRun.NewData(), "wait 0.3;show;wait 1;" + store + store + "wait 1;" + store +
            "activity onVideoShow;activity onVideoClose;activity onVideoFailed;show;" +
            "click WelcomePanel(Clone)/Store;click StorePanel(Clone)/GetCoins;click Msg/Video;activity onVideoClose", "--ggtype 3 --add example/Ads");
        // Strategy 3 spaces them by 1 s: InertEnable's opening and the 1st and 3rd Store show one;
        // exitGame (at 0.1 s) and the 2nd and 4th Store fall inside the gap.
        Assert.Equal(3, Regex.Matches(on, @"\[ads\] showInsert").Count);
        Assert.Equal(3, Regex.Matches(on, "==插屏间隔未到==").Count);
        // Each answer goes to the latest request only: the shop's video, closed, tells the driver nothing.
        Assert.DoesNotContain("driver: no reward", on);
        Assert.Single(Regex.Matches(on, "driver: close 7"));
        // Only presence is checked, not order or count, for each bridge call, driver answer and
        // toast.
        foreach (var line in new[] { "[ads] showBanner", "[ads] showVideo", "driver: reward", "driver: complete 7", "[ads] androidToast 成功获得奖励",
            "[ads] enterVivoGameCenter", "driver: game centre", "[ads] exitGame", "driver: exit",
            "driver: show 7", "[ads] androidToast 观看完整视频可获得奖励", "driver: close 7", "driver: failed 7", "[ads] androidToast 暂时无广告" })
            Assert.Contains(line, on);
        // IndexOf gives the first occurrence, so the timeout must fall between the first
        // one-second wait and the first store click; a missing timeout gives -1 and fails the
        // range.
        int timeout = on.IndexOf("driver: timeout");
        Assert.InRange(timeout, on.IndexOf("> wait 1"), on.IndexOf("> click WelcomePanel"));
        Assert.Contains("Ads(Clone)/AdBadge  sprite=ad_badge", HostRun.LastScreen(on));

        var off = HostRun.Run(HostRun.NewData(), "wait 0.3;show", "--ggtype 0 --add example/Ads");
        // The prefix matches showInsert, showBanner and showVideo alike, so none of them may run
        // with ads off.
        Assert.DoesNotContain("[ads] show", off);
        Assert.Contains("==ggtype == 0==", off);
        Assert.Contains("driver: complete 7", off);
        Assert.DoesNotContain("AdBadge", HostRun.LastScreen(off));
        Assert.DoesNotContain("[exception]", on + off);
    }

    [Fact]
    public void LanguageShowsSwapsAndExportsTexts()
    {
        // Each call gets its own data folder with an E: subfolder inside, where the export is read
        // from afterwards.
        string Run(string lang, out string data)
        {
            data = HostRun.NewData();
            Directory.CreateDirectory(Path.Combine(data, "E:"));
            return HostRun.Run(data, "wait 0.2;show", $"--lang {lang} --add example/Lang");
        }
        var zh = Run("zh", out var zhData);
        var zhScreen = HostRun.LastScreen(zh);
        Assert.Contains("Lang(Clone)/Cn  \"中文\"", zhScreen);
        Assert.DoesNotContain("Lang(Clone)/En", zhScreen);
        Assert.Contains("Lang(Clone)/Title  \"开始\"", zhScreen);
        Assert.Contains("Lang(Clone)/Logo  sprite=logo_cn", zhScreen);
        // ReadAllLines compares the whole export, so the entry count, the order and the trailing
        // comma on each line all matter.
        Assert.Equal(new[] { "{\"1.0\",\"\",\"中文\"},", "{\"1.0\",\"\",\"English\"},", "{\"1.0\",\"\",\"开始\"}," },
            File.ReadAllLines(Path.Combine(zhData, "E:", "languageconfig.txt")));

        var en = Run("en", out _);
        var enScreen = HostRun.LastScreen(en);
        Assert.Contains("Lang(Clone)/En  \"English\"", enScreen);
        Assert.DoesNotContain("Lang(Clone)/Cn", enScreen);
        Assert.Contains("Lang(Clone)/Title  \"Start\"", enScreen);
        Assert.Contains("Lang(Clone)/Logo  sprite=logo_en", enScreen);
        Assert.Contains("driver: title font en", en);
        Assert.DoesNotContain("[exception]", zh + en);
    }

    [Fact]
    public void BuildSettingsToolRewritesTheManifestAndTheProjectSettings()
    {
        var data = HostRun.NewData();
        // Its paths join the working directory and backslashes: on Linux, one file name next to the folder.
        string manifest = data + @"\Assets\Plugins\Android\AndroidManifest.xml", settings = data + @"\ProjectSettings\ProjectSettings.asset";
        // Every value the tool sets starts out different here, so each expected change shows in
        // the comparison.
        File.WriteAllText(manifest, "<activity android:name=\"x\" android:screenOrientation=\"landscape\">\n" +
            "<meta-data android:name=\"Package_Name\" android:value=\"old.pkg\" />\n<meta-data android:name=\"UMENG_APPKEY\" android:value=\"oldkey\" />\n");
        File.WriteAllText(settings, "  companyName: OldCo\n  productName: Old\n  applicationIdentifier:\n    Android: old.pkg\n  scriptingBackend:\n    Android: 1\n" +
            "  bundleVersion: 0.3\n  AndroidBundleVersionCode: 7\n");
        var output = HostRun.Run(data, "wait 0.1", "--add example/Build");
        string m = File.ReadAllText(manifest), s = File.ReadAllText(settings);
        // Deleting before the asserts removes both files even when an assert fails.
        File.Delete(manifest);
        File.Delete(settings);
        Assert.Equal("<activity android:name=\"x\" android:screenOrientation=\"portrait\">\n" +
            "<meta-data android:name=\"Package_Name\" android:value=\"com.misatra.ysmnq\" />\n<meta-data android:name=\"UMENG_APPKEY\" android:value=\"YOUR_UMENG_APPKEY\" />\n", m);
        // The scripting backend line must come through untouched while the other five values
        // change.
        Assert.Equal("  companyName: aaaaaaaaaaa\n  productName: 养生模拟器\n  applicationIdentifier:\n    Android: com.misatra.ysmnq\n  scriptingBackend:\n    Android: 1\n" +
            "  bundleVersion: 1.0\n  AndroidBundleVersionCode: 1\n", s);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void SmallBehavioursClickSoundHideDestroyAndStepStrip()
    {
        // Three screens come from the script: after 0.5 s, after the two clicks and 0.7 s more,
        // and after a further second.
        var output = HostRun.Run(HostRun.NewData(), "wait 0.5;show;click Small(Clone)/Buy;click Small(Clone)/Cut;wait 0.7;show;wait 1;show", "--add example/Small");
        var s = HostRun.Screens(output);
        Assert.Contains("Small(Clone)/Loading  \"Loading\"", s[0]);
        Assert.Contains("Small(Clone)/Flash  \"Flash\"", s[0]);
        Assert.Contains("LevelPanel(Clone)/Steps/Step(Clone)[0]/Icon  sprite=pay_feet\n", s[0]);
        Assert.Contains("LevelPanel(Clone)/Steps/Step(Clone)[2]/Icon  sprite=pay_scratch\n", s[0]);
        // Exactly two link sprites appear among the step entries.
        Assert.Equal(2, Regex.Matches(s[0], @"Step\(Clone\)\[\d\]/Link  sprite=step_link").Count);
        Assert.Contains("driver: yellow False,True,False", output);
        // The sound must be the very next log line after the click's echo.
        Assert.Contains("> click Small(Clone)/Buy\n[audio] one-shot click", output);
        Assert.Contains("> click Small(Clone)/Cut\n[audio] one-shot cut_black", output);
        Assert.DoesNotContain("Flash", s[1]);
        Assert.Contains("Small(Clone)/Loading", s[1]);
        // By the third screen no line ends in the Loading text, while the second screen still
        // lists the object.
        Assert.DoesNotContain("Loading\"", s[2]);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void DevelopmentScriptsRunOnTheirObjects()
    {
        var output = HostRun.Run(HostRun.NewData(), "wait 0.2;touch 640,1060 0.05;wait 1", "--add example/Dev");
        Assert.Contains("task invoke", output);
        Assert.Contains("Setting anchored positiont to: (100.00, 100.00)", output);
        // Only the mask figure is captured; every other number in the line must match exactly.
        var lit = Regex.Match(output, @"driver: moved \(1\.00, 0\.00, 0\.00\) \(2\.00, 2\.00, 2\.00\) particles 500 \(0\.50, 0\.50, 0\.50\) mask (\d+) splat 100x100 0");
        Assert.True(lit.Success, output);
        Assert.InRange(int.Parse(lit.Groups[1].Value), 1, 400);
        Assert.DoesNotContain("[exception]", output);
    }
}
