/*
 * Covers the rate prompt, in-app purchase callbacks, the cross-promotion screen and small map
 * details. The rate tests restart the game under a publisher setting and read their counters back
 * from PlayerPrefs. The purchase test calls the IAP manager's callbacks directly. The
 * cross-promotion test serves a games list and images from a local HTTP server, then checks what
 * ends up in persistent data.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Rate prompt, in-app purchase, cross-promotion and the small parts.</summary>
public class ServiceTests
{
    [Fact]
    public void TheRatePromptShowsOnTheThirdStartOutsideIgnoredScenesAndRateNowOpensTheStore()
    {
        // The prompt stays hidden on the first two starts. On the third it does not show during
        // the three-second wait before the menu, and appears only once the menu opens. This test
        // reassigns game across restarts, so it disposes the game itself at the end.
        var game = TestGame.Start("Publisher=iOSFull").ToMenu().Restart("Publisher=iOSFull").ToMenu();
        Assert.False(game.Active("formRate"));
        game = game.Restart("Publisher=iOSFull");
        game.Do("wait 3");
        Assert.False(game.Active("formRate"));
        game.ToMenu();
        Assert.True(game.Active("formRate"));
        // The operating system is set before Rate now is pressed, and the logged URL must be the
        // app store link.
        SystemInfo.operatingSystem = "iPhone OS 10.3";
        game.Do("press Return");
        Assert.Contains("OpenURL: itms-apps://itunes.apple.com/app/id", game.Log);
        // Rating sets DontAsk and stores the rated version in PlayerPrefs. Three more starts then
        // show no prompt.
        Assert.Equal((true, "1.1.8"), (RateControl.instance.DontAsk, PlayerPrefs.GetString("LastVersionRated")));
        for (int start = 1; start <= 3; start++) game = game.Restart("Publisher=iOSFull").ToMenu();
        Assert.False(game.Active("formRate"));
        game.Dispose();
    }

    [Fact]
    public void RateRulesRemindLaterNoThanksAndMoreGames()
    {
        using var game = TestGame.Start("Publisher=GoogleAndroidFull").ToMenu();
        // Setting the counter to its threshold and saving it brings up the prompt after about a
        // second, and the counter is reset to 0.
        RateControl.instance.EventCount = RateControl.instance.EventsToShow;
        RateControl.instance.Save();
        game.Do("wait 1.1");
        Assert.True(game.Active("formRate"));
        Assert.Equal(0, PlayerPrefs.GetInt("EventCount"));
        // Escape means remind later: the form closes and DontAsk stays false. No thanks sets
        // DontAsk and stores it as 1.
        game.Do("press Escape");
        Assert.False(game.Active("formRate") || RateControl.instance.DontAsk);
        RateControl.instance.NeedShowRateScreen = true;
        game.Do("wait 1.1", "call formRate NoThanks");
        Assert.True(RateControl.instance.DontAsk && PlayerPrefs.GetInt("DontAsk") == 1);
        RateControl.RateNow();
        Assert.Contains("OpenURL: market://details?id=com.example.game", game.Log);
        RateControl.ShowMoreGames();
        Assert.Contains("OpenURL: market://search?q=pub:Placeholder Studio", game.Log);
    }

    [Fact]
    public void TheStoreStartsWithTheUnlockProductAndOnlyACompletedPurchaseUnlocks()
    {
        using var game = TestGame.Start().ToMenu().CreatePlayer("Ann");
        Assert.Contains("Success - InApp Started", game.Log);
        // The store starts with exactly one product.
        var product = Main.main.MyIAPManager.controller.products.all.Single();
        Assert.Equal("somtbos_unlockalllevels", product.id);
        Assert.False(Main.main.SaveData.UnlockedGame);

        Product failed = null;
        Main.main.MyIAPManager.OnPurchaseFailedEvent = (p, reason) => failed = p;
        // A declined payment raises the failure event with that product and logs it, and the game
        // stays locked.
        Main.main.MyIAPManager.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        Assert.Same(product, failed);
        Assert.Contains("Purchase Failed - somtbos_unlockalllevels - PaymentDeclined", game.Log);
        Assert.False(Main.main.SaveData.UnlockedGame);

        // A completed purchase returns Complete and unlocks the game both in memory and in the
        // saved file.
        Assert.Equal(PurchaseProcessingResult.Complete, Main.main.MyIAPManager.ProcessPurchase(new PurchaseEventArgs(product)));
        Assert.True(Main.main.SaveData.UnlockedGame && game.ReadSave().UnlockedGame);
    }

    [Fact]
    public void CrossPromotionListsThisPublishersGamesAndAfterAnUpdateTheDownloadedOnes()
    {
        // Binding to port 0 gets a free port from the system. The port is released again so that
        // HttpListener can use it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using var server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        var assets = Path.Combine(Application.streamingAssetsPath, "crosspromotion");
        new Thread(() =>
        {
            while (server.IsListening)
            {
                HttpListenerContext context;
                try { context = server.GetContext(); }
                catch (HttpListenerException) { return; }
                // The request path has its prefix removed. games.txt returns an inline list of
                // GameFour on platform 0 and GameFive on platform 5. Other files are read from the
                // shipped assets, and a file that does not exist returns 404.
                string path = context.Request.Url.AbsolutePath.Replace("/crosspromotion/", "");
                string file = Path.Combine(assets, path.TrimStart('/'));
                if (path != "games.txt" && !File.Exists(file)) context.Response.StatusCode = 404;
                else context.Response.OutputStream.Write(path == "games.txt"
                    ? System.Text.Encoding.UTF8.GetBytes("{\"Games\":[{\"Name\":\"GameFour\",\"AvatarImageName\":\"game1_icon\",\"BannerImageName\":\"game2_banner\",\"Platforms\":[{\"GamePlatform\":0}]},{\"Name\":\"GameFive\",\"AvatarImageName\":\"game5_icon\",\"BannerImageName\":\"game5_banner\",\"Platforms\":[{\"GamePlatform\":5}]}]}")
                    : File.ReadAllBytes(file));
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();

        using var game = TestGame.Start("UpdateUrl=http://127.0.0.1:" + port + "/crosspromotion/").ToMenu();
        var shipped = new cross_games();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "crosspromotion", "games.txt")), shipped);
        // The shipped list holds at least one game for every publisher value.
        Assert.All(System.Enum.GetValues<Publisher>(), p => Assert.Contains(shipped.Games, g => g.HavePlatform(p)));
        game.Do("load crosspromotion", "wait 0.5");
        var list = crosspromotion_games.instance;
        // The first load shows the shipped games, GameOne and GameTwo, with their icon and banner
        // images.
        Assert.Equal(new[] { "GameOne", "GameTwo" }, list.Avatars.Select(a => a.Game.Name).OrderBy(n => n));
        var one = list.Avatars.Single(a => a.Game.Name == "GameOne");
        Assert.Equal((4, 16), (one.GameImage.sprite.texture.width, one.BannerSprite.texture.width));
        Assert.Contains("OffPorcentage \"30% OFF\"", game.Screen("GameOne"));
        Assert.True(one.NewGame.gameObject.activeSelf && list.Banner.sprite != null);
        Assert.False(list.Avatars.Single(a => a.Game.Name == "GameTwo").OffPorcentage.transform.parent.gameObject.activeSelf);
        game.Do("call GameOne OpenGameLink");
        Assert.Same(one, list.CurrentAvatar);
        Assert.True(game.Active("btPlayFree") && !game.Active("btMoreInfo") && !game.Active("btPlayNow"));
        // PlayItFree opens GameOne's store link, and Left moves to the other game, which shows
        // More info instead.
        game.Do("call Games PlayItFree", "call Games Left");
        Assert.Contains("OpenURL: market://details?id=com.example.one", game.Log);
        Assert.True(game.Active("btMoreInfo") && !game.Active("btPlayFree"));
        game.Do("call crosspromotion SendEmail", "call crosspromotion Twitter");
        Assert.Contains("OpenURL: mailto:games@example.com?subject=Game&body=", game.Log);
        Assert.Contains("OpenURL: https://twitter.example/games", game.Log);

        // After the update, GameFour's banner has been downloaded and GameFive's icon has not.
        Assert.Equal(1, PlayerPrefs.GetInt("CrossUpdated"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "crosspromotion/iconsbanners/game2_banner.png")));
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "crosspromotion/iconsbanners/game5_icon.png")));
        server.Stop();
        // With the server stopped, reloading shows only GameFour, built from the downloaded list.
        game.Do("load crosspromotion", "wait 0.5", "load crosspromotion", "wait 0.5");
        var avatar = crosspromotion_games.instance.Avatars.Single();
        Assert.Equal(("GameFour", 4, 16), (avatar.Game.Name, avatar.GameImage.sprite.texture.width, avatar.BannerSprite.texture.width));
        // The product name is set to GameFour, so Right lands on the running game itself and shows
        // Play now.
        Application.productName = "GameFour";
        game.Do("call Games Right");
        Assert.True(game.Active("btPlayNow") && !game.Active("btPlayFree"));
        game.Do("call crosspromotion Close", "wait 5");
        Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SmallParts()
    {
        using var game = TestGame.Start().ToMenu().CreatePlayer("Ann");
        // Marking dialog1 as seen keeps the opening dialog off the map.
        Main.main.player.SaveData.PlayerDialog.Dialogs.Add("dialog1");
        game.ToMap().Do("wait 4");
        var content = Map.instance.Content;
        var spider = Host.Find("Content/Spider").GetComponent<Spider>();
        var bob = Host.Find("Content/Char04").GetComponent<RectTransform>();
        float y = content.anchoredPosition.y, bobY = bob.anchoredPosition.y;
        // Dragging from level 5 to level 6 scrolls the content up by 40. The spider's web line
        // follows the content and its web point.
        game.Do("drag MapLevel5 MapLevel6", "wait 0.5");

        Assert.Equal(y + 40, content.anchoredPosition.y, 1);
        Assert.Equal((content.position + new Vector3(5, 30, 0), spider.TeiaPonto.transform.position + new Vector3(0, -10, 0)), (spider.Teia.GetPosition(0), spider.Teia.GetPosition(1)));
        // The Char04 figure moves within 0 to 20 on y, and goes back to 0 once it is deactivated.
        Assert.NotEqual(bobY, bob.anchoredPosition.y);
        Assert.InRange(bob.anchoredPosition.y, 0, 20);
        bob.gameObject.SetActive(false);
        game.Do("wait 0.5");
        Assert.Equal(0, bob.anchoredPosition.y);

        // ResetEventSystem takes a 0.2-second delay, and the event system is enabled again once
        // the 0.3-second wait has passed.
        Main.main.StartCoroutine(Main.main.ResetEventSystem(0.2f));
        game.Do("wait 0.3");
        Assert.True(EventSystem.current.enabled);
    }
}
