/*
 * Exercises the main menu through the scripted host: creating and switching players, config-driven
 * buttons and the scenes they load, and options with cancel. It also covers how Escape and Enter
 * are routed, quitting, black fades with UI blocking, and cheat keys. Assertions read which forms
 * are active, the screen text, the log of opened URLs, static audio and screen values, and the
 * save file as written to disk. To watch a real quit, one test runs the test assembly as its own
 * dotnet process and feeds it commands on standard input.
 */
using System.Diagnostics;
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Main menu, options, Escape and Enter, quit, fades and blocking, cheats.</summary>
public class MenuTests
{
    [Fact]
    public void CreatingAPlayerRefusesEmptyAndTakenNamesThenChoosesModeAndDifficultyAndSaves()
    {
        // A player already exists, so a blank name and then the same name are refused before a new
        // name is accepted.
        using var game = TestGame.Start().ToMenu().CreatePlayer("Alice");
        game.Do("call MainMenu ChangePlayer", "call formPlayers NewPlayer", "type edName ", "call formCreatePlayer NewPlayerOk");
        Assert.Contains("\"The player name can't be blank.\"", game.Screen("formError"));
        // Return dismisses the first error form, and Escape dismisses the second.
        game.Do("press Return", "type edName Alice", "call formCreatePlayer NewPlayerOk");
        Assert.Contains("\"A player named Alice already exists.\"", game.Screen("formError"));
        game.Do("press Escape", "type edName Bob", "call formCreatePlayer NewPlayerOk");
        Assert.True(game.Active("formGameMode"));
        Assert.False(game.Active("formPlayers"));
        // Mode 2 and difficulty 1 are stored as timed mode and expert, as the assertion on the
        // saved players shows.
        game.Do("call formGameMode SetGameMode 2");
        Assert.True(game.Active("formDifficulty"));
        game.Do("call formDifficulty SetDifficulty 1", "wait 0.2");
        Assert.Contains("\"Welcome, Bob!\"", game.Screen("edWelcomePanel"));
        var saved = game.ReadSave();
        Assert.Equal(new[] { "Alice", "Bob" }, saved.playerList.ConvertAll(p => p.SaveData.Name));
        // The new player is saved second and becomes the active player.
        Assert.Equal(1, saved.ActivePlayerIndex);
        Assert.Equal((GameMode.gmTimed, Difficulty.expert), (saved.playerList[1].SaveData.GameMode, saved.playerList[1].SaveData.Difficulty));
    }

    [Fact]
    public void TheFirstPlayerMustBeCreated()
    {
        // With no players the create form opens with Cancel disabled, and Escape cannot close it.
        // Once a player exists, Escape does close it.
        using var game = TestGame.Start().ToMenu();
        Assert.Contains("btCancel (disabled)", game.Screen("formCreatePlayer"));
        Assert.Contains("\"Welcome, Player!\"", game.Screen("edWelcomePanel"));
        game.Do("press Escape");
        Assert.True(game.Active("formCreatePlayer"));
        game.CreatePlayer("Ann").Do("call MainMenu ChangePlayer", "call formPlayers NewPlayer", "press Escape");
        Assert.False(game.Active("formCreatePlayer"));
    }

    [Fact]
    public void MenuButtonsFollowTheConfig()
    {
        // The achievements config shows the achievements and unlock buttons and hides quit, more
        // games and the level editor.
        using (var game = TestGame.Start("UseAchievements=true").ToMenu())
        {
            Assert.True(game.Active("btAchievements") && game.Active("btUnlockNow") && game.Active("btLevelEditor") == false);
            Assert.False(game.Active("btQuit") || game.Active("btMoreGames"));
        }
        using (var game = TestGame.Start("LevelEditor=true").ToMenu().Purchase())
        {
            // After the purchase the menu is reloaded so its buttons are built again. The unlock
            // button is then gone, while quit and the level editor show.
            game.Do("load mainmenu", "wait 0.1");
            Assert.True(game.Active("btQuit") && game.Active("btLevelEditor"));
            Assert.False(game.Active("btAchievements") || game.Active("btUnlockNow"));
        }
    }

    [Theory]
    [InlineData("Play", "map")]
    [InlineData("LevelEditor", "editor")]
    [InlineData("UnlockNow", "paywall")]
    [InlineData("BuyNow", "demo")]
    public void MenuButtonsLoadTheirScenes(string button, string scene)
    {
        // Each button is called once, and the five-second wait lets its scene finish loading.
        using var game = TestGame.Start().ToMenu().CreatePlayer("Ann");
        game.Do("call MainMenu " + button, "wait 5");
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ChangePlayerExtrasAndMoreGames()
    {
        using var game = TestGame.Start().ToMenu().CreatePlayer("Ann").CreatePlayer("Ben");
        game.Do("call MainMenu ChangePlayer");
        // Players are listed as index, a dot and the name, separated by slashes. Select 0 makes
        // the first player active.
        Assert.Contains("0. Ann / 1. Ben", game.Screen("formPlayers"));
        game.Do("call formPlayers Select 0", "wait 0.1");
        Assert.Contains("\"Welcome, Ann!\"", game.Screen("edWelcomePanel"));
        game.Do("call MainMenu Extras");
        Assert.True(game.Active("formExtras"));
        game.Do("call MainMenu MoreGames");
        // Opened URLs are written to the host log, which is where the assertion reads them.
        Assert.Contains("OpenURL: http://www.samplestudio.example", game.Log);
    }

    [Fact]
    public void OptionsReachTheAudioOnTheNextStepAndCancelRestores()
    {
        using var game = TestGame.Start().ToMenu().CreatePlayer("Ann");
        // The new volumes are not applied in the same step. The music volume still reads 0.7 until
        // the 0.05-second wait has run.
        game.Do("call MainMenu Options", "call Main SetMusicVolume 0.2", "call Main SetSFXVolume 0.1");
        Assert.Equal(0.7f, MasterAudio.PlaylistMasterVolume);
        game.Do("wait 0.05");
        Assert.Equal((0.2f, 0.1f), (MasterAudio.PlaylistMasterVolume, MasterAudio.MasterVolumeLevel));
        game.Do("call Main SetFullScreen False", "call Main SetCustomCursor False", "wait 0.05");
        // Leaving full screen switches to a 1536 by 864 window, and turning the custom cursor off
        // shows the system cursor.
        Assert.Equal((1536, 864, false), (Screen.currentResolution.width, Screen.currentResolution.height, Screen.fullScreen));
        Assert.True(Cursor.visible);
        // Cancel brings back the volume, the 1920-wide full screen and the hidden cursor, and
        // closes the form.
        game.Do("call formOptions Cancel", "wait 0.05");
        Assert.Equal(0.7f, MasterAudio.PlaylistMasterVolume);
        Assert.Equal((1920, true), (Screen.currentResolution.width, Screen.fullScreen));
        Assert.False(Cursor.visible || game.Active("formOptions"));
        // Return confirms the options, and the new music volume is written to the save.
        game.Do("call MainMenu Options", "call Main SetMusicVolume 0.4", "press Return");
        Assert.Equal(0.4f, game.ReadSave().MusicVolume);
    }

    [Fact]
    public void EscapeAndEnterPressTheTopDialogsButtonsElseRaiseTheEvent()
    {
        using var game = TestGame.Start().ToMenu().CreatePlayer("Ann");
        // Quit opens over Options. Each Escape closes only the topmost form, without raising the
        // event. Once no form is open, Escape and Return set the static event flags.
        game.Do("call MainMenu Options", "call MainMenu Quit");
        game.Do("press Escape");
        Assert.False(game.Active("formQuitGame"));
        Assert.True(game.Active("formOptions"));
        game.Do("press Escape");
        Assert.False(game.Active("formOptions") || ReturnEscapeEvent.EscapePressed);
        game.Do("press Escape", "press Return");
        Assert.True(ReturnEscapeEvent.EscapePressed && ReturnEscapeEvent.OkPressed);
    }

    [Fact]
    public void QuitEndsTheGameAndCloseKeepsPlaying()
    {
        using (var game = TestGame.Start().ToMenu().CreatePlayer("Ann"))
        {
            // Closing the quit form keeps the game running, and Engine.Quit stays false.
            game.Do("call MainMenu Quit", "call formQuitGame CloseQuitGame", "wait 0.1");
            Assert.False(game.Active("formQuitGame"));
            Assert.False(Engine.Quit);
        }

        // The test assembly is started as a program, and XDG_CONFIG_HOME points to a new empty
        // folder, so it begins with no saved players.
        var start = new ProcessStartInfo("dotnet", typeof(Host).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["XDG_CONFIG_HOME"] = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(start.Environment["XDG_CONFIG_HOME"]);
        using var process = Process.Start(start);
        // The first wait covers startup. After Return confirms the quit, the final five-second
        // wait must never finish. The process must exit within 30 seconds, log its ending and
        // never report that wait.
        process.StandardInput.WriteLine("wait 12\ntype edName Ann\ncall formCreatePlayer NewPlayerOk\ncall MainMenu Quit\npress Return\nwait 5");
        Assert.True(process.WaitForExit(30000));
        string output = process.StandardOutput.ReadToEnd();
        Assert.Contains("Application ending after", output);
        Assert.DoesNotContain("waited 5s", output);
    }

    [Fact]
    public void BlackFadesAndInputBlocking()
    {
        using var game = TestGame.Start().ToMenu();
        bool faded = false;
        // The fade to alpha 0.8 must call its callback within 0.6 seconds. Fading out then
        // deactivates the black overlay.
        Main.main.FadeInBlack(() => faded = true, 0.8f);
        game.Do("wait 0.6");
        Assert.True(faded);
        Assert.Equal(0.8f, Main.main.BlackFront.color.a, 3);
        Main.main.FadeOutBlack();
        game.Do("wait 0.4");
        Assert.False(Main.main.BlackFront.gameObject.activeSelf);

        // Asking for a 0.5-second block while a 2-second block runs does not shorten it. Calls are
        // refused at once and again after 1.5 seconds, and are accepted only after 2.1 seconds.
        Main.main.SetBlockedUITickCount(2);
        Main.main.SetBlockedUITickCount(0.5f);
        Assert.StartsWith("refused", game.Do("call MainMenu Options"));
        game.Do("wait 1.5");
        Assert.StartsWith("refused", game.Do("call MainMenu Quit"));
        game.Do("wait 0.6");
        Assert.StartsWith("called", game.Do("call MainMenu Quit"));
    }

    [Fact]
    public void CheatKeysWorkOnlyInCheatMode()
    {
        // Without cheat mode, G adds no gold and F5 leaves the time scale at 1.
        using (var game = TestGame.Start().ToMenu().CreatePlayer("Ann"))
        {
            game.Do("press G", "press F5");
            Assert.Equal((0, 1f), (Main.main.player.SaveData.Gold, Time.timeScale));
        }
        using (var game = TestGame.Start("CheatMode=true").ToMenu().CreatePlayer("Ann"))
        {
            Main.main.player.SaveData.GetSchoolItem("skull", false);
            // G adds 1000 gold and F1 unlocks the skull.
            game.Do("press G", "press F1");
            Assert.Equal(1000, Main.main.player.SaveData.Gold);
            Assert.False(Main.main.player.SaveData.GetSchoolItem("skull", false).Locked);
            // F5 and F4 step the time scale up and down through 0.1, 1 and 5. From 1, F5 gives 5,
            // F4 brings it back to 1, F4 again gives 0.1 and F5 returns to 1.
            game.Do("press F5");
            Assert.Equal(5f, Time.timeScale);
            game.Do("press F4");
            Assert.Equal(1f, Time.timeScale);
            game.Do("press F4");
            Assert.Equal(0.1f, Time.timeScale);
            game.Do("press F5");
            Assert.Equal(1f, Time.timeScale);
            // Ctrl+Alt+V shows the build panel, and after one wait it includes an fps reading.
            // Ctrl+Alt+B hides the panel, and Ctrl+Alt+S opens the save folder.
            game.Do("press LeftControl LeftAlt V");
            Assert.True(game.Active("BuildPanel") && Main.main.MainConfig.ShowBuildVersion);
            game.Do("wait 0.1");
            Assert.Contains("fps)", game.Screen("BuildPanel"));
            game.Do("press LeftControl LeftAlt B", "press LeftControl LeftAlt S");
            Assert.False(game.Active("BuildPanel"));
            Assert.Contains("OpenURL: " + Main.main.MainConfig.SaveFolder, game.Log);
        }
    }
}
