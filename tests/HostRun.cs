using System.Diagnostics;
using Xunit;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

// The tests run one after another: each host keeps its frames in step with the wall clock.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host as its own process (the game keeps static singletons, so a scene loads once
/// a process) on a few commands, and returns what it printed.</summary>
static class HostRun
{
    public static string NewData()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Run(string data, string commands, string extraArgs = "")
    {
        var host = Path.Combine(System.AppContext.BaseDirectory, "Host.dll");
        var psi = new ProcessStartInfo("dotnet", $"\"{host}\" --data \"{data}\" {extraArgs}")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = data,
        };
        using var p = Process.Start(psi);
        var err = p.StandardError.ReadToEndAsync();
        var output = p.StandardOutput.ReadToEndAsync();
        p.StandardInput.Write(commands.Replace(";", "\n") + "\n");
        p.StandardInput.Close();
        if (!p.WaitForExit(300_000)) p.Kill(true);
        return output.Result + err.Result;
    }

    /// <summary>The screens printed by `show`, in order, each up to its closing line.</summary>
    public static string[] Screens(string output) =>
        output.Split("--- screen").Skip(1).Select(s => s.Substring(0, s.IndexOf("\n---\n") + 1)).ToArray();

    /// <summary>The last screen printed by `show`.</summary>
    public static string LastScreen(string output)
    {
        var i = output.LastIndexOf("--- screen");
        return i < 0 ? "" : output.Substring(i);
    }

    public static string Save(string data) => File.ReadAllText(Path.Combine(data, "data.json"));

    public static int Coins(string output) =>
        int.Parse(Regex.Match(LastScreen(output), @"Coins\S*\s+""(\d+)""").Groups[1].Value);
}
