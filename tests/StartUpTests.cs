/*
 * Runs the host with no example prefab. One test checks that the loading panel comes first with no
 * music and then gives way to the welcome screen. The other checks that a first run saves defaults
 * and a second run in the same data folder reads an edited save.
 */
using System.IO;
using Xunit;

public class StartUpTests
{
    [Fact]
    public void StartUpOpensTheWelcomeScreenAndStartsTheMusic()
    {
        var data = HostRun.NewData();
        var output = HostRun.Run(data, "wait 0.3;show;wait 1.7;show");
        var first = output.Substring(0, output.IndexOf("> wait 1.7"));
        Assert.Contains("LoadingPanel(Clone)", first);
        Assert.DoesNotContain("[audio] play bgm", first);
        var screen = HostRun.LastScreen(output);
        Assert.Contains("WelcomePanel(Clone)/Coins  \"1000\"", screen);
        Assert.Contains("sprite=vip_0", screen);
        Assert.Matches(@"WelcomePanel\(Clone\)/VipSp .*fill=0\.00", screen);
        Assert.DoesNotContain("LoadingPanel", screen);
        Assert.Contains("[audio] play bgm", output);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void FirstRunWritesTheSaveAndALaterRunReadsItBack()
    {
        var data = HostRun.NewData();
        HostRun.Run(data, "wait 1.5");
        var save = HostRun.Save(data);
        Assert.Contains("\"Coins\":1000", save);
        Assert.Contains("\"gameToolUnlock\":[[1,0,0,0,0],[],[1,0,0,0],[1,0,0,0],[1,0,0,0]]", save);
        Assert.Contains("\"levelUnlock\":[1,0,0,0,0,0]", save);

        // The edits are plain text replacements; a key written differently is left as is, and the
        // asserts below then fail.
        File.WriteAllText(Path.Combine(data, "data.json"), save.Replace("\"Coins\":1000", "\"Coins\":4321")
            .Replace("\"GameMusic\":true", "\"GameMusic\":false").Replace("\"VipSp\":0", "\"VipSp\":50"));
        var output = HostRun.Run(data, "wait 1.5;show");
        Assert.Equal(4321, HostRun.Coins(output));
        Assert.Contains("[audio] play bgm (muted)", output);
        Assert.Matches(@"VipSp .*fill=0\.50", HostRun.LastScreen(output));
    }
}
