/*
 * Plays the game's levels end to end through a TestGame harness and checks moves, objectives,
 * obstacles, purchases of extra moves or time, stars and records, menus and power-up targets. Each
 * test starts a fresh game inside a using block, so the game is disposed when the test ends. Tests
 * drive the game with Do commands such as wait, press, call, drag and point. They read the results
 * from the statics Board.board, Main.main.player.SaveData and the form instances, and
 * game.Screen(name) returns a panel's text, with label strings in quotes. Some tests set limits,
 * gold or records on those statics directly to reach a state quickly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The level, out of moves, out of time, level completed, power-up targets.</summary>
public class LevelTests
{
    [Fact]
    public void LevelOneFromTheMapIntroSwapsTutorialsCompletionAndBackToTheMap()
    {
        using var game = TestGame.Start().ToMenu().CreatePlayer("Ann").ToMap();
        // Sets the random seed once the map is reached, before level 1 is dealt, so the level's
        // board comes from that fixed seed.
        UnityEngine.Random.seed = 5;
        game.Do("call MapDialog SkipDialog", "wait 1.5", "call SchoolScreen Map", "wait 1", "call MapLevel1 Click", "wait 5");
        Assert.Contains("\"Level 1 / Get ready!\"", game.Screen("Level"));
        game.Do("wait 4.5");
        Assert.Contains("\"Drag a token onto a neighbour", game.Screen("formHelp"));
        game.Do("press Return");

        // A swap that makes no match is sent first, and the move counter has to stay at 0 after
        // it.
        var dead = game.DeadSwap();
        game.Do("drag " + dead.from + " " + dead.to, "wait 0.1");
        Assert.Equal(0, Board.board.Statistics.Movements);
        game.Move();
        Assert.Equal(1, Board.board.Statistics.Movements);
        Assert.True(Board.board.Statistics.Score >= 30);
        // After one move the label reads 19, so this level allows 20 moves.
        Assert.Contains("MovementsLeftLabel \"19\"", game.Screen("Level"));
        game.Do("wait 2.5");
        Assert.Contains("\"Gates block the way.", game.Screen("formHelp"));

        game.Move();
        game.Do("wait 2.5");
        Assert.Contains("Bring the chest down", game.Screen("formHelp"));
        // Colour 1 and the chest's column first, until the level is done.
        for (int i = 0; i < 18 && Board.board.isPlaying(); i++)
            game.Move(t => t.TokenID == 1 ? 2 : t.AnexadoEm.Coluna == 3 && t.AnexadoEm.Linha < 2 ? 3 : 0);
        // Two moves are spent before the loop and it makes at most 18 more, so it stops at the
        // 20-move limit at the latest; the assert then requires that the level was completed
        // within those moves.
        Assert.Equal(BoardStatus.bsCompleted, Board.board.Status);
        game.Do("press Space", "wait 5");
        Assert.True(game.Active("formLevelCompleted"));
        Assert.InRange(Board.board.Statistics.Stars, 1, 3);
        Assert.Equal(new[] { 6, 1, 1 }, formLevelCompleted.instance.Objectives.Take(3).Select(o => o.Total));
        Assert.Equal(2200, Main.main.player.SaveData.Gold);
        game.Do("press Return", "wait 5");
        Assert.Equal("map", SceneManager.GetActiveScene().name);
        // Both the unlocked level and the current level have to move on from 1 to 2 after the
        // first win.
        Assert.Equal((2, 2), (Main.main.player.SaveData.UnlockedLevel, Main.main.player.SaveData.Level));
        Assert.True(Main.main.player.SaveData.LevelInfo(1).Completed);
        Assert.Equal(1, RateControl.instance.EventCount);
    }

    /// <summary>Colours a line X Y X at row linha with X below Y, then swaps X up into the line.</summary>
    private static void LineUp(TestGame game, int coluna, int linha)
    {
        // LineUp(game, 1, 4) sets T0-4 and T2-4 to colour 1, T1-4 to colour 2 and T1-3 to colour
        // 1, then drags T1-3 onto T1-4, so a row of three colour-1 tokens forms at row 4.
        foreach (var (c, l, id) in new[] { (coluna - 1, linha, 1), (coluna, linha, 2), (coluna + 1, linha, 1), (coluna, linha - 1, 1) })
            Board.board.BoardTokenInColunaLinha(c, l).TokenID = id;
        // The returned text must be the drag echo for the same two cells, for example "dragged
        // T1-3 to T1-4" for LineUp(game, 1, 4).
        Assert.Equal($"dragged T{coluna}-{linha - 1} to T{coluna}-{linha}", game.Do($"drag T{coluna}-{linha - 1} T{coluna}-{linha}"));
    }

    /// <summary>
    /// On level 22 the rock at (1, 5), next to the matched row 4, must be gone. On level 6 dragging
    /// the chained token leaves 0 moves and its name T2-2, so it was not swapped, and a match
    /// beside it frees it. On level 4 a match at row 3 breaks the big rock.
    /// </summary>
    [Fact]
    public void ObstaclesBreakBesideMatchesAndChainedTokensAreFreedNotSwapped()
    {
        using (var game = TestGame.Start().ToLevel(22))
        {
            LineUp(game, 1, 4);
            Assert.Equal(1, Board.board.Statistics.Movements);
            Assert.InRange(Board.board.Objectives.Rock.Done, 1, 2);
            Assert.NotEqual(TipoToken.Rock, Board.board.BoardTokenInColunaLinha(1, 5).Info.TipoToken);
        }
        using (var game = TestGame.Start().ToLevel(6))
        {
            var chained = Board.board.BoardTokenInColunaLinha(2, 2);
            game.Do("drag T2-2 T2-3");
            Assert.Equal((0, "T2-2"), (Board.board.Statistics.Movements, chained.name));
            LineUp(game, 1, 2);
            Assert.Equal(TabObstacle.None, chained.PresoPattern);
            Assert.InRange(Board.board.Objectives.Chain.Done, 1, 2);
        }
        using (var game = TestGame.Start().ToLevel(4))
        {
            LineUp(game, 3, 3);
            Assert.True(Board.board.Statistics.QuebrouBigRock);
        }
    }

    /// <summary>
    /// A limit of 1 ends the level after one move. Gold 320 shows a shortfall of 180, so ten moves
    /// cost 500. Buying with 600 leaves 100 and raises the limit from 1 to 11.
    /// </summary>
    [Fact]
    public void OutOfMovesBuysTenMovesOrShowsTheShortfall()
    {
        using var game = TestGame.Start().ToLevel(9);
        Board.board.Info.MovementsLimit = 1;
        game.Move();
        game.Do("wait 1.2");
        Assert.True(game.Active("formNoMovesLeft"));
        Main.main.player.SaveData.Gold = 320;
        game.Do("call formNoMovesLeft Buy");
        Assert.Contains("\"You need 180 more coins\"", game.Screen("formNoMovesLeft"));
        game.Do("wait 2");
        Main.main.player.SaveData.Gold = 600;
        game.Do("press Return", "wait 2");
        Assert.Equal((100, 11, true), (Main.main.player.SaveData.Gold, Board.board.Info.MovementsLimit, LevelInterface.instance.Playing));
        Assert.False(game.Active("formNoMovesLeft"));
        Assert.True(Board.board.Statistics.BoughtExtraMoves);
    }

    /// <summary>
    /// Gold 499 shows a shortfall of 1, so thirty seconds cost 500. Paying from 500 leaves 0 and
    /// raises the limit from 3 to 33.
    /// </summary>
    [Fact]
    public void OutOfTimeBuysThirtySecondsOrShowsTheShortfall()
    {
        using var game = TestGame.Start().ToLevel(9, GameMode.gmTimed);
        Board.board.Info.TimeLimit = 3;
        game.Do("wait 3");
        Assert.True(game.Active("formTimeOver"));
        Assert.Contains("TimeLeftLabel \"00:00\"", game.Screen("Level"));
        Main.main.player.SaveData.Gold = 499;
        game.Do("press Return");
        Assert.Contains("\"You need 1 more coins\"", game.Screen("formTimeOver"));
        game.Do("wait 2");
        Main.main.player.SaveData.Gold = 500;
        game.Do("press Return", "wait 1.5");
        Assert.Equal((0, 33), (Main.main.player.SaveData.Gold, Board.board.Info.TimeLimit));
        Assert.True(LevelInterface.instance.Playing && Board.board.HasTimeLeft());
    }

    /// <summary>
    /// The record starts at 20 moves, 50 seconds and 1 star, and each value is replaced only when
    /// the new one is lower. 12 moves is stored but 25 leaves 20, 46 seconds is stored but 80
    /// leaves 50, and time is kept as the lower value in challenge mode too (40). Saved stars never
    /// drop below the earlier 1, as the 0-star row shows. After 8 seconds the star just past the
    /// earned count must not be shown.
    /// </summary>
    [Theory]
    [InlineData(GameMode.gmChallenge, 12, 40, 2)]
    [InlineData(GameMode.gmChallenge, 25, 40, 0)]
    [InlineData(GameMode.gmTimed, 30, 46, 3)]
    [InlineData(GameMode.gmTimed, 30, 80, 1)]
    public void StarsComeFromMovesOrTimeAndOnlyBeatenRecordsAreKept(GameMode mode, int moves, int seconds, int stars)
    {
        using var game = TestGame.Start().ToLevel(9, mode);
        var record = Main.main.player.SaveData.LevelInfo(9);
        (record.Movements, record.Time) = (20, 50);
        record.SetStars(1, Difficulty.casual);
        Board.board.Statistics.MovementsOnLevelCompleted = moves;
        Board.board.Statistics.TimeOnLevelCompleted = seconds;
        Board.board.Status = BoardStatus.bsCompleted;
        Dialogs.ShowDialog(LevelInterface.instance.formLevelCompleted);
        Assert.Equal(stars, Board.board.Statistics.Stars);
        Assert.Equal((System.Math.Min(20, moves), System.Math.Min(50, seconds)), (record.Movements, record.Time));
        Assert.Equal(System.Math.Max(1, stars), record.Stars);
        game.Do("wait 8");
        Assert.False(game.Active("Star" + (stars + 1)));
    }

    /// <summary>
    /// The first-win test ends at 2200 gold, while this replay of a completed level ends at 2000.
    /// Only objective rows scaled above half count as shown, which gives the totals 6 and 1.
    /// </summary>
    [Fact]
    public void AReplayRewardsOnlyTheChest()
    {
        using var game = TestGame.Start().ToLevel(1);
        Main.main.player.SaveData.LevelInfo(1).Completed = true;
        Board.board.Status = BoardStatus.bsCompleted;
        Dialogs.ShowDialog(LevelInterface.instance.formLevelCompleted);
        game.Do("wait 8");
        var shown = formLevelCompleted.instance.Objectives.Where(o => o.transform.localScale.x > 0.5f).Select(o => o.Total);
        Assert.Equal(new[] { 6, 1 }, shown);
        Assert.Equal(2000, Main.main.player.SaveData.Gold);
    }

    /// <summary>
    /// Entering level 4 unlocks the wand before any input. Its help text mentions the big rock, and
    /// closing the help shows the wand's popup and the Wand button, but no Hammer. Level 5 opens
    /// the casual bonus power-up help instead.
    /// </summary>
    [Fact]
    public void PowerUpsUnlockWithTheirPopupAndTheBonusHelpShows()
    {
        using (var game = TestGame.Start().ToLevel(4))
        {
            Assert.True(Main.main.player.GetPowerUpSave(LevelPowerUps.Wand).Unlocked);
            game.Do("wait 1");
            Assert.Contains("big rock", LevelInterface.instance.formHelp.labelHelp.text);
            game.Do("press Return", "wait 2.5");
            Assert.Contains("\"The wand is ready!", game.Screen("formPowerUpUnlocked"));
            Assert.True(game.Active("Wand") && !game.Active("Hammer"));
        }
        using (var game = TestGame.Start().ToLevel(5))
        {
            game.Do("wait 2.5");
            Assert.True(game.Active("formHelpBonusPowerUpCasual"));
        }
    }

    /// <summary>
    /// Each form is opened from the level and closed with Escape before the next one. A restart
    /// reloads the "level" scene with no modal left open, and BackToMap reaches the "map" scene.
    /// </summary>
    [Fact]
    public void LevelMenuRestartOptionsAndBackToMap()
    {
        using var game = TestGame.Start().ToLevel(9);
        game.Do("call Level Menu");
        Assert.True(game.Active("formMenu"));
        game.Do("call Level Options");
        Assert.True(game.Active("formOptions"));
        game.Do("press Escape", "call Level QuitGame");
        Assert.True(game.Active("formQuitGame"));
        game.Do("press Escape", "call Level RestartLevel", "wait 5");
        Assert.Equal(("level", 0), (SceneManager.GetActiveScene().name, Dialogs.Modals.Count));
        game.Do("wait 1", "call Level BackToMap", "wait 5");
        Assert.Equal("map", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// At power-up level 3 the wand aimed at T3-3 hits the plus shape of five cells around it, and
    /// the Board screen marks each one with '*'. The hammer hits only its own cell. The lightning
    /// hits every plain token of the colour at T4-4, and clicking Lightning a second time empties
    /// the list.
    /// </summary>
    [Fact]
    public void ASelectedPowerUpListsTheTokensItWouldHit()
    {
        using var game = TestGame.Start().ToLevel(22);
        foreach (var p in LevelPowerUpBar.instance.LevelPowerUpList) p.PowerUpSave.Level = 3;
        game.Do("call Wand Click", "point T3-3", "wait 0.05");
        Assert.Equal(new[] { "T3-2", "T3-3", "T2-3", "T4-3", "T3-4" }, LevelPowerUpBar.instance.TokensAfetados.Select(t => t.name));
        Assert.Equal(5, game.Screen("Board").Count(c => c == '*'));
        game.Do("call Hammer Click", "point T1-5", "wait 0.05");
        Assert.Equal("T1-5", LevelPowerUpBar.instance.TokensAfetados.Single().name);
        game.Do("call Lightning Click", "point T4-4", "wait 0.05");
        int colour = Board.board.BoardTokenInColunaLinha(4, 4).TokenID;
        Assert.Equal(Board.board.TokenList.Count(t => t.Info.TipoToken == TipoToken.Token && t.TokenID == colour), LevelPowerUpBar.instance.TokensAfetados.Count);
        game.Do("call Lightning Click", "wait 0.05");
        Assert.Empty(LevelPowerUpBar.instance.TokensAfetados);
    }

    /// <summary>
    /// With CheatMode=true passed to Start, pressing U on level 2 shows the Lightning button and
    /// sets its level to 2.
    /// </summary>
    [Fact]
    public void TheUCheatUnlocksAndStepsThePowerUps()
    {
        using var game = TestGame.Start("CheatMode=true").ToLevel(2);
        game.Do("press U");
        Assert.True(game.Active("Lightning"));
        Assert.Equal(2, Main.main.player.GetPowerUpSave(LevelPowerUps.Lightning).Level);
    }
}
