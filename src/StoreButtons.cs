/*
 * Drives a four-slot carousel of StoreButtons. ActiveButtonIndex is the first visible button, and
 * ReorderButtons slides four buttons from it into fixed slots. Earlier buttons move off to the
 * left and later ones off to the right. On enable it jumps to the first unlocked, unbought item.
 * Prior and Next step through and wrap around, and SchoolScreen sets the index directly. It also
 * shows a localized hint.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class StoreButtons : MonoBehaviour
{
    public static StoreButtons instance;
    [Header("Editor")]
    public Button btLeft;
    public Button btRight;

    public List<Sprite> SlotSprites = new List<Sprite>();

    public List<StoreButton> StoreButtonsList = new List<StoreButton>();

    public CanvasGroup Hint;
    public TMPro.TextMeshProUGUI labelHint;

    [Header("Runtime")]
    public int ActiveButtonIndex;

    private void Awake()
    {
        instance = this;

        // The arrows stay off until ReorderButtons sets them from the index, and the hint starts
        // hidden.
        btLeft.interactable = false;
        btRight.interactable = false;

        Hint.alpha = 0;
    }

    public void UpdateButtonsInfo()
    {
        foreach(var SB in StoreButtonsList)
        {
            SB.GetInfo();
        }
    }

    /// <summary>
    /// Numbers the buttons and gives them slot sprites in a repeating cycle of four, so the fifth
    /// button reuses the first sprite. SlotSprites needs at least four entries.
    /// </summary>
    void Start()
    {
        int CurrentSlot = 0;
        for (int i = 0; i < StoreButtonsList.Count; i++)
        {
            StoreButton SB = StoreButtonsList[i];
            SB.Index = i;
            SB.SlotSprite.sprite = SlotSprites[CurrentSlot];

            CurrentSlot++;
            if (CurrentSlot > 3)
                CurrentSlot = 0;
        }

        ReorderButtons(0);
    }

    void Update()
    {

    }

    public void OnEnable()
    {
        bool FirstAvailable = true;
        for (int i = 0; i < StoreButtonsList.Count; i++)
        {
            StoreButton storeButton = StoreButtonsList[i];
            storeButton.Index = i;

            // If no button qualifies, the index from the previous enable is kept.
            if (FirstAvailable && !storeButton.SchoolItemSave.Locked && storeButton.SchoolItemSave.Bought == -1)
            {
                ActiveButtonIndex = i;
                FirstAvailable = false;
            }
        }

        // Pulls the index back so four buttons fit: with 10 buttons and the first available at 8,
        // it stops at 6.
        while (ActiveButtonIndex > StoreButtonsList.Count - 4)
        {
            ActiveButtonIndex--;
        }

        ReorderButtons(0);
    }

    public void ReorderButtons(float time = 0.2f, bool _Shake = false)
    {
        // Left is enabled past the first window, and right until the last window, which starts at
        // Count - 4.
        btLeft.interactable = ActiveButtonIndex > 0;
        btRight.interactable = ActiveButtonIndex < StoreButtonsList.Count - 4;

        for (int i = 0; i < StoreButtonsList.Count; i++)
        {
            StoreButton SB = StoreButtonsList[i];
            // Stops running moves so new targets don't fight half-finished tweens.
            SB.GetComponent<RectTransform>().DOKill(false);

            if (_Shake)
            {
                SB.ShakePadLock(10);
            }

            if (i < ActiveButtonIndex)
            {
                SB.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector3(-350, -4.9f, 0), time).SetEase(Ease.InCubic);
            }

            if (i > ActiveButtonIndex + 3)
            {
                SB.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector3(350, -4.9f, 0), time).SetEase(Ease.InCubic);
            }

            // The visible slots sit 111 units apart, at x -162.5, -51.5, 59.5 and 170.5.
            if (i == ActiveButtonIndex)
            {
                SB.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector3(-162.5f, -4.9f, 0), time).SetEase(Ease.InCubic);
            }
            else if (i == ActiveButtonIndex + 1)
            {
                SB.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector3(-51.5f, -4.9f, 0), time).SetEase(Ease.InCubic);
            }
            else if (i == ActiveButtonIndex + 2)
            {
                SB.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector3(59.5f, -4.9f, 0), time).SetEase(Ease.InCubic);
            }
            else if (i == ActiveButtonIndex + 3)
            {
                SB.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector3(170.5f, -4.9f, 0), time);
            }
        }
    }
    
    /// <summary>
    /// Wraps around: stepping back from 0 jumps to the last window, at Count - 4.
    /// </summary>
    public void Prior()
    {
        ActiveButtonIndex--;
        if (ActiveButtonIndex < 0)
        {
            ActiveButtonIndex = StoreButtonsList.Count - 4;
        }
        ReorderButtons(0.2f, true);
    }

    /// <summary>
    /// Wraps around: with 10 buttons, stepping forward from 6 returns to 0.
    /// </summary>
    public void Next()
    {
        ActiveButtonIndex++;
        if (ActiveButtonIndex > StoreButtonsList.Count - 4)
        {
            ActiveButtonIndex = 0;
        }
        ReorderButtons(0.2f, true);
    }

    public void ShowHint(string schoolItemItemName)
    {
        labelHint.text = I2.Loc.LocalizationManager.GetTermTranslation(schoolItemItemName);

        // Completes any running fade first, then restarts from transparent, so repeated calls fade
        // in again over 0.3 seconds.
        DOTween.Kill(Hint, true);
        Hint.alpha = 0;
        Hint.DOFade(1, 0.3f);
    }

    public void HideHint()
    {
        DOTween.Kill(Hint, true);
        Hint.alpha = 0;
    }
}
