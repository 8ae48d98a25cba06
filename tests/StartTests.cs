/*
 * Drives the game through TestGame runs to check startup, saving, language and the splash-to-menu
 * path. Each test starts a run in a fresh temporary save folder and advances simulated time with
 * "wait" commands. Waits add up from the start, so changing one shifts every later check.
 */
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Start, save and load, language, splash and loading.</summary>
public class StartTests
{
    [Fact]
    public void StartMakesTheSaveFolderLogsTheBuildAndSetsFirstRunDefaults()
    {
        using var game = TestGame.Start();
        game.Do("wait 0.1");
        Assert.True(Directory.Exists(Main.main.MainConfig.SaveFolder));
        Assert.Contains("Build 1.1.8 Jul-25-2017 - Publisher: GoogleAndroidFree", game.Log);
        Assert.Contains("No Previous Game Found...", game.Log);
        Assert.False(Main.main.SaveData.UnlockedGame);
        Assert.Equal("English", Main.main.SaveData.GameLanguage);
        Assert.False(Main.main.formOptions.gameObject.activeSelf);
        Assert.NotNull(Main.main.formQuitGame);
        Assert.True(Main.main.GameCursor.gameObject.activeSelf);
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void SaveRoundTripsPlayersAndSettingsAndLosingFocusSaves()
    {
        // This run is not under using because Restart disposes it and returns a new run; the
        // Dispose at the end closes the second run.
        var game = TestGame.Start().ToMenu().CreatePlayer("Alice", GameMode.gmTimed);
        Main.main.SaveData.MusicVolume = 0.3f;
        Main.main.player.SaveData.Gold = 1234;
        // Losing focus writes the save here, and ReadSave decodes save.dat from disk, so the file
        // itself must hold the volume.
        game.Do("focus off");
        Assert.Equal(0.3f, game.ReadSave().MusicVolume);

        // The same folder is reused and statics are reset, so these values can only come from the
        // file the first run wrote.
        game = game.Restart();
        game.Do("wait 0.1");
        Assert.Equal("Alice", Main.main.player.SaveData.Name);
        Assert.Equal(GameMode.gmTimed, Main.main.player.SaveData.GameMode);
        Assert.Equal(1234, Main.main.player.SaveData.Gold);
        Assert.Equal(0.3f, Main.main.SaveData.MusicVolume);
        game.Dispose();
    }

    [Fact]
    public void ASessionWithNoPlayerWritesNothing()
    {
        using var game = TestGame.Start().ToMenu();
        game.Do("focus off");
        Assert.False(File.Exists(game.SaveFile));
    }

    [Fact]
    public void ExternalTranslationReplacesTheTerms()
    {
        string file = Path.Combine(Application.streamingAssetsPath, "fr.txt");
        Directory.CreateDirectory(Application.streamingAssetsPath);
        var terms = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Resources", "I2Languages.txt"));
        // The header line gets a French column, and every other line gets "FR " plus its second
        // tab field, which makes the translated text easy to spot.
        File.WriteAllLines(file, terms.Select((l, i) => i == 0 ? l + "\tFrench" : l + "\tFR " + l.Split('\t')[1]));
        try
        {
            using var game = TestGame.Start("GameLanguage=French", "ExternalTranslation=true").ToMenu();
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.Contains("\"FR Welcome, FR Player!\"", game.Screen("edWelcomePanel"));
        }
        finally
        {
            // The file sits in the shared streaming assets folder, so it is deleted even when an
            // assertion fails.
            File.Delete(file);
        }
    }

    [Fact]
    public void SplashLeadsThroughTheLoadingBarToTheMenu()
    {
        using var game = TestGame.Start();
        game.Do("wait 4");
        Assert.True(game.Active("Splash"));
        game.Do("wait 3.3");
        Assert.True(game.Active("Loading"));
        float fill = Loading.instance.FillBar.fillAmount;
        Assert.InRange(fill, 0.05f, 0.95f);
        game.Do("wait 0.5");
        Assert.True(Loading.instance.FillBar.fillAmount > fill);
        // At 10.8 seconds in total, loading has finished.
        game.Do("wait 3");
        Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
        Assert.Contains("sfx_menu_in", MasterAudio.played);
    }

    [Fact]
    public void AClickSkipsTheSplash()
    {
        using var game = TestGame.Start();
        // With a click at one second, the loading scene is reached by 2.7 seconds, well before the
        // 7.3 seconds an untouched splash takes.
        game.Do("wait 1", "click", "wait 1.7");
        Assert.Equal("loading", SceneManager.GetActiveScene().name);
    }
}
