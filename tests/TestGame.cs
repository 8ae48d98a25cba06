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
using UnityEngine.Purchasing;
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

    /// <summary>Completes the unlock purchase, as the store does once a player has paid.</summary>
    public TestGame Purchase()
    {
        var store = Main.main.MyIAPManager;
        store.ProcessPurchase(new PurchaseEventArgs(store.controller.products.all.Single()));
        return this;
    }

    /// <summary>From the menu through the loading screen to the map, the input unblocked.</summary>
    public TestGame ToMap()
    {
        Do("call MainMenu Play", "wait 8");
        Assert.True(Active("Map"));
        return this;
    }

    /// <summary>Straight into a level (the map's own path is tested on its own).</summary>
    public TestGame ToLevel(int level, GameMode mode = GameMode.gmChallenge)
    {
        ToMenu().CreatePlayer("Ann", mode);
        Main.main.player.SaveData.Level = level;
        Main.main.player.SaveData.UnlockedLevel = level;
        Do("load level", "wait 4");
        Assert.True(LevelInterface.instance.Playing);
        return this;
    }

    /// <summary>The swap that scores best, by the cells it would match; null when none matches.</summary>
    public (string from, string to)? BestSwap(Func<Token, int> worth = null)
    {
        var tabs = Board.board.Tabs;
        (string, string)? best = null;
        int bestScore = 0;
        foreach (var a in tabs)
        {
            foreach (var (dc, dl) in new[] { (1, 0), (0, 1) })
            {
                var b = Board.board.BoardTokenInColunaLinha(a.Coluna + dc, a.Linha + dl);
                if (a.Token == null || b == null || !Movable(a.Token) || !Movable(b)) continue;
                int score = Matched(Ids(a, b.AnexadoEm)).Sum(cell => 1 + (worth?.Invoke(tabs[cell.Item1, cell.Item2].Token) ?? 0));
                if (score > bestScore) (best, bestScore) = ((a.Token.name, b.name), score);
            }
        }
        return best;
    }

    private static bool Movable(Token t) => t.Info.PodeCair && t.PresoPattern == TabObstacle.None;

    /// <summary>The board's colours with cells a and b swapped; other pieces each a number of their own.</summary>
    private static int[,] Ids(BoardTab a, BoardTab b)
    {
        var ids = new int[Board.Linhas, Board.Colunas];
        foreach (var t in Board.board.Tabs) ids[t.Linha, t.Coluna] = t.Token != null && t.Token.Info.TipoToken == TipoToken.Token ? t.Token.TokenID : -1 - t.Linha * 8 - t.Coluna;
        (ids[a.Linha, a.Coluna], ids[b.Linha, b.Coluna]) = (ids[b.Linha, b.Coluna], ids[a.Linha, a.Coluna]);
        return ids;
    }

    private static HashSet<(int, int)> Matched(int[,] ids)
    {
        var cells = new HashSet<(int, int)>();
        for (int l = 0; l < Board.Linhas; l++)
            for (int c = 0; c < Board.Colunas; c++)
            {
                if (c + 2 < Board.Colunas && ids[l, c] > 0 && ids[l, c] == ids[l, c + 1] && ids[l, c] == ids[l, c + 2]) cells.UnionWith(new[] { (l, c), (l, c + 1), (l, c + 2) });
                if (l + 2 < Board.Linhas && ids[l, c] > 0 && ids[l, c] == ids[l + 1, c] && ids[l, c] == ids[l + 2, c]) cells.UnionWith(new[] { (l, c), (l + 1, c), (l + 2, c) });
            }
        return cells;
    }

    /// <summary>A swap of two neighbours that lines nothing up.</summary>
    public (string from, string to) DeadSwap()
    {
        foreach (var a in Board.board.Tabs)
        {
            var b = Board.board.BoardTokenInColunaLinha(a.Coluna + 1, a.Linha);
            if (a.Token == null || b == null || !Movable(a.Token) || !Movable(b)) continue;
            if (Matched(Ids(a, b.AnexadoEm)).Count == 0) return (a.Token.name, b.name);
        }
        throw new InvalidOperationException("no dead swap");
    }

    /// <summary>Closes the tutorials in the way, then makes the best swap.</summary>
    public string Move(Func<Token, int> worth = null)
    {
        while (Dialogs.Modals.Count > 0 && Dialogs.Modals[^1].name == "formHelp") Do("press Return", "wait 0.1");
        var swap = BestSwap(worth) ?? throw new InvalidOperationException("no move");
        return Do("drag " + swap.from + " " + swap.to, "wait 0.1");
    }

    /// <summary>Ends the run; an exception that a script threw during it fails the test.</summary>
    public void Dispose()
    {
        var errors = Engine.errors.ToList();
        Console.SetOut(console);
        Engine.Reset();
        Assert.Empty(errors);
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
