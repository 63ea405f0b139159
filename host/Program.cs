// The start: builds the game's scene in code and runs the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// `host [modder [--size WxH]] [--data DIR]`: builds the home base (or the room editor), then runs the
    /// commands read from standard input, one a line, until it ends.
    /// </summary>
    public static int Main(string[] args)
    {
        Host.Start(args);
        var commands = new Commands(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            commands.Run(line);
        }
        return 0;
    }
}

public static class Host
{
    /// <summary>The scene index of the home base and of the room editor.</summary>
    public const int HomeBaseScene = 0, RoomEditorScene = 1;

    static Dictionary<FieldInfo, object> _staticsAtStart;

    /// <summary>
    /// A fresh start, as launching the program: forgets the engine's state and the game's static
    /// fields, sets the data paths, registers the scenes, builds the prefabs and loads the first
    /// scene (the room editor with "modder"). "--data DIR" sets persistentDataPath (PlayerPrefs).
    /// </summary>
    public static void Start(string[] args)
    {
        bool modder = args.Contains("modder");
        string data = null;
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--data")
            {
                data = args[i + 1];
            }
        }
        if (data == null)
        {
            data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".vrdungeon");
        }
        Directory.CreateDirectory(data);

        Engine.Reset();
        ResetGameStatics();
        Engine.Log = s => Console.WriteLine(s);
        Application.dataPath = GameDataFolder();
        Application.persistentDataPath = data;
        // The editor's start screen picks the new room's size: "--size WxH".
        int at = Array.IndexOf(args, "--size");
        if (at >= 0 && at + 1 < args.Length)
        {
            var wh = args[at + 1].Split('x');
            ModdingHandlerRooms.initSize = new Vector2Int(int.Parse(wh[0]), int.Parse(wh[1]));
        }
        Kit.ClearAssets();
        Prefabs.Build();
        Engine.RegisterScene(HomeBaseScene, "HomeBase", HomeBase.Build);
        Engine.RegisterScene(RoomEditorScene, "RoomEditor", RoomEditor.Build);
        Engine.LoadSceneNow(modder ? RoomEditorScene : HomeBaseScene);
    }

    /// <summary>The folder that holds gamedata/: next to the program, or up from it (a source checkout).</summary>
    public static string GameDataFolder()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        for (var d = dir; d != null; d = d.Parent)
        {
            if (Directory.Exists(Path.Combine(d.FullName, "gamedata")))
            {
                return d.FullName;
            }
        }
        return AppContext.BaseDirectory;
    }

    /// <summary>
    /// Puts the game's static fields (GameHandler.instance, IngameConsole.show, Settings.specCam,
    /// ...) back to their values at the first start, as a new process would have them.
    /// </summary>
    static void ResetGameStatics()
    {
        var fields = typeof(GameHandler).Assembly.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly && !f.Name.Contains("<"))
            .ToList();
        if (_staticsAtStart == null)
        {
            _staticsAtStart = new Dictionary<FieldInfo, object>();
            foreach (var f in fields)
            {
                _staticsAtStart[f] = f.GetValue(null);
            }
            return;
        }
        foreach (var kv in _staticsAtStart)
        {
            kv.Key.SetValue(null, kv.Value);
        }
    }
}
