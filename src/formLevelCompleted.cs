/*
 * Runs the level-complete screen. Enabling it starts one coroutine that rates the result in stars
 * and stores the best stars, moves and time in the level's save entry. It then animates the stars,
 * score, time, moves and remaining moves or time one after another, and finally fills the
 * objective slots. The two CheckObjective overloads share a running slot index and a growing
 * delay, so the slots pop in staggered. Turbo divides the waits and speeds up the counters.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using System.Collections;
using TMPro;
using I2.Loc;
using System;
using DG.Tweening;

public class formLevelCompleted : MonoBehaviour
{
    /// <summary>
    /// Set on each enable to the form being shown.
    /// </summary>
    public static formLevelCompleted instance;

    [Header("Config")]
    public GameObject btContinue;
    public RectTransform Star1;
    public RectTransform Star2;
    public RectTransform Star3;
    public TextMeshProUGUI labelScore;
    public TextMeshProUGUI labelTitle;
    public TextMeshProUGUI lbMovements;
    public TextMeshProUGUI lbRemainingMovements;
    public TextMeshProUGUI lbRemainingTime;
    public TextMeshProUGUI lbTime;

    [Header("Runtime")]
    public ObjectiveCompleted[] Objectives;
    public float ScoreAnim;
    /// <summary>
    /// Start runs only once per object, so a value raised by Update is not put back to 1.4 by later
    /// enables.
    /// </summary>
    public float Turbo = 1.4f;

    private void Start() {
        Turbo = 1.4f;
    }

    private void OnEnable() {
        // The coroutine runs straight through the star rating up to its first yield, so the label
        // resets below still happen before any counter animates.
        StartCoroutine("DoTheMagic",0.5f);

        instance = this;

        // Fills the localized title's placeholder with the current level number through
        // TextMeshPro's SetText formatting.
        labelTitle.SetText(LocalizationManager.GetTermTranslation("levelcompleted"), Main.main.player.SaveData.Level);
        lbRemainingMovements.text = "0";
        lbRemainingTime.text = "00:00";
        lbMovements.text = "0";
        lbTime.text = "0:00";
    }

    public IEnumerator DoTheMagic() {
        // Save entry for the current level; the checks below only ever improve its stored stars,
        // moves and time.
        LevelInfo LevelInfo = Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level);

        MasterAudio.PlaySound("sfx-frame-show");

        // Fewer seconds or moves earn more stars, and the thresholds are checked from 3 down. For
        // example, with move thresholds 20, 25 and 30, finishing in 23 moves fails the first check
        // and passes the second for 2 stars, while 31 moves gives 0.
        if (Main.main.player.SaveData.GameMode == GameMode.gmTimed) {
            if (Board.board.Statistics.TimeOnLevelCompleted<=Board.board.Info.Star3Time) {
                Board.board.Statistics.Stars = 3;
            } else if (Board.board.Statistics.TimeOnLevelCompleted <= Board.board.Info.Star2Time) {
                Board.board.Statistics.Stars = 2;
            } else if (Board.board.Statistics.TimeOnLevelCompleted <= Board.board.Info.Star1Time) {
                Board.board.Statistics.Stars = 1;
            } else {
                Board.board.Statistics.Stars = 0;
            }
        } else {
            if (Board.board.Statistics.MovementsOnLevelCompleted <= Board.board.Info.Star3Moves) {
                Board.board.Statistics.Stars = 3;
            } else if (Board.board.Statistics.MovementsOnLevelCompleted <= Board.board.Info.Star2Moves) {
                Board.board.Statistics.Stars = 2;
            } else if (Board.board.Statistics.MovementsOnLevelCompleted <= Board.board.Info.Star1Moves) {
                Board.board.Statistics.Stars = 1;
            } else {
                Board.board.Statistics.Stars = 0;
            }
        }

        // Stars are written only when they are not worse than the stored count, and the current
        // difficulty is passed along.
        if (LevelInfo.Stars <= Board.board.Statistics.Stars) {
            LevelInfo.SetStars(Board.board.Statistics.Stars, Main.main.player.SaveData.Difficulty);
        }

        // Keeps the lowest move count. A stored value of 0 or less counts as no record yet, so the
        // first completion always stores its count.
        if ((LevelInfo.Movements <= 0) || (LevelInfo.Movements >Board.board.Statistics.MovementsOnLevelCompleted)) {
            LevelInfo.Movements = Board.board.Statistics.MovementsOnLevelCompleted;
        }

        // The completion time follows the same keep-the-lowest rule.
        if ((LevelInfo.Time <=0) || (LevelInfo.Time > Board.board.Statistics.TimeOnLevelCompleted)) {
            LevelInfo.Time = Board.board.Statistics.TimeOnLevelCompleted;
        }

        // The remaining-moves row shows only in challenge mode, and the remaining-time row only in
        // timed mode.
        lbRemainingMovements.transform.parent.gameObject.SetActive(Main.main.player.SaveData.GameMode==GameMode.gmChallenge);
        lbRemainingTime.transform.parent.gameObject.SetActive(Main.main.player.SaveData.GameMode == GameMode.gmTimed);

        // The continue button stays invisible and unclickable until the counters have finished.
        btContinue.GetComponent<CanvasGroup>().alpha = 0f;
        btContinue.GetComponent<Button>().interactable = false;

        Star1.gameObject.SetActive(false);
        Star2.gameObject.SetActive(false);
        Star3.gameObject.SetActive(false);
        // Stars pop in at 2, 3 and 4 seconds. Their tweens run alongside the counters and do not
        // block the coroutine.
        if (Board.board.Statistics.Stars >= 1) {
            ShowStar(Star1, 2f,"1Star");
        }
        if (Board.board.Statistics.Stars >= 2) {
            ShowStar(Star2, 3f,"2Star");
        }
        if (Board.board.Statistics.Stars >= 3) {
            ShowStar(Star3, 4f,"3Star");
        }

        lbRemainingMovements.transform.parent.gameObject.SetActive(Main.main.player.SaveData.GameMode == GameMode.gmChallenge);

        // Lets the first star start before the counters begin; with Turbo at 1.4 this wait is
        // about 1.43 seconds.
        yield return new WaitForSeconds(2f / Turbo);

        //Score
        float ScoreAnim = 0f;
        // Advances by frame time alone, so the score count takes about one second whatever Turbo
        // is. The clamp makes the last frame show the full score.
        while (ScoreAnim < 1f) {
            ScoreAnim = Mathf.Clamp(ScoreAnim + Time.deltaTime, 0f, 1f);
            labelScore.text = Mathf.RoundToInt(Board.board.Statistics.Score * ScoreAnim).ToString();
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return null;
        }
        yield return new WaitForSeconds(0.3f / Turbo);
        //Tempo
        float LevelTime = 0f;
        // Time played counts up at Turbo speed, taking about 0.71 seconds at 1.4, and is shown as
        // minutes and two-digit seconds such as 3:05.
        while (LevelTime < 1f) {
            LevelTime = Mathf.Clamp(LevelTime + Time.deltaTime * Turbo, 0f, 1f);
            TimeSpan t = TimeSpan.FromSeconds(Board.board.Statistics.TimePlaying * LevelTime);
            lbTime.text = string.Format("{0}:{1:D2}", t.Minutes, t.Seconds);
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return null;
        }
        yield return new WaitForSeconds(0.3f / Turbo);
        //Movimentos
        float Movements = 0f;
        while (Movements < 1f) { 
            Movements = Mathf.Clamp(Movements+Time.deltaTime * Turbo, 0f, 1f);
            // The final step writes the stored count directly instead of the scaled product.
            if (Movements < 1) {
                lbMovements.text = Mathf.RoundToInt(Board.board.Statistics.MovementsOnLevelCompleted * Movements).ToString(); 
            } else {
                lbMovements.text = Board.board.Statistics.MovementsOnLevelCompleted.ToString();
            }
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return null;
        }
        //Remaining Movements
        if (Main.main.player.SaveData.GameMode == GameMode.gmChallenge) {
            Movements = 0f;
            // Remaining moves count up only in challenge mode, in the row made visible above.
            while (Movements < 1f) {
                Movements = Mathf.Clamp(Movements + Time.deltaTime * Turbo, 0f, 1f);
                if (Movements < 1) {
                    lbRemainingMovements.text = Mathf.RoundToInt(Board.board.Statistics.MovementsLeftOnLevelCompleted * Movements).ToString();
                } else {
                    lbRemainingMovements.text = Board.board.Statistics.MovementsLeftOnLevelCompleted.ToString();
                }
                MasterAudio.PlaySound("sfx-results-number-increase");
                yield return null;
            }
        }
        //Remaining Time
        if (Main.main.player.SaveData.GameMode == GameMode.gmTimed) {
            Movements = 0f;
            while (Movements < 1f) {
                Movements = Mathf.Clamp(Movements + Time.deltaTime * Turbo, 0f, 1f);
                // Partial steps truncate the scaled seconds to whole seconds before formatting,
                // and the last step formats the exact remaining time.
                lbRemainingTime.text = Movements < 1 ? GameUtils.SecondsToTimeTextWithOutLabels((int)(Board.board.Statistics.TimeLeftOnLevelCompleted * Movements)) : GameUtils.SecondsToTimeTextWithOutLabels(Board.board.Statistics.TimeLeftOnLevelCompleted);
                MasterAudio.PlaySound("sfx-results-number-increase");
                yield return null;
            }
        }

        //Objectives
        float Delay = 0.5f/Turbo;
        // Next free slot in Objectives. Each CheckObjective call that shows something fills this
        // slot and moves the index on. Delay starts at 0.5/Turbo, about 0.36 seconds at 1.4.
        int ObjectiveIndex = 0;
        // Board objectives are checked in this fixed order, so slot positions follow it, and any
        // objective with a zero count is skipped.
        CheckObjective(ref ObjectiveIndex,ref Delay, Board.board.Objectives.Token1);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Token2);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Token3);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Token4);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Token5);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.GoldTile);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Metal);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Rock);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Chain);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Imp);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Gate);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Ice);

        // The button is enabled at once, while the objective slots may still be popping in on
        // their own tweens.
        btContinue.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
        btContinue.GetComponent<Button>().interactable = true;

        //Reward da fase
        if (Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level).Completed) {
            // When the save marks the level completed, only the chest objective's item is shown,
            // and only if there is one. Otherwise every item in the board's level items is
            // checked.
            if (LevelObjectives.instance.ChestObjective) {
                CheckObjective(ref ObjectiveIndex, ref Delay, LevelObjectives.instance.ChestObjective.ObjectiveItem);
            }
        } else {
            foreach (BoardLevelItem v in Board.board.LevelItems.Items) {
                CheckObjective(ref ObjectiveIndex, ref Delay, v);
            }
        }

        //limpa as demais
        while (ObjectiveIndex < 4) {
            // Unused slots up to index 3 are shrunk to zero scale, so results from an earlier
            // showing do not remain.
            Objectives[ObjectiveIndex].Hide();
            ObjectiveIndex += 1;
        }

        MasterAudio.PlaySound("sfx-levelcompleted-goals");
        // The final wait covers the last scheduled pop-in plus 1.5 seconds scaled by Turbo.
        yield return new WaitForSeconds(Delay + 1.5f / Turbo);
    }

    /// <summary>
    /// Shows one star, scaling it up from zero after the given delay and playing its sound when the
    /// tween starts.
    /// </summary>
    private void ShowStar(RectTransform star,float _Delay,string SFX) {
        star.gameObject.SetActive(true);
        star.transform.localScale = Vector3.zero;
        star.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce).SetDelay(_Delay).OnStart(()=> { MasterAudio.PlaySound(SFX); })
            .OnComplete(() => {
                // After the star lands, its parent keeps pulsing in scale and bobbing 3 units up
                // and down with endless yoyo loops.
                star.transform.parent.DOScale(new Vector3(1f, 0.9f, 1f), 0.5f).SetEase(Ease.InBack).SetLoops(-1, LoopType.Yoyo);
                star.transform.parent.DOLocalMoveY(3f, 0.5f).SetRelative().SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
                });
    }

    /// <summary>
    /// Overload for level reward items. Only items with a positive count take a slot. A closed
    /// chest is drawn with the opened chest sprite, but its name still goes to Show, which triggers
    /// the coin payout.
    /// </summary>
    private void CheckObjective(ref int ObjectiveIndex,ref float Delay, BoardLevelItem boardLevelItem) {
        if (boardLevelItem.Qtde > 0) {
            Objectives[ObjectiveIndex].Show(boardLevelItem.Item == "chest_closed" ? Board.board.getTokenSprite("chest_opened") : Board.board.getTokenSprite(boardLevelItem.Item), Delay, boardLevelItem.Qtde,100, boardLevelItem.Item);
            // Each shown slot pushes the next one 0.3/Turbo seconds later, about 0.21 seconds at
            // 1.4.
            Delay += 0.3f / Turbo;
            ObjectiveIndex += 1;
        }
    }

    private void CheckObjective(ref int ObjectiveIndex, ref float Delay, BoardObjective _objective) {
        if (_objective.Qtde > 0) {
            // Uses the objective's own sprite and passes no name, so no coin payout is spawned for
            // board objectives.
            Objectives[ObjectiveIndex].Show(_objective.LevelObjective.ObjectiveSprite.sprite, Delay, _objective.Qtde, _objective.Gold());
            Delay += 0.3f / Turbo;
            ObjectiveIndex += 1;
        }
    }

    private void Update() {
        if (Input.anyKey) {
            // Holding any key speeds up the rest of the sequence, but waits that have already
            // started keep their length.
            Turbo = 5f;
        }
    }
}
