using System.IO;
using Xunit;

public class VipTests
{
    [Fact]
    public void VipRoomGuideBuyingTapsAndLeaving()
    {
        var data = HostRun.NewData();
        File.WriteAllText(Path.Combine(data, "data.json"), "{\"Coins\":4000}");
        var output = HostRun.Run(data, "wait 1.5;click WelcomePanel(Clone)/VIP;wait 0.5;click VIPGuide/Dialog;wait 0.3;show;" +
            "click VIPGuide/Pay;wait 0.5;show;wait 0.9;click VIPGuide/Dialog;wait 0.3;down VIPGuide/Npc;" +
            "click Content/Chandelier;click Content/CeilingLamp;wait 1.1;click Content/Chandelier;wait 0.3;show;" +
            "click Tip/Close;wait 0.5;touch 540,634 0.1;click VIPPanel(Clone)/Back;wait 0.2;show;" +
            "click WelcomePanel(Clone)/VIP;wait 0.3;show;click VIPPanel(Clone)/Start;wait 0.2;show");
        Assert.DoesNotContain("[exception]", output);
        var shows = output.Split("--- screen");
        // The guide's second line offers the first room as its pay button.
        Assert.Contains("VIPGuide/Pay/Cost/Text  \"500\"", shows[1]);
        // Bought through the panel: the coins drop at once, the item appears a second later.
        Assert.Contains("VIPPanel(Clone)/Coins  \"3500\"", shows[2]);
        Assert.DoesNotContain("one-shot room_counter", Between(output, "> click VIPGuide/Pay", "> wait 0.9"));
        Assert.Contains("one-shot room_counter", Between(output, "> wait 0.9", "> touch"));
        // Item 5 before item 4 is refused; after the lamp, 1000 coins cannot buy it and the tip shows.
        Assert.Contains("\"请先购置灯顶\"", shows[3]);
        Assert.Contains("one-shot room_lamp", output);
        Assert.DoesNotContain("one-shot room_chandelier", output);
        Assert.Contains("VIPPanel(Clone)/Coins  \"1000\"", shows[3]);
        Assert.Contains("VIPPanel(Clone)/Tip  ", shows[3]);
        Assert.Contains("\"vipRoomItems\":[1,0,0,0,1,0]", HostRun.Save(data));
        Assert.Contains("\"levelUnlock\":[1,0,0,0,0,1]", HostRun.Save(data));
        // A tap on the counter in the orthographic room plays it.
        var tap = Between(output, "> touch", "> click VIPPanel(Clone)/Back");
        Assert.Contains("Counter(Clone)", tap);
        Assert.Contains("[audio] one-shot room_counter", tap);
        Assert.Contains("WelcomePanel(Clone)/VIP", shows[4]);
        Assert.DoesNotContain("GuidePanel", shows[4]);
        // The second visit lists what is left and runs no guide.
        Assert.DoesNotContain("GuidePanel", shows[5]);
        Assert.DoesNotContain("Content/Counter", shows[5]);
        Assert.Contains("Content/Sofa", shows[5]);
        Assert.Contains("MissionPanel(Clone)/Confirm", shows[6]);
        Assert.DoesNotContain("VIPPanel", shows[6]);
    }

    static string Between(string s, string from, string to)
    {
        int i = s.IndexOf(from);
        return s.Substring(i, s.IndexOf(to, i) - i);
    }

    [Fact]
    public void OutfitsShowPickAndUnlockByVideo()
    {
        var data = HostRun.NewData();
        var output = HostRun.Run(data, "wait 1.5;click WelcomePanel(Clone)/VIP;wait 0.2;click VIPPanel(Clone)/Outfit;wait 0.1;show;" +
            "click Window/Cloth1;wait 0.1;show;click Window/Cloth1;wait 0.1;show");
        Assert.DoesNotContain("[exception]", output);
        var shows = output.Split("--- screen");
        Assert.Contains("Window/Name  \"小美\"", shows[1]);
        Assert.Contains("Window/Dialog  \"欢迎光临！\\n我是你的专属秘书。\"", shows[1]);
        Assert.Contains("Cloth1/Lock", shows[1]);
        Assert.DoesNotContain("Cloth0/Lock", shows[1]);
        // A locked outfit unlocks after the rewarded video.
        Assert.Contains("[ads] showVideo", output);
        Assert.DoesNotContain("Cloth1/Lock", shows[2]);
        Assert.Contains("\"npcCloths\":[1,1,0,0]", HostRun.Save(data));
        // An unlocked one becomes current.
        Assert.Contains("Window/Name  \"小雅\"", shows[3]);
        Assert.Contains("Window/Avatar  sprite=npc_1", shows[3]);
        Assert.Contains("\"currentCloth\":1", HostRun.Save(data));
    }
}
