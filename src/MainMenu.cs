/*
 * Drives the main menu scene. Awake registers the static instance, fills the version label and
 * hides the bottom bar below its resting place. Start makes sure a player exists or is selected,
 * runs the entry animations after a 1.5 s delay and shows the buttons that fit the config and the
 * unlocked state. The public methods are button handlers that open the shared dialogs held by
 * Main.main or load other scenes.
 */
using DG.Tweening;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMenu : MonoBehaviour
{
    public static MainMenu instance;

    [Header("Config")]
    public Image edWelcomeBack;

    public TextMeshProUGUI edWelcome;

    public TextMeshProUGUI BuildVersion;

    [Header("Dialogs")]
    public Dialog formCreatePlayer;

    public formError formError; 

    public RectTransform formPlayers;
    public RectTransform btExtras;
    public CanvasGroup btAchievements;

    public GameObject btLevelEditor;
    public RectTransform BottomBar;

    public RectTransform btBuy;
    public RectTransform btUnlockNow;
    public RectTransform btQuit;
    public RectTransform btMoreGames;

    void Awake()
    {
        instance = this;
        BuildVersion.text = string.Format("<color=white>Version</color> {0} <color=white>- Build</color> {1}", Main.Version, Main.VersionDate);
        BuildVersion.gameObject.SetActive(Main.main.MainConfig.CheatMode);

        // Moves the bar down 200 so that the relative +200 tween in Start slides it back into
        // place.
        BottomBar.transform.Translate(0, -200, 0);
        Main.main.FadeOutBlack();
    }

    void Start()
    {
        LoadingScreen.LastLevelLoaded = "mainmenu";

        // A player named "Player(Editor)" has its name cleared so that the check below treats it
        // as missing.
        if (Main.main.player != null && Main.main.player.SaveData.Name == "Player(Editor)")
        {
            Main.main.player.SaveData.Name = string.Empty;
        }

        // With no usable player, an empty list opens the create-player dialog; otherwise the first
        // player in the list becomes active.
        if (Main.main.player == null || Main.main.SaveData.ActivePlayerIndex == -1 || Main.main.player.SaveData.Name == string.Empty)
        {
            if (Main.main.SaveData.playerList.Count == 0)
            {
                Dialogs.ShowDialog(formCreatePlayer, 2f);
            }
            else
            {
                Main.main.SaveData.ActivePlayerIndex = 0;
            }
        }

        // Each entry tween waits 1.5 s before it starts, so the buttons, the welcome text and the
        // bar appear together.
        btExtras.GetComponent<CanvasGroup>().alpha = 0f;
        btExtras.GetComponent<CanvasGroup>().DOFade(1f, 1f).SetDelay(1.5f).SetEase(Ease.OutSine);

        edWelcomeBack.color = new Color(0, 0, 0, 0);
        edWelcomeBack.DOFade(0.4f, 0.2f).SetDelay(1.5f);

        edWelcome.transform.localScale = new Vector3(0, 0, 1);
        edWelcome.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack).SetDelay(1.5f);

        BottomBar.transform.DOLocalMoveY(200, 1, false).SetDelay(1.5f).SetRelative().SetEase(Ease.InBounce);

        if (Main.main.MainConfig.UseAchievements)
        {
            btAchievements.gameObject.SetActive(true);
            btAchievements.alpha = 0f;
            btAchievements.DOFade(1f, 0.5f).SetDelay(1.5f);
        }
        else
        {
            btAchievements.gameObject.SetActive(false);
        }

        MasterAudio.PlaySound("sfx_menu_in", 1f, null, 1.5f);
        Main.main.SetBlockedUITickCount(2f);

        if (!Main.main.MainConfig.LevelEditor)
        {
            btLevelEditor.gameObject.SetActive(false);
        }

        if (Main.main.SaveData.UnlockedGame)
        {
            btUnlockNow.gameObject.SetActive(false);
            btQuit.gameObject.SetActive(true);
            btMoreGames.gameObject.SetActive(false);
        }
        else
        {
            btQuit.gameObject.SetActive(false);
            // In this branch UnlockedGame is false, so Unlock Now is always shown and More Games
            // is always hidden.
            btUnlockNow.gameObject.SetActive(!Main.main.SaveData.UnlockedGame);
            btMoreGames.gameObject.SetActive(Main.main.SaveData.UnlockedGame);
        }
    }

    public void ChangePlayer()
    {
        Dialogs.ShowDialog(formPlayers);
    }

    public void Quit()
    {
        Dialogs.ShowDialog(Main.main.formQuitGame);
    }

    public void Options()
    {
        Dialogs.ShowDialog(Main.main.formOptions);
    }

    public void Play()
    {
        // Saves before leaving the menu so that the data is on disk before the next scene loads.
        Main.main.Save();
        LoadingScreen.LoadLevel("map");
    }

    public void LevelEditor()
    {
        Main.main.Save();
        LoadingScreen.LoadLevel("editor");
    }

    public void Extras()
    {
        Dialogs.ShowDialog(Main.main.formExtras);
    }

    public void Update()
    {
    }

    private void FixedUpdate()
    {
        // Rebuilt every physics step, so a changed player name or language shows without any
        // explicit refresh; the "welcome" term's {0} gets the player's name or the localized
        // "player" term.
        edWelcome.text = string.Format(LocalizationManager.GetTermTranslation("welcome"), Main.main.player != null ? Main.main.player.SaveData.Name : LocalizationManager.GetTermTranslation("player"));
    }

    public void BuyNow()
    {
        LoadingScreen.LoadLevel("demo");
    }

    public void UnlockNow()
    {
        LoadingScreen.LoadLevel("paywall");
    }

    public void MoreGames()
    {
        Application.OpenURL("http://www.samplestudio.example");
    }
}
