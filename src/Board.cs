/*
 * Runs one match-three level on an 8 by 8 grid. Start reads the current level's row from
 * levels.txt into limits, objectives, level items and special cells, then fills the remaining
 * cells with plain tokens. During play, Swap changes the board by looping Matches, Clear and Fall
 * until nothing lines up and no chest sits on the bottom row, then checks for completion. Tabs is
 * indexed [linha, coluna] with row 0 at the bottom. Spawn, Place and Remove keep Tabs, TokenList
 * and each token's AnexadoEm in step, and the counters in Objectives and Statistics are what
 * Completed and Complete read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's board: its limits, statistics, objectives, level items and cells.
/// </summary>
public class Board : MonoBehaviour
{
    public static Board board;

    public BoardInfo Info = new BoardInfo();
    public BoardStatistics Statistics = new BoardStatistics();
    public BoardObjectives Objectives = new BoardObjectives();
    public BoardLevelItems LevelItems = new BoardLevelItems();
    public BoardStatus Status = BoardStatus.bsPlaying;
    public List<Token> TokenList = new List<Token>();
    /// <summary>
    /// Empty until Start, so BoardTokenInColunaLinha returns null for every position before then.
    /// </summary>
    public BoardTab[,] Tabs = new BoardTab[0, 0];
    public Token TokenMouseOver;
    public bool ShowingHelpSwapMode;

    /// <summary>
    /// Seconds since the last move and since the last new token.
    /// </summary>
    public float LastMovementTickCount, LastSpawnTickCount;

    public const int Colunas = 8, Linhas = 8;
    public int ChestsCollected;

    void Awake()
    {
        // The static field points at the most recent board to wake.
        board = this;
    }

    /// <summary>
    /// Loads the selected level's row of Resources/levels.txt: limits, stars, objectives, level items
    /// and special cells; plain tokens of five colours fill the rest with no line of three.
    /// </summary>
    void Start()
    {
        // The level number is matched as text against the first tab-separated column; a level with
        // no row makes First throw.
        int level = Main.main.player.SaveData.Level;
        string[] row = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "levels.txt"))
            .First(l => l.Split('\t')[0] == level.ToString()).Split('\t');
        // Columns: 1 is the move limit, 2 the time limit, 3 and 4 the three star thresholds for
        // moves and for time, 5 the objectives, 6 the level items and 7 the special cells. In 6
        // and 7, an entry of - is skipped.
        int[] stars = row[3].Split(',').Select(int.Parse).ToArray();
        int[] times = row[4].Split(',').Select(int.Parse).ToArray();
        Info.MovementsLimit = int.Parse(row[1]);
        Info.TimeLimit = int.Parse(row[2]);
        Info.Star1Moves = stars[0]; Info.Star2Moves = stars[1]; Info.Star3Moves = stars[2];
        Info.Star1Time = times[0]; Info.Star2Time = times[1]; Info.Star3Time = times[2];
        foreach (string objective in row[5].Split(','))
        {
            // Each objective is Name=count where Name is a BoardObjectives field, e.g. Token2=30
            // sets Token2.Qtde to 30 and adds an icon using the sprite token2.
            string[] pair = objective.Split('=');
            BoardObjective boardObjective = (BoardObjective)typeof(BoardObjectives).GetField(pair[0]).GetValue(Objectives);
            boardObjective.Qtde = int.Parse(pair[1]);
            boardObjective.LevelObjective = AddObjective(pair[0].ToLower());
        }

        foreach (string item in row[6].Split(',').Where(i => i != "-"))
        {
            BoardLevelItem levelItem = new BoardLevelItem { Item = item.Split('=')[0], Qtde = int.Parse(item.Split('=')[1]) };
            LevelItems.Items.Add(levelItem);
            // A chest item also gets its own objective icon linked to the item, whose Qtde is the
            // number of chests to collect.
            if (levelItem.Item == "chest_closed")
            {
                LevelObjectives.instance.ChestObjective = AddObjective(levelItem.Item);
                LevelObjectives.instance.ChestObjective.ObjectiveItem = levelItem;
            }
        }

        Tabs = new BoardTab[Linhas, Colunas];
        for (int linha = 0; linha < Linhas; linha++)
        {
            for (int coluna = 0; coluna < Colunas; coluna++)
            {
                Tabs[linha, coluna] = new BoardTab { Coluna = coluna, Linha = linha };
            }
        }

        foreach (string cell in row[7].Split(',').Where(c => c != "-"))
        {
            // A cell reads Name@coluna:linha, e.g. Chain@3:5 puts a chained plain token at column
            // 3, row 5; a name that does not parse as an obstacle is taken as a piece type.
            string[] parts = cell.Split('@', ':');
            BoardTab tab = Tabs[int.Parse(parts[2]), int.Parse(parts[1])];
            TabObstacle obstacle;
            if (Enum.TryParse(parts[0], out obstacle))
            {
                Spawn(tab, TipoToken.Token).PresoPattern = obstacle;
            }
            else
            {
                Spawn(tab, (TipoToken)Enum.Parse(typeof(TipoToken), parts[0]));
            }
        }

        // Foreach on the 2D array goes row by row from row 0, column 0, so when a cell is filled
        // the cells to its left and below it are already set, which are the only ones Spawn's
        // colour check reads.
        foreach (BoardTab tab in Tabs)
        {
            if (tab.Token == null)
            {
                Spawn(tab, TipoToken.Token);
            }
        }
    }

    private LevelObjective AddObjective(string sprite)
    {
        GameObject go = new GameObject("Objective_" + sprite);
        go.transform.SetParent(LevelObjectives.instance.transform);
        LevelObjective objective = go.AddComponent<LevelObjective>();
        objective.ObjectiveSprite = go.AddComponent<Image>();
        // Sprites load from Tokens/ plus the given name, e.g. Tokens/chest_closed.
        objective.ObjectiveSprite.sprite = getTokenSprite(sprite);
        return objective;
    }

    /// <summary>
    /// A new piece in the cell; a plain token takes a colour that makes no line of three.
    /// </summary>
    private Token Spawn(BoardTab tab, TipoToken tipo)
    {
        GameObject go = new GameObject();
        // Created under the board, so the localPosition set in Place is relative to it.
        go.transform.SetParent(transform);
        Token token = go.AddComponent<Token>();
        token.tokenSprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
        token.tokenSprite.transform.SetParent(go.transform);
        token.Info.Configure(tipo);
        if (tipo == TipoToken.Token)
        {
            do
            {
                // Rerolls a colour from 1 to 5 (Range excludes 6) while it would make three with
                // the two cells to its left or the two below; cells to the right and above are not
                // checked.
                token.TokenID = UnityEngine.Random.Range(1, 6);
            } while (SameColour(tab.Coluna - 1, tab.Linha, token) && SameColour(tab.Coluna - 2, tab.Linha, token)
                || SameColour(tab.Coluna, tab.Linha - 1, token) && SameColour(tab.Coluna, tab.Linha - 2, token));
            // Sprite names are token_0 plus the colour, e.g. token_03.
            token.Info.TokenSprite = "token_0" + token.TokenID;
        }
        else if (tipo == TipoToken.LevelItem)
        {
            // Every level item spawned here shows as a closed chest.
            token.Info.TokenSprite = "chest_closed";
        }

        token.tokenSprite.sprite = getTokenSprite(token.Info.TokenSprite);
        TokenList.Add(token);
        Place(token, tab);
        return token;
    }

    private bool SameColour(int coluna, int linha, Token token)
    {
        Token other = BoardTokenInColunaLinha(coluna, linha);
        // Off-board, empty and non-plain cells never count as the same colour.
        return other != null && other.Info.TipoToken == TipoToken.Token && other.TokenID == token.TokenID;
    }

    private void Place(Token token, BoardTab tab)
    {
        tab.Token = token;
        token.AnexadoEm = tab;
        token.name = "T" + tab.Coluna + "-" + tab.Linha;
        // 80 units per cell, centred on the board: column 0 sits at -280 and column 7 at 280, so
        // T2-5 lands at (-120, 120).
        token.transform.localPosition = new Vector3(tab.Coluna * 80 - 280, tab.Linha * 80 - 280, 0);
    }

    void FixedUpdate()
    {
        // Both idle timers grow every physics step even when paused; play time grows only while
        // the level is playing with no modal dialog open.
        LastMovementTickCount += Time.fixedDeltaTime;
        LastSpawnTickCount += Time.fixedDeltaTime;
        if (isPlaying() && LevelInterface.instance.Playing && Dialogs.Modals.Count == 0)
        {
            Statistics.TimePlaying += Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// A drag from one token to a neighbour: a swap that lines up three or more of one colour is a
    /// move, and its matches, falls, new tokens and cascades follow; any other swap is undone.
    /// </summary>
    public bool Swap(Token from, Token to)
    {
        // Refused with nothing changed unless play is on, no dialog is open, both tokens exist and
        // are orthogonal neighbours (distance 1), both are free to move, and neither the move
        // limit nor the time limit has run out.
        if (!isPlaying() || !LevelInterface.instance.Playing || Dialogs.Modals.Count > 0 || to == null
            || Math.Abs(from.AnexadoEm.Coluna - to.AnexadoEm.Coluna) + Math.Abs(from.AnexadoEm.Linha - to.AnexadoEm.Linha) != 1
            || !Swappable(from) || !Swappable(to) || !HasMovementsAvailable() || !HasTimeLeft())
        {
            return false;
        }

        BoardTab tabFrom = from.AnexadoEm, tabTo = to.AnexadoEm;
        // The swap is tried in place. Place overwrites both cells, so no clearing is needed, and a
        // swap that makes no line puts both back and costs no move.
        Place(from, tabTo);
        Place(to, tabFrom);
        if (Matches().Count == 0)
        {
            Place(from, tabFrom);
            Place(to, tabTo);
            return false;
        }

        Statistics.Movements++;
        LastMovementTickCount = 0;
        HashSet<Token> matched;
        // Cascades repeat until a pass finds no line. CollectChests runs only when there is none;
        // after it collects a chest, the empty match set clears nothing and the loop checks again.
        while ((matched = Matches()).Count > 0 || CollectChests())
        {
            foreach (Token t in matched)
            {
                Clear(t);
            }

            Fall();
        }

        // Completion is checked once, after the cascade settles.
        if (Completed())
        {
            Complete();
        }

        return true;
    }

    private static bool Swappable(Token t)
    {
        // Only pieces that can fall and carry no chain or ice may swap; the same test decides what
        // Fall can move.
        return t.Info.PodeCair && t.PresoPattern == TabObstacle.None;
    }

    /// <summary>
    /// The plain tokens in lines of three or more of one colour, chained and iced ones too.
    /// </summary>
    private HashSet<Token> Matches()
    {
        HashSet<Token> matched = new HashSet<Token>();
        for (int linha = 0; linha < Linhas; linha++)
        {
            for (int coluna = 0; coluna < Colunas; coluna++)
            {
                // From every cell it walks right and up while the colour holds, so a line of four
                // yields runs of 4, 3 and 2; the set keeps each token once.
                foreach (var (dc, dl) in new[] { (1, 0), (0, 1) })
                {
                    List<Token> line = new List<Token>();
                    Token first = BoardTokenInColunaLinha(coluna, linha);
                    // With i at 0 the first token is compared with itself, so a plain first token
                    // always starts its run.
                    for (int i = 0; first != null && first.Info.TipoToken == TipoToken.Token && SameColour(coluna + dc * i, linha + dl * i, first); i++)
                    {
                        line.Add(BoardTokenInColunaLinha(coluna + dc * i, linha + dl * i));
                    }

                    if (line.Count >= 3)
                    {
                        matched.UnionWith(line);
                    }
                }
            }
        }

        return matched;
    }

    /// <summary>
    /// A matched token leaves and scores, or is freed from its chain or ice; the obstacles beside it
    /// break.
    /// </summary>
    private void Clear(Token t)
    {
        BoardTab tab = t.AnexadoEm;
        if (t.PresoPattern != TabObstacle.None)
        {
            // A chained or iced token only loses its obstacle and scores nothing; it stays in
            // place, and if it is still in a line on the next pass it is removed then.
            Count(t.PresoPattern == TabObstacle.Chain ? Objectives.Chain : Objectives.Ice);
            t.PresoPattern = TabObstacle.None;
        }
        else
        {
            // A plain removal adds Main.ScorePorToken and counts the objective for that colour,
            // e.g. colour 4 counts Token4.
            Statistics.Score += Main.ScorePorToken;
            Count((BoardObjective)typeof(BoardObjectives).GetField("Token" + t.TokenID).GetValue(Objectives));
            Remove(t);
        }

        // The four neighbours are hit even when the token only lost its chain or ice.
        foreach (var (dc, dl) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
        {
            Token near = BoardTokenInColunaLinha(tab.Coluna + dc, tab.Linha + dl);
            if (near == null)
            {
                continue;
            }

            TipoToken tipo = near.Info.TipoToken;
            // Big rocks only set the flag; rocks, metal and imps count their own objective, and
            // gates count Gate. All of these are removed, while plain tokens and other pieces
            // beside the cleared token are left.
            if (tipo >= TipoToken.Bigrock_01 && tipo <= TipoToken.Bigrock_08)
            {
                Statistics.QuebrouBigRock = true;
            }
            else if (tipo == TipoToken.Rock || tipo == TipoToken.Metal || tipo == TipoToken.Imp)
            {
                Count(tipo == TipoToken.Rock ? Objectives.Rock : tipo == TipoToken.Metal ? Objectives.Metal : Objectives.Imp);
            }
            else if (tipo == TipoToken.Gate || (tipo >= TipoToken.GateTriangle && tipo <= TipoToken.GateStar))
            {
                Count(Objectives.Gate);
            }
            else
            {
                continue;
            }

            Remove(near);
        }
    }

    private static void Count(BoardObjective objective)
    {
        objective.Done++;
    }

    private void Remove(Token t)
    {
        // The cell is cleared first so the board no longer points at the destroyed object.
        t.AnexadoEm.Token = null;
        TokenList.Remove(t);
        Destroy(t.gameObject);
    }

    /// <summary>
    /// Falling pieces drop into the empty cells below them, stopped by pieces that stay put; new
    /// tokens fill the top.
    /// </summary>
    private void Fall()
    {
        for (int coluna = 0; coluna < Colunas; coluna++)
        {
            for (int linha = 0; linha < Linhas; linha++)
            {
                // Per column, bottom up: each empty cell pulls down the nearest piece above it,
                // and a piece that cannot move ends the search for that cell.
                for (int above = linha + 1; Tabs[linha, coluna].Token == null && above < Linhas; above++)
                {
                    Token t = Tabs[above, coluna].Token;
                    if (t != null)
                    {
                        if (!Swappable(t))
                        {
                            break;
                        }

                        // The old cell is cleared here because Place only sets the new one.
                        Tabs[above, coluna].Token = null;
                        Place(t, Tabs[linha, coluna]);
                    }
                }
            }

            // Refill walks down from the top row and stops at the first piece that cannot move;
            // each empty cell on the way gets a new token and resets the spawn timer.
            for (int linha = Linhas - 1; linha >= 0 && (Tabs[linha, coluna].Token == null || Swappable(Tabs[linha, coluna].Token)); linha--)
            {
                if (Tabs[linha, coluna].Token == null)
                {
                    Spawn(Tabs[linha, coluna], TipoToken.Token);
                    LastSpawnTickCount = 0;
                }
            }
        }
    }

    /// <summary>
    /// A chest on the bottom row is collected; true when one was.
    /// </summary>
    private bool CollectChests()
    {
        // Takes the first level item on row 0, one per call, so several chests on the bottom row
        // take several passes of Swap's loop.
        Token chest = TokenList.FirstOrDefault(t => t.Info.TipoToken == TipoToken.LevelItem && t.AnexadoEm.Linha == 0);
        if (chest == null)
        {
            return false;
        }

        ChestsCollected++;
        Remove(chest);
        // Fall runs after the removal so pieces drop into the chest's cell before matching
        // resumes.
        Fall();
        return true;
    }

    private bool Completed()
    {
        BoardLevelItem chest = LevelItems.Items.Find(i => i.Item == "chest_closed");
        // Every objective field must reach its Qtde, and ones the level did not set have Qtde 0,
        // so they pass at once. A level with a chest item also needs that many chests collected.
        return typeof(BoardObjectives).GetFields().Select(f => (BoardObjective)f.GetValue(Objectives)).All(o => o.Done >= o.Qtde)
            && (chest == null || ChestsCollected >= chest.Qtde);
    }

    /// <summary>
    /// Shows the level-completed dialog, then records the completion once the dialog has read the
    /// level's record and made its continue button usable.
    /// </summary>
    private void Complete()
    {
        Status = BoardStatus.bsCompleted;
        Statistics.MovementsOnLevelCompleted = Statistics.Movements;
        Statistics.TimeOnLevelCompleted = (int)Statistics.TimePlaying;
        // The leftovers never go below zero, e.g. a 20-move limit finished in 14 moves leaves 6;
        // time is cut to whole seconds first.
        Statistics.MovementsLeftOnLevelCompleted = Math.Max(0, Info.MovementsLimit - Statistics.Movements);
        Statistics.TimeLeftOnLevelCompleted = Math.Max(0, Info.TimeLimit - (int)Statistics.TimePlaying);
        LevelInterface.instance.Playing = false;
        Dialogs.ShowDialog(LevelInterface.instance.formLevelCompleted, 0.5f);
        // The continue button is read from the dialog's instance right after the dialog is shown;
        // the record waits on it.
        StartCoroutine(RecordCompletion(formLevelCompleted.instance.btContinue.GetComponent<Button>()));
    }

    private IEnumerator RecordCompletion(Button btContinue)
    {
        // Checked once a frame; nothing is saved until the continue button becomes interactable.
        while (!btContinue.interactable)
        {
            yield return null;
        }

        PlayerSaveData save = Main.main.player.SaveData;
        save.LevelInfo(save.Level).Completed = true;
        // Finishing level 100 also marks the ending.
        if (save.Level == 100)
        {
            save.Ending = true;
        }

        // The next level unlocks only when the current level was the furthest unlocked: finishing
        // level 5 with 5 unlocked makes 6 unlocked, while replaying 3 with 6 unlocked leaves 6.
        // Either way, the selected level then moves on by one.
        if (save.UnlockedLevel == save.Level)
        {
            save.UnlockedLevel++;
        }

        save.Level++;
        RateControl.LogEvent();
        Main.main.Save();
    }

    public bool isPlaying()
    {
        return Status == BoardStatus.bsPlaying;
    }

    /// <summary>
    /// False once a challenge-mode level has used its MovementsLimit.
    /// </summary>
    public bool HasMovementsAvailable()
    {
        // Moves are unlimited outside challenge mode; with a limit of 20, the 20th move is the
        // last one allowed.
        return Main.main.player.SaveData.GameMode != GameMode.gmChallenge || Statistics.Movements < Info.MovementsLimit;
    }

    /// <summary>
    /// False once a timed level has used its TimeLimit.
    /// </summary>
    public bool HasTimeLeft()
    {
        // Time is unlimited outside timed mode; TimePlaying is compared in seconds against the
        // limit.
        return Main.main.player.SaveData.GameMode != GameMode.gmTimed || Statistics.TimePlaying < Info.TimeLimit;
    }

    /// <summary>
    /// Null off the board.
    /// </summary>
    public Token BoardTokenInColunaLinha(int coluna, int linha)
    {
        // The bounds come from Tabs itself, so before Start every position is off the board.
        if (linha < 0 || coluna < 0 || linha >= Tabs.GetLength(0) || coluna >= Tabs.GetLength(1))
        {
            return null;
        }

        return Tabs[linha, coluna].Token;
    }

    public Sprite getTokenSprite(string name)
    {
        return Resources.Load<Sprite>("Tokens/" + name);
    }

    public void ShowHint(bool show)
    {
        LevelInterface.instance.HintArrow.gameObject.SetActive(show);
    }

    public void FadeIn()
    {
        Fade(1);
    }

    public void FadeOut()
    {
        Fade(0);
    }

    private void Fade(float alpha)
    {
        foreach (Token t in TokenList)
        {
            // Tweens each token sprite's colour to white with that alpha over half a second;
            // FadeIn shows the tokens and FadeOut hides them.
            t.tokenSprite.DOColor(new Color(1, 1, 1, alpha), 0.5f);
        }
    }
}

[Serializable]
public class BoardInfo
{
    public int MovementsLimit;
    public int TimeLimit;
    public int Star1Moves, Star2Moves, Star3Moves;
    public int Star1Time, Star2Time, Star3Time;
}

[Serializable]
public class BoardStatistics
{
    public int Movements;
    public float TimePlaying;
    public float CoinsAnimating;
    public int Score;
    public bool QuebrouBigRock;
    public int Stars;
    public int MovementsOnLevelCompleted;
    public int TimeOnLevelCompleted;
    public int MovementsLeftOnLevelCompleted;
    public int TimeLeftOnLevelCompleted;
    public bool BoughtExtraMoves;
    public bool BoughtExtraTime;
}

[Serializable]
public class BoardObjective
{
    /// <summary>
    /// How many the level asks for; 0 when it asks for none.
    /// </summary>
    public int Qtde;
    /// <summary>
    /// Counted up by Clear; Completed compares it with Qtde.
    /// </summary>
    public int Done;
    public LevelObjective LevelObjective;

    public int Gold()
    {
        return 100;
    }
}

[Serializable]
public class BoardObjectives
{
    /// <summary>
    /// Found by name through reflection: Clear reads Token plus the colour id, and levels.txt
    /// objectives must use these exact field names.
    /// </summary>
    public BoardObjective Token1 = new BoardObjective(), Token2 = new BoardObjective(), Token3 = new BoardObjective(),
        Token4 = new BoardObjective(), Token5 = new BoardObjective(), GoldTile = new BoardObjective(),
        Metal = new BoardObjective(), Rock = new BoardObjective(), Chain = new BoardObjective(),
        Imp = new BoardObjective(), Gate = new BoardObjective(), Ice = new BoardObjective();
}

[Serializable]
public class BoardLevelItem
{
    /// <summary>
    /// The item's name, such as chest_closed or bag_gold.
    /// </summary>
    public string Item;
    public int Qtde;
}

[Serializable]
public class BoardLevelItems
{
    public List<BoardLevelItem> Items = new List<BoardLevelItem>();
}

public class BoardTab
{
    /// <summary>
    /// The cell's own index in Tabs, so a token can find its neighbours through AnexadoEm.
    /// </summary>
    public int Coluna, Linha;
    public Token Token;
    public bool Invisible, Locked;

    public bool IsInvisibleOrLocked()
    {
        return Invisible || Locked;
    }
}
