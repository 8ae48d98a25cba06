/*
 * Drives the in-level HUD and the scripted tutorials of a tile-board game. Each physics tick,
 * FixedUpdate copies board and save data into the move, time, coin and score labels, ends play
 * with a no-moves or time-over dialog, and calls CheckHelp, which shows level-specific help popups
 * and power-up unlock notices. Help is gated by two timers that run only while no modal dialog is
 * open and after the level-start animation in Start sets CanShowHelp. Each help or unlock is shown
 * once, because its tag is added to the save data's Help list before display. Tutorials highlight
 * tokens by moving them to the "UIGlobal" layer, and each popup's completion callback returns them
 * to "Board".
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using DG.Tweening.Core;
using I2.Loc;
using System.Linq;
using TMPro;
using ToJ;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class LevelInterface : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDisable, so readers get null once this interface is disabled;
    /// the level 1 swap-mode callback reads formHelp through it.
    /// </summary>
    public static LevelInterface instance;
    
    public Camera CameraInterface, CameraBackground;

    [Header("Help")]
    public TextMeshProUGUI labelCoinHelp;
    [Header("Help")]
    public Image ArrowHelpMoves;    

    [Header("Config")]
    public TextMeshProUGUI labelLevel, labelCoin;
    public AnimatedValue labelScore;
    public TextMeshProUGUI MovementsLeftLabel, TimeLeftLabel;
    public RectTransform PanelMovements;
    public Image MovementsLeftInfinity;
    public RectTransform LeftBarLayout, LeftBar, GoldBar;
    public TextMeshProUGUI labelNoValidMoves;
    public Dialog formMenu, formLevelCompleted, formNoMovesLeft, formTimeOver, formEvilForces;
    public RectTransform formEvilForcesImp, formEvilForcesWeb;
    public formHelp formHelp;
    public ArrowHelp ArrowHelp;    
    public RectTransform HelpMask;
    public PowerUpUnlocked formPowerUpUnlocked;
    public Dialog formHelpBonusPowerUpCasual, formHelpBonusPowerUpExpert;
    public HintArrow HintArrow;
    public GameObject MovesInterface;
    public TextMeshProUGUI LevelStartText;
    public Image LevelStartImage;

    public DynamicSoundGroupCreator SoundGroudCreator;

    public LayerMask EvertythingMask;

    [Header("Runtime")]
    public bool Playing;
    /// <summary>
    /// Seconds of fixed time, accumulated only while no modal is open and CanShowHelp is true; help
    /// needs PlayingTickCount &gt; 1 and LastHelpTickCount &gt; 2, and CheckNeedShowHelp resets
    /// LastHelpTickCount to 0.
    /// </summary>
    public float PlayingTickCount, LastHelpTickCount;

    /// <summary>
    /// Stays false during the level-start animation in Start; the final fade's completion sets it
    /// true, which starts the help timers and enables CheckHelp.
    /// </summary>
    private bool CanShowHelp;

    public RectTransform CanvasFront;

    /// <summary>
    /// Seconds left before the bonus power-up help appears; zero or less stops the countdown, so
    /// the default of -1 keeps it idle until something sets a positive value.
    /// </summary>
    public float TemBonusPowerUp = -1;

    /// <summary>
    /// Token the help mask tracks every tick; only the level 1 chest tutorial sets it.
    /// </summary>
    private Token HelpMaskToFollow;

    public void Awake()
    {
        LevelInterface.instance = this;

        // Starting at 2 means the "> 2" help gate opens on the first counted tick instead of 2
        // seconds later; PlayingTickCount still has to pass 1 first.
        LastHelpTickCount = 2;                
    }

    public void OnEnable()
    {

    }

    public void OnDisable()
    {
        // Clearing the static reference means code that reads LevelInterface.instance after this
        // component is disabled gets null.
        LevelInterface.instance = null;
    }    

    public void FixedUpdate()
    {
        // Both timers pause while any modal dialog is open or before the intro ends, so dialog
        // time never counts toward the help delays.
        if (Dialogs.Modals.Count == 0 && CanShowHelp)
        {
            PlayingTickCount += Time.fixedDeltaTime;
            LastHelpTickCount += Time.fixedDeltaTime;
        }

        // Keeps the spotlight 150 units below a token that can move, the chest; set to null when
        // that tutorial closes.
        if(HelpMaskToFollow)
        {            
            HelpMask.transform.position = GameUtils.Translate(HelpMaskToFollow.transform.position, 0, -150, 0);
        }

        if (Board.board.isPlaying() && CanShowHelp)
        {
            CheckHelp();

            // The bonus countdown uses the same gates as CheckHelp plus a positive
            // TemBonusPowerUp. Example: 0.05 with a fixed step of 0.02 goes 0.03, 0.01, then
            // -0.01, and only on that last tick is the dialog considered; the negative value then
            // stops further countdown.
            if (Board.board.isPlaying() && Main.main.player.SaveData.ShowHelp && Dialogs.Modals.Count == 0 && PlayingTickCount > 1 && LastHelpTickCount > 2 && TemBonusPowerUp > 0)
            {
                TemBonusPowerUp -= Time.fixedDeltaTime;
                // The "Bonus_PoweUp" tag is stored before showing, so setting TemBonusPowerUp
                // positive again restarts the countdown but never reopens the dialog.
                if (TemBonusPowerUp < 0 && !Main.main.player.SaveData.Help.Contains("Bonus_PoweUp"))
                {
                    Main.main.player.SaveData.Help.Add("Bonus_PoweUp");
                    // A Difficulty value of 0 picks the casual form; any other value picks the
                    // expert form.
                    Dialogs.ShowDialog((int)Main.main.player.SaveData.Difficulty == 0 ? formHelpBonusPowerUpCasual : formHelpBonusPowerUpExpert, 0, ShowDialogEffect.Fade, null);
                }
            }
        }

        // The movements panel is visible in challenge and relaxed modes; inside it the number
        // shows only in challenge mode and the infinity icon only in relaxed mode.
        MovementsLeftLabel.transform.parent.gameObject.SetActive(Main.main.player.SaveData.GameMode == GameMode.gmChallenge || Main.main.player.SaveData.GameMode == GameMode.gmRelaxed);
        MovementsLeftLabel.gameObject.SetActive(Main.main.player.SaveData.GameMode == GameMode.gmChallenge);        
        // Remaining moves are the limit minus moves made, e.g. limit 30 with 12 moves gives "18";
        // the text is written in every mode, even while hidden.
        MovementsLeftLabel.text = (Board.board.Info.MovementsLimit - Board.board.Statistics.Movements).ToString();        
        TimeLeftLabel.transform.parent.gameObject.SetActive(Main.main.player.SaveData.GameMode == GameMode.gmTimed);
        // Remaining seconds are rounded to the nearest integer and clamped to 0..999999, so the
        // label never goes negative; e.g. limit 60 with 12.6 s played gives 47.4, shown as 47.
        TimeLeftLabel.text = GameUtils.SecondsToTimeTextWithOutLabels(Mathf.Clamp(Mathf.RoundToInt(Board.board.Info.TimeLimit - Board.board.Statistics.TimePlaying), 0,999999));
        MovementsLeftInfinity.gameObject.SetActive(Main.main.player.SaveData.GameMode == GameMode.gmRelaxed);

        // Coins counted in CoinsAnimating are subtracted from saved gold, e.g. gold 120 with 5
        // animating shows 115; the help coin label mirrors this text.
        labelCoin.text = (Main.main.player.SaveData.Gold - (int)Board.board.Statistics.CoinsAnimating).ToString();
        labelCoinHelp.text = labelCoin.text;
        labelScore.SetValue(Board.board.Statistics.Score);

        // End checks wait until both LastMovementTickCount and LastSpawnTickCount exceed 1, so a
        // board still settling is not judged; setting Playing to false keeps the dialog from being
        // reopened on later ticks.
        if(Playing && Dialogs.Modals.Count == 0 && Board.board.Status == BoardStatus.bsPlaying)
        {
            if(!Board.board.HasMovementsAvailable() && Board.board.LastMovementTickCount > 1 && Board.board.LastSpawnTickCount > 1)
            {
                Playing = false;
                Dialogs.ShowDialog(formNoMovesLeft, 0, ShowDialogEffect.Fade, null);
            }            
            
            if(!Board.board.HasTimeLeft() && Board.board.LastMovementTickCount > 1 && Board.board.LastSpawnTickCount > 1)
            {
                Playing = false;
                Dialogs.ShowDialog(formTimeOver, 0, ShowDialogEffect.Fade, null);
            }
        }
    }

    public void Start()
    {
        // The localized "levelstart" term is formatted with the level number as argument 0 and a
        // newline as argument 1.
        labelLevel.text = Main.main.player.SaveData.Level.ToString();
        LevelStartText.text = string.Format(LocalizationManager.GetTermTranslation("levelstart"), Main.main.player.SaveData.Level,"\n");
        CanShowHelp = false;

        LevelStartText.gameObject.SetActive(true);
        LevelStartImage.gameObject.SetActive(true);

        // The image starts fully transparent and the text at zero scale, so neither shows before
        // the intro tweens begin.
        LevelStartImage.color = new Color(LevelStartImage.color.r, LevelStartImage.color.g, LevelStartImage.color.b, 0);
        LevelStartText.transform.localScale = new Vector3(0,0,1);


        // Intro timeline in seconds: at 0.5 the text grows to full size over 1 s with an
        // overshooting ease; at 2.5 it shrinks back over 1 s and is deactivated at about 3.5.
        LevelStartText.transform.DOScale(Vector3.one, 1).SetDelay(0.5f).SetEase(Ease.OutBack);
        // Incremental relative loops of 180 degrees every 2.5 s make the image spin continuously
        // at a constant speed.
        LevelStartImage.transform.DOLocalRotate(new Vector3(0,0,180), 2.5f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetRelative().SetEase(Ease.Linear);
        DOTween.ToAlpha(() => LevelStartImage.color, x => LevelStartImage.color = x, 0.4f, 0.3f).SetDelay(0.5f);
        
        // Starts when the 0.3 s fade-in ends (0.5 + 0.3), so the looping alpha swings between 0.4
        // and 0.2 every second.
        DOTween.ToAlpha(() => LevelStartImage.color, x => LevelStartImage.color = x, 0.2f, 1f).SetDelay(0.8f).SetLoops(-1, LoopType.Yoyo);
        LevelStartImage.transform.DOScale(Vector3.one * 0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);

        LevelStartText.transform.DOScale(new Vector3(0,0,1), 1).SetDelay(2.5f).SetEase(Ease.InBack).OnComplete(()=> 
        {
            LevelStartText.gameObject.SetActive(false);        
        });
        // The final fade finishes about 3.5 s after Start; only then do Playing and CanShowHelp
        // become true, so end-of-level checks and all help wait for the intro.
        DOTween.ToAlpha(() => LevelStartImage.color, x => LevelStartImage.color = x, 0f, 1f).SetDelay(2.5f).OnComplete(() =>
        {
            this.LevelStartImage.gameObject.SetActive(false);
            Playing = true;
            CanShowHelp = true;
        });

        // Runs one tick immediately so the labels hold current values before the first physics
        // step.
        FixedUpdate();
    }

    public void Hide()
    {
       
    }

    public void Show()
    {
        FadeIn();
    }

    private void FadeIn()
    {       
        Board.board.FadeIn();
    }

    public void RestartLevel()
    {
        // With removeGroupsOnSceneChange false, MasterAudio keeps the sound groups created by this
        // creator while the "level" scene is loaded again.
        SoundGroudCreator.removeGroupsOnSceneChange = false;
        Board.board.FadeOut();
        LoadingScreen.LoadLevel("level");
    }

    public void BackToMap()
    {
        // Open modal dialogs are closed before loading the map scene; Map does the same.
        Dialogs.CloseModals();
        LoadingScreen.LoadLevel("map");
    }

    public void Menu()
    {        
        Dialogs.ShowDialog(formMenu, 0, ShowDialogEffect.Fade, null);
    }

    public void Options()
    {
        Dialogs.ShowDialog(Main.main.formOptions, 0, ShowDialogEffect.Fade, null);
    }

    public void QuitGame()
    {        
        Dialogs.ShowDialog(Main.main.formQuitGame, 0, ShowDialogEffect.Fade, null);
    }    
       
    public void Map()
    {
        Dialogs.CloseModals();
        LoadingScreen.LoadLevel("map");
    }

    public void MainMenu()
    {
        LoadingScreen.LoadLevel("mainmenu");
    }

    /// <summary>
    /// Shows a power-up's unlock notice once, when the current level equals Level and the
    /// power-up's name is not yet in the Help list. It stores the tag first, activates the matching
    /// button in LevelPowerUpBar, and opens formPowerUpUnlocked; returning true lets CheckHelp stop
    /// for this tick.
    /// </summary>
    public bool CheckNeedUnlock(int Level, LevelPowerUps PowerUp, string textTag)
    {
        if (Main.main.player.SaveData.Level == Level && !Main.main.player.SaveData.Help.Contains(Main.main.player.GetPowerUpSave(PowerUp).PowerUp.ToString()))
        {
            Main.main.player.SaveData.Help.Add(Main.main.player.GetPowerUpSave(PowerUp).PowerUp.ToString());
            LevelPowerUpBar.instance.GetPowerUp(PowerUp).gameObject.SetActive(true);            
            Main.main.SetBlockedUITickCount(2);
            formPowerUpUnlocked.Show(textTag, PowerUp, 0, 500);
            
            return true;
        }
        return false;
    }

    /// <summary>
    /// All tutorials wait for a playing board, the ShowHelp save option, no modal dialog,
    /// PlayingTickCount &gt; 1 and LastHelpTickCount &gt; 2. Within each level the else-if chain
    /// plus the reset in CheckNeedShowHelp make tips appear one per tick, in the listed order, at
    /// least 2 s of dialog-free time apart.
    /// </summary>
    public void CheckHelp()
    {
        if (Board.board.isPlaying() && Main.main.player.SaveData.ShowHelp && Dialogs.Modals.Count == 0 && PlayingTickCount > 1 && LastHelpTickCount > 2)
        {
            if (Main.main.player.SaveData.Level == 1)
            {               
                // Level 1 opens with the swap-mode tip as the first help (FirstHelp true); its
                // callback hides the mask and returns formHelp's HelpTokens to the "Board" layer.
                if (CheckNeedShowHelp(new string[] { "help_swapmode" }, 212, 51, delegate
                {
                    HideHelpMask();
                    foreach (Token t in LevelInterface.instance.formHelp.HelpTokens)
                    {
                        t.gameObject.layer = LayerMask.NameToLayer("Board");
                        t.tokenSprite.gameObject.layer = LayerMask.NameToLayer("Board");
                    }

                }, true))
                {
                    // Spotlights a 300x200 area at anchored (-372, 40) and marks the board as
                    // showing the swap-mode help, with hints off.
                    ShowHelpMask(new Vector2(-372, 40), new Vector2(300, 200));
                    Board.board.ShowingHelpSwapMode = true;
                    Board.board.ShowHint(false);

                }
                else if (CheckNeedShowHelp(new string[] { "help_gate_1" }, 0, 200, delegate
                {
                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.Info.TipoToken == TipoToken.Gate)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("Board");
                            // GetComponentsInChildren includes the token's own transform and only
                            // active children, so inactive children keep their layer.
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("Board");
                            }
                        }
                    }
                }))
                {

                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.Info.TipoToken == TipoToken.Gate)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            }
                        }
                    }
                    
                }
                else if (Board.board.Statistics.Movements >= 2 && CheckNeedShowHelp(new string[] { "help_chest" }, 0, 200, delegate
                {
                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.Info.TipoToken == TipoToken.LevelItem)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("Board");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("Board");
                            }
                        }
                    }
                    // Stops FixedUpdate from moving the mask once the chest tip closes.
                    HelpMaskToFollow = null;
                    HideHelpMask();
                }))
                {
                    Token Chest = null;

                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.Info.TipoToken == TipoToken.LevelItem)
                        {
                            Chest = t;                            
                            t.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            }
                        }
                    }

                    // ShowHelpMask sets the anchored position from the chest's world position; the
                    // next lines then switch to following the chest and place the mask 150 units
                    // below it at once rather than on the next tick.
                    ShowHelpMask(Chest.transform.position, new Vector2(200, 200));
                    HelpMaskToFollow = Chest;

                    HelpMask.transform.position = GameUtils.Translate(Chest.transform.position, 0, -150, 0);

                }
                else if (Board.board.Statistics.Movements >= 6 && CheckNeedShowHelp(new string[] { "help_taskbar" }, 50f, 0f, delegate
                {
                    HideHelpMask();
                    HideArrowHelp();
                }))
                {
                    ShowHelpMask(new Vector2(250, 352), new Vector2(665, 180));
                    ShowArrowHelp(new Vector3(300, 230, 0), new Vector2(0, 50), new Vector3(0,0,-90));

                }
            }

            // Level 2 starts with the key and lock tip; after 4 moves it shows the moves tip in
            // challenge mode or the time tip in timed mode, both at the same spot, and relaxed
            // mode gets neither.
            if (Main.main.player.SaveData.Level == 2)
            {
                if (CheckNeedShowHelp(new string[] { "help_keylock" }, -80, -80, delegate
                {
                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.Info.TipoToken == TipoToken.Key1 || t.Info.TipoToken == TipoToken.Lock1)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("Board");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("Board");
                            }
                        }
                        HideHelpMask();
                        HideArrowHelp();

                    }
                    
                }))
                {
                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.Info.TipoToken == TipoToken.Key1 || t.Info.TipoToken == TipoToken.Lock1)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            }
                        }
                    }

                    ShowHelpMask(new Vector2(-22, 338), new Vector2(200, 200));
                    ShowArrowHelp(new Vector3(0, 250), new Vector2(50, 0), new Vector3(0, 0, 0));

                }
                else if (Board.board.Statistics.Movements >= 4)
                {
                    if (Main.main.player.SaveData.GameMode == GameMode.gmChallenge && CheckNeedShowHelp(new string[] { "help_moves" }, 40, 0, delegate
                    {
                        HideHelpMask();
                        HideArrowHelp();
                    }))
                    {
                        ShowHelpMask(new Vector2(-338, 348), new Vector2(240, 162));
                        ShowArrowHelp(new Vector3(-318, 235), new Vector2(0, 50), new Vector3(0, 0, -90));
                    }
                    else if (Main.main.player.SaveData.GameMode == GameMode.gmTimed && CheckNeedShowHelp(new string[] { "help_time" }, 40, 0, delegate
                    {
                        HideHelpMask();
                        HideArrowHelp();
                    }))
                    {
                        ShowHelpMask(new Vector2(-338, 348), new Vector2(240, 162));
                        ShowArrowHelp(new Vector3(-318, 235), new Vector2(0, 50), new Vector3(0, 0, -90));
                    }
                }                
            }

            if (Main.main.player.SaveData.Level == 3)
            {
                // The level 3 stars tip waits for 6 moves and also shows LevelScore's hint, which
                // its callback hides together with the mask and arrow.
                if (Board.board.Statistics.Movements >= 6 && CheckNeedShowHelp(new string[] { "help_stars" }, 50, 0, delegate
                {
                    LevelScore.instance.HideHint();
                    HideHelpMask();
                    HideArrowHelp();
                }))
                {
                    LevelScore.instance.ShowHint();
                    ShowHelpMask(new Vector2(-535, 0), new Vector2(170, 750));
                    ShowArrowHelp(new Vector3(-370,21, 0), new Vector2(-50, 0), new Vector3(0, 0, 360));
                }
            }

            if (Main.main.player.SaveData.Level == 4)
            {
                // Level 4 shows the big-rock tip, then the item power-up tip once the statistics
                // report QuebrouBigRock; each returns right after showing, so the wand notice
                // waits for a later tick.
                if (CheckNeedShowHelp(new string[] { "help_bigrock" }, 0, -212, delegate
                {
                    HideHelpMask();
                    HideArrowHelp();
                }))
                {
                    ShowHelpMask(new Vector2(-32, 275), new Vector2(300, 300));
                    ShowArrowHelp(new Vector3(-35, 280,0), new Vector2(0, -50), new Vector3(0, 0, 90));
                    return;
                }
                else if (Board.board.Statistics.QuebrouBigRock && CheckNeedShowHelp(new string[] { "help_item_powerup" }, 0, -212, delegate
                {
                    HideHelpMask();
                    HideArrowHelp();
                }))
                {
                    ShowHelpMask(new Vector2(-32, 275), new Vector2(300, 300));
                    ShowArrowHelp(new Vector3(-35, 280, 0), new Vector2(0, -50), new Vector3(0, 0, 90));
                    return;
                }

                // The wand notice is only considered once the save marks the wand unlocked; levels
                // 8, 12 and 16 repeat this for hammer, whirlwind and lightning.
                if (Main.main.player.GetPowerUpSave(LevelPowerUps.Wand).Unlocked)
                {
                    if (CheckNeedUnlock(4, LevelPowerUps.Wand, "help_wand")) return;
                }
            }

            if (Main.main.player.SaveData.Level == 6)
            {
                // The level 6 tip lifts tokens whose PresoPattern is Chain and spotlights a
                // 450x300 area.
                if (CheckNeedShowHelp(new string[] { "help_chain_1" }, -30, -200, delegate
                {
                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.PresoPattern == TabObstacle.Chain)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("Board");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("Board");
                            }
                        }
                    }

                    HideHelpMask();

                }))
                {
                

                    ShowHelpMask(new Vector2(-5f,275f), new Vector2(450, 300));

                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.PresoPattern == TabObstacle.Chain)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            }
                        }
                    }
                }
                
            }

            if (Main.main.player.SaveData.Level == 8)
            {
                if (Main.main.player.GetPowerUpSave(LevelPowerUps.Hammer).Unlocked)
                {
                    if (CheckNeedUnlock(8, LevelPowerUps.Hammer, "help_hammer")) return;
                }
            }

            if (Main.main.player.SaveData.Level == 12)
            {
                if (Main.main.player.GetPowerUpSave(LevelPowerUps.Whirlwind).Unlocked)
                {
                    if (CheckNeedUnlock(12, LevelPowerUps.Whirlwind, "help_whirlwind")) return;
                }
            }

            if (Main.main.player.SaveData.Level == 16)
            {
                if (Main.main.player.GetPowerUpSave(LevelPowerUps.Lightning).Unlocked)
                {
                    if (CheckNeedUnlock(16, LevelPowerUps.Lightning, "help_lightning")) return;
                }
            }

            // Level 14 is tested after 16, which does not matter because only one level number can
            // match.
            if (Main.main.player.SaveData.Level == 14)
            {
                if (CheckNeedShowHelp(new string[] { "help_stone_1" }, -75, -167, delegate
                {
                    HideHelpMask();

                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.Info.TipoToken == TipoToken.Rock)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("Board");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("Board");
                            }
                        }
                    }
                }))
                {


                    ShowHelpMask(new Vector2(267f, 309f), new Vector2(600, 600));

                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.Info.TipoToken == TipoToken.Rock)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            }
                        }
                    }
                }
            }

            // The level 31 tip lifts only ice tokens whose world y is above 0; the callback lowers
            // those whose y is above 0 when it runs.
            if (Main.main.player.SaveData.Level == 31)
            {
                if (CheckNeedShowHelp(new string[] { "help_ice_1" }, 0, -145, delegate
                {
                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.PresoPattern == TabObstacle.Ice)
                        {
                            if (t.transform.position.y > 0)
                            {

                                t.gameObject.layer = LayerMask.NameToLayer("Board");
                                foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                                {
                                    tt.gameObject.layer = LayerMask.NameToLayer("Board");
                                }
                            }
                        }
                    }
                }))
                {
                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.PresoPattern == TabObstacle.Ice)
                        {
                            if (t.transform.position.y > 0)
                            {
                                t.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                                foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                                {
                                    tt.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                                }
                            }
                        }
                    }
                }
            }

            // The level 50 tip spotlights a 600x600 area at anchored (0, -390) and lifts the Metal
            // tokens.
            if (Main.main.player.SaveData.Level == 50)
            {
                if (CheckNeedShowHelp(new string[] { "help_metal_1" }, -36, 240, delegate
                {
                    HideHelpMask();

                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.Info.TipoToken == TipoToken.Metal)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("Board");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("Board");
                            }
                        }
                    }
                }))
                {
                    ShowHelpMask(new Vector2(0, -390), new Vector2(600, 600));

                    foreach (Token t in Board.board.TokenList)
                    {
                        if (t.Info.TipoToken == TipoToken.Metal)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
                            {
                                tt.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds 180 degrees to the Z rotation before passing it on, e.g. -90 becomes 90 and 360 becomes
    /// 540.
    /// </summary>
    private void ShowArrowHelp(Vector3 _Pos, Vector2 _OffSet, Vector3 _Rotation)
    {
        this.ArrowHelp.Show(_Pos, _OffSet, _Rotation + new Vector3(0, 0, 180));
    }
    private void HideArrowHelp()
    {
        // Shrinks the arrow to zero over 0.1 s, then deactivates it when the tween completes.
        this.ArrowHelp.transform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.Linear).OnComplete(delegate

        {
            this.ArrowHelp.gameObject.SetActive(false);
        });
    }

    private void HideHelpMask()
    {
        // Moves the mask far below the view and turns masking off at once, then deactivates the
        // object 0.5 s later.
        HelpMask.gameObject.SetActive(true);
        HelpMask.transform.position = new Vector3(0, -2000, 0f);
        HelpMask.GetComponent<ToJ.Mask>().isMaskingEnabled = false;
        DOVirtual.DelayedCall(0.5f, delegate
        {
            HelpMask.gameObject.SetActive(false);

        });
    }

    public void ShowHelpMask(Vector2 _Pos, Vector2 _Size)    
   {
        HelpMask.gameObject.SetActive(true);
        // anchoredPosition and sizeDelta are in the parent RectTransform's UI units, so callers
        // pass UI-space coordinates and sizes.
        HelpMask.anchoredPosition = _Pos;
        HelpMask.sizeDelta = _Size;
        HelpMask.GetComponent<ToJ.Mask>().isMaskingEnabled = true;
    }

    public bool CheckNeedShowHelp(string[] Tags, float X, float Y, System.Action onComplete, bool FirstHelp = false)
    {
        // Only Tags[0] decides whether the help was already seen and is the only tag stored; the
        // whole array goes to formHelp.Show with the X, Y offsets and onComplete, which callers
        // use to restore layers and hide the mask and arrow.
        if (!Main.main.player.SaveData.Help.Contains(Tags[0]))
        {
            Main.main.player.SaveData.Help.Add(Tags[0]);

            // ShowHelp is set to !FirstHelp and then to FirstHelp, so its final state equals
            // FirstHelp; the form's Button is enabled only for non-first helps, and BackgroudFirst
            // shows only for the first.
            this.formHelp.ShowHelp.gameObject.SetActive(!FirstHelp);
            this.formHelp.GetComponent<Button>().enabled = !FirstHelp;

            this.formHelp.ShowHelp.gameObject.SetActive(FirstHelp);
            this.formHelp.BackgroudFirst.gameObject.SetActive(FirstHelp);            

            this.formHelp.Show(Tags, X, Y, onComplete);
            // Resetting to 0 makes the next tip wait until LastHelpTickCount passes 2 again.
            LastHelpTickCount = 0;

            BoardCamera.instance.AcabaZoom();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns every board token and its active children to the "Board" layer, undoing any tutorial
    /// lift in one pass.
    /// </summary>
    public void RemoveAllFromFrontLayer()
    {
        foreach(Token t in Board.board.TokenList)
        {
            t.gameObject.layer = LayerMask.NameToLayer("Board");
            foreach (Transform tt in t.transform.GetComponentsInChildren<Transform>())
            {
                tt.gameObject.layer = LayerMask.NameToLayer("Board");
            }
            
        }
    }
}
