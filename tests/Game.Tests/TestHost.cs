// Test support: the engine stand-in is static, so tests run one at a time, each on a fresh start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host's scenes for a test, with PlayerPrefs in a temporary folder of its own.</summary>
public static class TestHost
{
    /// <summary>A new empty folder for persistentDataPath.</summary>
    public static string NewDataFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "vrdungeon-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A fresh start of the host (as `dotnet run --project host [-- modder]`) on dataFolder.</summary>
    public static Commands Start(string dataFolder, bool modder = false, params string[] more)
    {
        var args = new List<string> { "--data", dataFolder };
        if (modder)
        {
            args.Add("modder");
        }
        args.AddRange(more);
        // One seed for every test, so the floors and rolls a test meets are the same each run.
        UnityEngine.Random.InitState(1);
        Host.Start(args.ToArray());
        return new Commands(TextWriter.Null);
    }

    /// <summary>The next line standard input gives (the file dialog stand-in reads its path from it).</summary>
    public static void Answer(string line)
    {
        Console.SetIn(new StringReader(line + "\n"));
    }

    /// <summary>The IMGUI lines of the last frame and the active UI texts and images, as `show` prints them.</summary>
    public static List<string> Screen()
    {
        return GUI.ScreenLines.Concat(Commands.ScreenItems()).ToList();
    }
}
