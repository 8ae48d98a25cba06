/*
 * Drives the map scene and the school shop through the scripted TestGame host. Each test seeds a
 * new player's save, then sends text commands such as call, point, leave, press and wait. It then
 * checks the rendered screen text, the names of played sounds, save fields and the active scene.
 * Waits advance game time, so scrolls, fades, count-ups and dialogs finish before the assertions
 * read them. Every test disposes its game through using, so the next test starts from a fresh
 * host.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The map and the school shop.</summary>
public class MapTests
{
    /// <summary>
    /// Creates the player from the menu and hands its save data to prepare before ToMap, so the map
    /// is built from the edited unlocks, gold and dialog flags. The settings strings go to
    /// TestGame.Start as config overrides such as "Demo=true".
    /// </summary>
    private static TestGame MapWith(Action<PlayerSaveData> prepare, params string[] settings)
    {
        var game = TestGame.Start(settings).ToMenu().CreatePlayer("Ann");
        prepare(Main.main.player.SaveData);
        return game.ToMap();
    }

    [Fact]
    public void LevelButtonsShowStarsSelectionAndLocksAndRespondToClicksAndHover()
    {
        // Level 1 is finished with three stars and level 2 with one star, 14 moves and 75 seconds.
        // Levels up to 3 are unlocked and level 3 is selected.
        using var game = MapWith(save =>
        {
            (save.UnlockedLevel, save.Level) = (3, 3);
            save.LevelInfo(1).Completed = true;
            save.LevelInfo(1).SetStars(3, Difficulty.casual);
            var two = save.LevelInfo(2);
            (two.Completed, two.Movements, two.Time) = (true, 14, 75);
            two.SetStars(1, Difficulty.casual);
        });
        // Each button appears as its name, its state and one star character per star. Level 4 is
        // beyond UnlockedLevel 3, so it shows as disabled.
        string map = game.Screen("Content");
        Assert.Contains("MapLevel1 level_finished ***\n", map);
        Assert.Contains("MapLevel2 level_finished *\n", map);
        Assert.Contains("MapLevel3 level_selected \n", map);
        Assert.Contains("MapLevel4 level_disabled \n", map);
        // The map has scrolled to the active level's button (y 120).
        Assert.Equal(1354 - 120, Map.instance.Content.anchoredPosition.y, 1);

        // Clicking a locked level leaves the selection at 3 and plays the locked sound last.
        game.Do("call MapLevel5 Click");
        Assert.Equal(3, Main.main.player.SaveData.Level);
        Assert.Equal("sfx-levellocked", MasterAudio.played[^1]);
        game.Do("point MapLevel2");
        Assert.Contains("\"Level <color=white>2</color>\"", game.Screen("labelLevelInfoPanel"));
        // The stored 75 seconds is shown as one minute and 15 seconds.
        Assert.Contains("\"01m 15s\"", game.Screen("labelTimeInfoPanel"));
        Assert.True(game.Active("LevelInfoObject") && !game.Active("LockedObject"));
        // Hovering the selected level and leaving it must write no error to the command output.
        Assert.DoesNotContain("error", game.Do("point MapLevel3", "leave MapLevel3"));
        // A first click on a different level only selects it and hides the info panel. The second
        // click after the short wait starts the level, and the five-second wait lets the scene
        // load finish.
        game.Do("leave MapLevel2", "call MapLevel2 Click");
        Assert.False(game.Active("LevelInfo"));
        Assert.Equal(2, Main.main.player.SaveData.Level);
        Assert.Same(Map.instance.ActiveMapLevelButton, Host.Find("MapLevel2").GetComponent<MapLevel>());
        game.Do("wait 0.3", "call MapLevel2 Click", "wait 5");
        Assert.Equal("level", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Level 15 without the purchase goes to the paywall. Buying first, or playing level 14, loads
    /// the level scene.
    /// </summary>
    [Theory]
    [InlineData(15, false, "paywall")]
    [InlineData(15, true, "level")]
    [InlineData(14, false, "level")]
    public void PlayingFromLevel15NeedsTheUnlockedGame(int level, bool bought, string scene)
    {
        using var game = MapWith(save => (save.UnlockedLevel, save.Level) = (level, level));
        if (bought) game.Purchase();
        game.Do("call MapLevel" + level + " Click", "wait 5");
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StoryDialogsComeAtTheirLevelsGoOnAndUnlockWhatTheySay()
    {
        // A new player who has seen no dialogs gets the opening story dialog. NextDialog steps
        // through its pages, and Escape closes it while recording dialog1 as seen.
        using (var game = TestGame.Start().ToMenu().CreatePlayer("Ann").ToMap())
        {
            Assert.Contains("\"Hello, <color=black>Ann</color>! Welcome to the school of magic.\"", game.Screen("MapDialog"));
            Assert.Contains("BoxDialogTitleLeftLabel \"Witch\"", game.Screen("MapDialog"));
            game.Do("call MapDialog NextDialog", "wait 0.5");
            Assert.Contains("\"The school has fallen into ruin.\"", game.Screen("MapDialog"));
            game.Do("call MapDialog NextDialog", "wait 1");
            Assert.Contains("BoxDialogTitleRightLabel \"Old Wizard\"", game.Screen("MapDialog"));
            game.Do("press Escape", "wait 0.1");
            Assert.Contains("dialog1", Main.main.player.SaveData.PlayerDialog.Dialogs);
            Assert.True(game.Active("ArrowMap") && !game.Active("MapDialog"));
        }
        // Reaching level 9 brings the shop dialog. Skipping it unlocks the skull but leaves the
        // hat locked.
        using (var game = MapWith(save => save.UnlockedLevel = 9))
        {
            Assert.Contains("\"New items are for sale at the school.\"", game.Screen("MapDialog"));
            game.Do("call MapDialog SkipDialog", "wait 6");
            Assert.False(Main.main.player.SaveData.GetSchoolItem("skull", false).Locked);
            Assert.True(Main.main.player.SaveData.GetSchoolItem("hat", false).Locked);
        }
    }

    [Fact]
    public void DemoBuildsEndAtLevel41()
    {
        // In a demo build with level 41 unlocked, the demo-ended form replaces the play button. It
        // comes back when level 41 is clicked after Escape.
        using var game = MapWith(save => save.UnlockedLevel = 41, "Demo=true");
        Assert.True(game.Active("formDemoEnded") && !game.Active("btPlay"));
        game.Do("press Escape", "call MapLevel41 Click");
        Assert.True(game.Active("formDemoEnded"));
    }

    [Fact]
    public void AfterLevel100WithEverythingBoughtTheGameEndsInTheCredits()
    {
        // The save selects level 101, and opening the map brings the selection back to 100.
        using var game = MapWith(save => (save.Ending, save.BoughtEverything, save.UnlockedLevel, save.Level) = (true, true, 101, 101));
        Assert.Contains("\"You did it, <color=black>Ann</color>!\"", game.Screen("MapDialog"));
        Assert.Equal(100, Main.main.player.SaveData.Level);
        game.Do("call MapDialog SkipDialog", "wait 5");
        Assert.Equal("credits", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SchoolShopPagesHintsShakesAndBuys()
    {
        using var game = MapWith(save => (save.UnlockedLevel, save.Gold) = (2, 400));
        // SkipDialog clears the story dialog that level 2 brings, so the school can be opened.
        game.Do("call MapDialog SkipDialog", "wait 1", "call Map School", "wait 0.5");
        Assert.False(SchoolScreen.instance.btMap.interactable);
        Assert.Contains("wolf", MasterAudio.played);
        Assert.Contains("labelGold \"400\"", game.Screen("SchoolScreen"));
        // Gold is shown counting up rather than jumping. After 0.3 seconds the value lies between
        // the old 400 and the new 1400, and after two more seconds it reaches 1400.
        Main.main.player.SaveData.Gold += 1000;
        game.Do("wait 0.3");
        Assert.InRange(SchoolScreen.instance.Gold, 401, 1399);
        game.Do("wait 2");
        Assert.Contains("labelGold \"1400\"", game.Screen("SchoolScreen"));
        // Gold goes back to 400 and the wait lets the label count down before the shop checks.
        Main.main.player.SaveData.Gold = 400;
        game.Do("wait 2.5");

        var store = StoreButtons.instance;
        // The store opens on page 0 with the left arrow disabled. Prior wraps round to the last
        // page, index 3, where the right arrow is disabled and the hand button sits at x -162.5.
        Assert.Equal((0, false, true), (store.ActiveButtonIndex, store.btLeft.interactable, store.btRight.interactable));
        game.Do("call StoreButtons Prior", "wait 0.3");
        Assert.Equal((3, true, false), (store.ActiveButtonIndex, store.btLeft.interactable, store.btRight.interactable));
        Assert.Equal(-162.5f, Host.Find("hand_Buy").GetComponent<RectTransform>().anchoredPosition.x, 1);
        game.Do("call StoreButtons Next");
        Assert.Equal(0, store.ActiveButtonIndex);

        game.Do("call pumpkin_Buy ShowHint", "wait 0.4");
        Assert.Equal(("Pumpkin", 1f), (store.labelHint.text, store.Hint.alpha));
        // Buying a locked item plays the padlock shake and opens no buy form.
        game.Do("call skull_Buy Buy");
        Assert.Equal("padlock_shake", MasterAudio.played[^1]);
        Assert.False(game.Active("formBuy"));

        // With 400 gold the confirm step reports 100 coins missing, so the pumpkin costs 500. With
        // 600 gold the purchase leaves 100.
        game.Do("call pumpkin_Buy Buy");
        Assert.Contains("\"Pumpkin\"", game.Screen("formBuy"));
        game.Do("press Return");
        Assert.Contains("\"You need 100 more coins\"", game.Screen("formBuy"));
        Main.main.player.SaveData.Gold = 600;
        game.Do("press Return");
        Assert.Equal((100, 0), (Main.main.player.SaveData.Gold, Main.main.player.SaveData.GetSchoolItem("pumpkin", true).Bought));
        Assert.True(Host.Find("pumpkin").GetComponent<Image>().enabled && !game.Active("formBuy"));
        // The bought slot's image is dimmed to alpha 66/255, and the saved file already shows the
        // purchase.
        Assert.Equal(66 / 255f, Host.Find("pumpkin_Buy/Slot").GetComponent<Image>().color.a, 3);
        Assert.Equal(0, game.ReadSave().playerList[0].SaveData.GetSchoolItem("pumpkin", true).Bought);
        Assert.False(Main.main.player.SaveData.BoughtEverything);
        Assert.True(SchoolScreen.instance.btMap.interactable);
        // Two seconds after the purchase, the item's story dialog opens on the map.
        game.Do("wait 2");
        Assert.Contains("\"A pumpkin! The school looks better already.\"", game.Screen("MapDialog"));
        game.Do("press Escape", "call SchoolScreen Map", "wait 0.1");
        Assert.True(game.Active("MapCamera") && !game.Active("SchoolCamera"));
    }

    [Fact]
    public void BuyingTheLastItemMeansEverythingIsBought()
    {
        // Every item except the coffin is marked bought, with its dialog seen. The coffin is
        // unlocked, and 4000 gold covers it.
        using var game = MapWith(save =>
        {
            save.UnlockedLevel = 3;
            save.Gold = 4000;
            foreach (var item in new[] { "pumpkin", "skull", "hat", "hand", "broom", "cauldron" })
            {
                save.GetSchoolItem(item, true).Bought = 0;
                save.PlayerDialog.Dialogs.Add(item);
            }
            save.GetSchoolItem("coffin", true).Locked = false;
        });
        // Leaving and reopening the school still lands on page 3, the page that holds the hand
        // button.
        game.Do("call Map School", "wait 0.5", "call SchoolScreen Map", "wait 0.5", "call Map School", "wait 0.5");
        Assert.Equal((3, -162.5f), (StoreButtons.instance.ActiveButtonIndex, Host.Find("hand_Buy").GetComponent<RectTransform>().anchoredPosition.x));
        game.Do("call coffin_Buy Buy", "call formBuy Buy");
        Assert.True(Main.main.player.SaveData.BoughtEverything);
    }
}
