/*
 * Drives the level-select map scene. It restores the map's scroll offset, keeps the level label
 * current, and on each physics tick tries to open the next story dialog. Level buttons register
 * themselves through a static property on MapLevel that is stored here in ActiveMapLevelButton,
 * and after a short delay, once no modal is open, the map scrolls to that button. ShowDialog reads
 * save data (unlocked level, recorded dialog tags, ending flags) and hands a list of MapDialogInfo
 * lines to MapDialog. The close callback then shows help arrows, unlocks school items or loads the
 * credits scene.
 */
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class Map : MonoBehaviour
{
    //Variaveis da tela

    //Editor
    [Header("Editor")]
    public CameraTransitions.CameraTransitionsAssistant CameraTransition;

    public Camera MapCamera;
    public Camera SchoolCamera;

    public SchoolScreen SchoolScreen;

    public TextMeshProUGUI labelLevel;

    public RectTransform Content;
    public Dialog formMenu;
    public Dialog formDemoEnded;

    public MapDialog MapDialog;

    public StoreButtons StoreButtons;

    public RectTransform LevelInfoObject;
    public RectTransform LockedObject;
    public RectTransform ClickToPlayObject;
    public TextMeshProUGUI labelLevelInfo;
    public TextMeshProUGUI labelMovesInfo;
    public TextMeshProUGUI labelTimeInfo;

    public CanvasGroup InfoCanvasGroup;

    //Help
    [Header("Help")]
    public ArrowHelp ArrowPlay;

    [Header("Editor")]
    public RectTransform btPlay;

    /// <summary>
    /// Set in Awake; MapLevel and MapDialog reach the map through this, so with more than one Map
    /// in a scene the last one to wake is the one they use.
    /// </summary>
    public static Map instance;

    public RectTransform ScrollView;

    bool ShowedDemoMessage = false;

    //Runtime
    public MapLevel ActiveMapLevelButton = null;

    /// <summary>
    /// Seconds left before the map scrolls to the active level button, counted down only while no
    /// modal is open; zero or below means no scroll is pending, and Start overwrites the inspector
    /// value.
    /// </summary>
    public float NeedFocusButtonTickCount = 1.5f;

    void Awake()
    {
        instance = this;
        StoreButtons.UpdateButtonsInfo();
        // In demo mode, once the unlocked level reaches 41 or more, the play button is hidden and
        // the demo-ended dialog opens instead.
        if (Main.main.MainConfig.Demo)
        {
            if (Main.main.player.SaveData.UnlockedLevel >= 41)
            {
                btPlay.gameObject.SetActive(false);
                Dialogs.ShowDialog(formDemoEnded);
            }
        }
    }

    public void OnDisable()
    {
        // KillAll stops every running tween, not only this object's, so button pulses and scroll
        // tweens started by MapLevel and MapDialog also stop here.
        DOTween.KillAll();
    }

    void Start()
    {
        // Restores the offset that FixedUpdate writes back into save data on every tick.
        Content.anchoredPosition = new Vector2(0, Main.main.player.SaveData.MapOffSet);
        // If this leaves BlockedUITickCount above zero, the ShowDialog call below returns at its
        // first check, and the first story dialog waits for a later FixedUpdate.
        Main.main.SetBlockedUITickCount(1);

        // Players past level 1 wait 1.5 seconds before the focus scroll; at level 1 the value -1
        // turns the scroll off.
        NeedFocusButtonTickCount = Main.main.player.SaveData.Level > 1 ? 1.5f : -1;
        Main.main.FadeOutBlack();
        ShowDialog();
    }

    void FixedUpdate()
    {
        if (NeedFocusButtonTickCount > 0)
        {
            if (Dialogs.Modals.Count == 0)
            {
                NeedFocusButtonTickCount -= Time.fixedDeltaTime;
                // The scroll starts only when the countdown crosses zero and a button has
                // registered; with no active button the count stays at or below zero, and the
                // scroll never happens for this scene.
                if (NeedFocusButtonTickCount <= 0 && MapLevel.ActiveMapLevelButton != null)
                {
                    RectTransform rect = MapLevel.ActiveMapLevelButton.GetComponent<RectTransform>();
                    float yy = rect.anchoredPosition.y;

                    // The target offset is 1354 minus the button's y, clamped to 0..2730 and
                    // tweened over 2 seconds; a button at y 400 gives 954, and one at y -2000
                    // gives 3354, which is clamped to 2730.
                    Content.DOAnchorPos(new Vector2(Content.anchoredPosition.x, Mathf.Clamp(1354 - yy, 0, 2730)), 2, false).SetEase(Ease.InOutSine);
                    // Zeroed so later ticks do not start the scroll again.
                    NeedFocusButtonTickCount = 0;
                }
            }
        }

        // Caps the selected level at 100 each tick, before the label shows it.
        if (Main.main.player.SaveData.Level > 100)
        {
            Main.main.player.SaveData.Level = 100;
        }

        labelLevel.SetText(LocalizationManager.GetTermTranslation("level"), Main.main.player.SaveData.Level);


        // Saved every tick so Start can put the map back where it was.
        Main.main.player.SaveData.MapOffSet = Content.anchoredPosition.y;

        // Called every tick; its guards, plus the tags that MapDialog.SkipDialog records, keep
        // each conversation from opening twice.
        ShowDialog();
    }

    public void Play()
    {
        // Without the unlocked game, level 15 and above loads the paywall scene instead, and that
        // path does not save.
        if (Main.main.SaveData.UnlockedGame == false && Main.main.player.SaveData.Level >= 15)
        {
            LoadingScreen.LoadLevel("paywall");
            return;
        }

        // Saves before leaving so the selected level and scroll offset persist.
        Main.main.Save();
        LoadingScreen.LoadLevel("level");
    }

    public void Menu()
    {
        Dialogs.ShowDialog(formMenu);
    }

    public void MainMenu()
    {
        Main.main.Save();
        LoadingScreen.LoadLevel("mainmenu");
    }

    public void Options()
    {
        Dialogs.ShowDialog(Main.main.formOptions);
    }

    public void QuitGame()
    {
        Dialogs.ShowDialog(Main.main.formQuitGame);
    }

    public void ShowDialog()
    {
        // Nothing opens while UI is blocked, while any modal is open, or while a map conversation
        // is already showing; these checks let FixedUpdate call this on every tick.
        if (Main.main.BlockedUITickCount > 0)
            return;

        if (Dialogs.Modals.Count > 0)
            return;

        if (MapDialog.ShowingDialog == true)
            return;

        // Branches are tried in order and each returns after opening its conversation, so at most
        // one opens per call; this first tutorial has eight lines and, on close, shows the map and
        // play arrows.
        if (NeedShowDialog(1))
        {
            // Each entry gives a translation term and the speaking character, where 1 is the left
            // side and any other number the right; the trailing flag is Alone, which hides the
            // character on the opposite side.
            MapDialogInfo[] Infos = new MapDialogInfo[] {
                new MapDialogInfo("dialog1", 1, "", ""),
                new MapDialogInfo("dialog2", 1, "", ""),
                new MapDialogInfo("dialog3", 3, "", "", "", -1, false),
                new MapDialogInfo("dialog4", 2, "", ""),
                new MapDialogInfo("dialog5", 2, "", ""),
                new MapDialogInfo("dialog6", 1, "", "", "", -1, false),
                new MapDialogInfo("dialog7", 1, "", "", "", -1, true),
                new MapDialogInfo("dialog8", 1, "", "", "", -1, true) };
            MapDialog.Show("dialog1", Infos, () =>
            {
                SchoolScreen.instance.ArrowMap.Show();
                instance.ArrowPlay.Show();
            });
            return;
        }

        if (NeedShowDialog(2))
        {
            SchoolScreen.HideMapButton = true;
            MapDialogInfo[] Infos = new MapDialogInfo[] {
                new MapDialogInfo("dialog9", 1)
            };
            MapDialog.Show("dialog2", Infos, () =>
            {
                SchoolScreen.ArrowFirstItem.Show();
            });
            return;
        }

        // The conversations at unlocked levels 9, 19, 36, 50 and 65 each unlock the next group of
        // school items, numbers 1 through 5, when they close.
        if (NeedShowDialog(9))
        {
            MapDialogInfo[] Infos = new MapDialogInfo[] {
                new MapDialogInfo("dialog17", 1)
            };
            MapDialog.Show("dialog9", Infos, () =>
            {
                SchoolScreen.instance.UnlockItems(1);
            });
            return;
        }

        if (NeedShowDialog(19))
        {
            MapDialogInfo[] Infos = new MapDialogInfo[] {
                new MapDialogInfo("dialog18", 1)
            };
            MapDialog.Show("dialog19", Infos, () =>
            {
                SchoolScreen.instance.UnlockItems(2);
            });
            return;
        }

        if (NeedShowDialog(36))
        {
            MapDialogInfo[] Infos = new MapDialogInfo[] {
                new MapDialogInfo("dialog19", 1)
            };
            MapDialog.Show("dialog36", Infos, () =>
            {
                SchoolScreen.instance.UnlockItems(3);
            });
            return;
        }

        if (NeedShowDialog(50))
        {
            MapDialogInfo[] Infos = new MapDialogInfo[] {
                new MapDialogInfo("dialog20", 1)
            };
            MapDialog.Show("dialog50", Infos, () =>
            {
                SchoolScreen.instance.UnlockItems(4);
            });
            return;
        }

        if (NeedShowDialog(65))
        {
            MapDialogInfo[] Infos = new MapDialogInfo[] {
                new MapDialogInfo("dialog21", 1)
            };
            MapDialog.Show("dialog65", Infos, () =>
            {
                SchoolScreen.instance.UnlockItems(5);
            });
            return;
        }

        // Unlike the branches above, this one does not return, but it needs BoughtEverything false
        // while the next branch needs it true, so the two never both open in one call.
        if (Main.main.player.SaveData.Ending == true && !Main.main.player.SaveData.PlayerDialog.Dialogs.Contains("dialog26") && !Main.main.player.SaveData.BoughtEverything)
        {
            MapDialogInfo[] Infos = new MapDialogInfo[] {
                new MapDialogInfo("dialog26", 1)
            };
            MapDialog.Show("dialog26", Infos);
        }

        // The final conversation, for players who bought everything with level 101 unlocked;
        // closing it loads the credits scene.
        if (NeedShowDialog(101) && Main.main.player.SaveData.BoughtEverything == true)
        {
            MapDialogInfo[] Infos = new MapDialogInfo[] {
                new MapDialogInfo("dialog22", 3),
                new MapDialogInfo("dialog23", 2),
                new MapDialogInfo("dialog24", 1),
                new MapDialogInfo("dialog25", 1, "", "", "", -1, true)
            };
            MapDialog.Show("dialog101", Infos, () =>
            {
                ShowGameCompleted();
            });
            return;
        }
    }

    public void ShowGameCompleted()
    {
        LoadingScreen.LoadLevel("credits");
    }

    /// <summary>
    /// True only when the unlocked level equals _Level exactly and "dialog" plus _Level is not yet
    /// recorded; with UnlockedLevel 9 and no "dialog9" tag, NeedShowDialog(9) is true and every
    /// other level is false. Each branch passes that same tag to MapDialog.Show, which records it
    /// on close.
    /// </summary>
    bool NeedShowDialog(int _Level)
    {
        return !Main.main.player.SaveData.PlayerDialog.Dialogs.Contains("dialog" + _Level) && Main.main.player.SaveData.UnlockedLevel == _Level;
    }

    public void Credits()
    {
        LoadingScreen.LoadLevel("credits");
    }

    public void School()
    {
        // The transition runs only while the school camera is inactive, so repeated calls such as
        // the one in MapDialog.Show do nothing.
        if (SchoolCamera.gameObject.activeSelf == false)
        {
            CameraTransition.cameraA = MapCamera;
            CameraTransition.cameraB = SchoolCamera;
            CameraTransition.ExecuteTransition();
        }
    }

    public void HideLevelInfo()
    {
        InfoCanvasGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows stats only for completed levels, a locked marker for levels beyond the unlocked one,
    /// and a click-to-play hint only for the unlocked level that is not completed; the panel fades
    /// in over half a second at the hovered position passed through GameUtils.Translate with
    /// offsets 0, 125, 0.
    /// </summary>
    public void ShowLevelInfo(LevelInfo LevelInfo, Vector3 Position)
    {
        LevelInfoObject.gameObject.SetActive(LevelInfo.Completed);
        LockedObject.gameObject.SetActive(LevelInfo.Level > Main.main.player.SaveData.UnlockedLevel);
        ClickToPlayObject.gameObject.SetActive(LevelInfo.Level == Main.main.player.SaveData.UnlockedLevel && LevelInfo.Completed == false);

        // The translated level term gets the level number, wrapped in a white color tag, as its
        // placeholder.
        labelLevelInfo.text = string.Format(LocalizationManager.GetTermTranslation("level"), "<color=white>" + LevelInfo.Level + "</color>");
        labelMovesInfo.text = LevelInfo.Movements.ToString();
        labelTimeInfo.text = GameUtils.SecondsToTimeText(LevelInfo.Time);
        InfoCanvasGroup.alpha = 0;
        InfoCanvasGroup.DOFade(1, 0.5f);
        InfoCanvasGroup.gameObject.SetActive(true);
        InfoCanvasGroup.GetComponent<RectTransform>().anchoredPosition = GameUtils.Translate(Position, 0, 125, 0);
    }
}
