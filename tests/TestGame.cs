using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using UnityEngine;
using Xunit;

/// <summary>
/// One run of the game through the example host, in its own save folder. The game keeps static
/// state, so a new run first puts every static back as a new process would have it.
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly Host Host;
    public readonly string Folder;
    private readonly StringWriter log = new StringWriter();
    private readonly TextWriter console = Console.Out;

    private TestGame(string folder, string[] settings)
    {
        Folder = folder;
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        ResetStatics();
        Console.SetOut(log);
        Host = new Host(settings);
    }

    public static TestGame Start(params string[] settings) =>
        new TestGame(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")), settings);

    /// <summary>Ends this run and starts the game again on the same save folder.</summary>
    public TestGame Restart(params string[] settings)
    {
        Dispose();
        return new TestGame(Folder, settings);
    }

    public string Log => log.ToString();

    public string Do(params string[] commands) => string.Join("\n", commands.Select(Host.Do));

    public string Screen(string name = null) => Host.Screen(name == null ? null : Host.Find(name));

    public bool Active(string name) => Engine.roots.SelectMany(g => g.GetComponentsInChildren<Transform>()).Any(t => t.name == name);

    public string SaveFile => Path.Combine(Main.main.MainConfig.SaveFolder, "save.dat");

    public SaveData ReadSave()
    {
        var save = new SaveData();
        using (var reader = new BsonReader(File.OpenRead(SaveFile))) new JsonSerializer().Populate(reader, save);
        return save;
    }

    /// <summary>From the splash to the main menu with its input unblocked.</summary>
    public TestGame ToMenu()
    {
        Do("wait 12");
        Assert.True(Active("MainMenu"));
        return this;
    }

    public TestGame CreatePlayer(string name, GameMode mode = GameMode.gmChallenge)
    {
        if (!Active("formCreatePlayer")) Do("call MainMenu ChangePlayer", "call formPlayers NewPlayer");
        Assert.Equal("typed into edName", Do("type edName " + name));
        Do("call formCreatePlayer NewPlayerOk", "wait 0.5", "call formGameMode SetGameMode " + (int)mode, "wait 0.5", "call formDifficulty SetDifficulty 0", "wait 0.5");
        return this;
    }

    /// <summary>From the menu through the loading screen to the map, the input unblocked.</summary>
    public TestGame ToMap()
    {
        Do("call MainMenu Play", "wait 6");
        Assert.True(Active("Map"));
        return this;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
    }

    private static Dictionary<FieldInfo, object> pristine;

    /// <summary>Puts each static back to what it held before the first run; lists start again as copies.</summary>
    private static void ResetStatics()
    {
        Engine.Reset();
        pristine ??= typeof(Main).Assembly.GetTypes().Concat(typeof(Engine).Assembly.GetTypes())
            .Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains('<'))
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .ToDictionary(f => f, f => f.GetValue(null) is IList list && !(list is Array) ? new ArrayList(list) : f.GetValue(null));
        foreach (var (field, value) in pristine)
        {
            if (value is ArrayList items)
            {
                var list = (IList)Activator.CreateInstance(field.FieldType);
                foreach (var item in items) list.Add(item);
                field.SetValue(null, list);
            }
            else field.SetValue(null, value);
        }
        LocalizationManager.Sources[0].Import_CSV("", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.txt")), eSpreadsheetUpdateMode.Replace, '\t');
    }
}
