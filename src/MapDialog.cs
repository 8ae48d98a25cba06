/*
 * Plays a scripted conversation on the map. MapDialogInfo holds one line's translation term, its
 * speaking character number and its options, and MapDialog steps through a queue of them. Show
 * switches to the school camera, fills the queue, briefly blocks UI and starts a coroutine on Main
 * that displays the first line and opens this dialog as a modal. Each NextDialog call removes and
 * displays the next queued line; when the queue is empty, SkipDialog records the conversation tag
 * in save data, closes the modal and runs OnClose. The static ShowingDialog flag, cleared on
 * disable, lets Map avoid opening a second conversation.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MapDialogInfo
{
    public string Tag;
    public int Char;
    public int CharAfterReceiveItem;
    public string FoundItemToChar;
    public string FoundItemToBook;
    public string UnlockItem;
    public bool Alone;

    public MapDialogInfo(string _Tag, int _Char = 1, string _FoundItemToChar = "", string _FoundItemToBook = "", string _UnlockItem = "", int _CharAfterReceiveItem = -1, bool _Alone = false)
    {
        Tag = _Tag;
        Char = _Char;
        CharAfterReceiveItem = _CharAfterReceiveItem;
        FoundItemToChar = _FoundItemToChar;
        FoundItemToBook = _FoundItemToBook;
        UnlockItem = _UnlockItem;
        Alone = _Alone;
    }
}

public class MapDialog : MonoBehaviour
{
    [Header("Editor")]
    public List<Image> Personagens;
    public RectTransform BoxDialog;

    public TextMeshProUGUI BoxDialogTitleLeftLabel;
    public TextMeshProUGUI BoxDialogTitleRightLabel;

    public TextMeshProUGUI labelDialog;

    public RectTransform DialogNext;

    /// <summary>
    /// The line currently displayed; ShowChar reads its Alone flag.
    /// </summary>
    private MapDialogInfo ActiveDialog;

    public CanvasGroup btBook;
    public ParticleSystem GreenParticle;
    public Image NextArrow;

    [Header("RunTime")]
    public string DialogTag;

    public Image ActiveLeftChar;
    public Image ActiveRightChar;
    /// <summary>
    /// Lines still to show; ShowDialog removes each one as it is displayed, so element 0 is always
    /// the next line.
    /// </summary>
    public List<MapDialogInfo> MapDialogs = new List<MapDialogInfo>();
    public List<Image> IngredImages = new List<Image>();
    /// <summary>
    /// Stays at -1 until the first line of a conversation shows, and ShowDialog uses that to pause
    /// half a second before the first speaker only.
    /// </summary>
    public int ActiveChar = -1;

    public Action OnClose;

    /// <summary>
    /// When set, the next line that is not "ending" fades the box in over 2 seconds; ShowChar
    /// clears it after that one use.
    /// </summary>
    public bool NeedFadeDialog = false;

    /// <summary>
    /// True from Show until this object is disabled.
    /// </summary>
    public static bool ShowingDialog = false;

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Clears characters and box state left from any earlier conversation, then delays the first
    /// line by one second through ShowDialogs.
    /// </summary>
    public void Show(string _DialogTag, MapDialogInfo[] _Dialogs, Action _OnClose = null)
    {
        Map.instance.School();
        ShowingDialog = true;
        DialogTag = _DialogTag;

        MapDialogs.Clear();
        MapDialogs.AddRange(_Dialogs);
        OnClose = _OnClose;

        ActiveChar = -1;
        ActiveLeftChar = null;
        ActiveRightChar = null;
        BoxDialog.gameObject.SetActive(true);
        BoxDialog.GetComponent<CanvasGroup>().alpha = 0;

        foreach (Image Char in Personagens)
            Char.gameObject.SetActive(false);
        Main.main.SetBlockedUITickCount(1);
        Main.main.StartCoroutine(ShowDialogs(1));

        // Set once here from the starting count and not updated as lines are used up.
        NextArrow.gameObject.SetActive(MapDialogs.Count > 1);
    }

    public IEnumerator ShowDialogs(float _Delay = 0)
    {
        yield return new WaitForSeconds(_Delay);
        // Needs at least one line; an empty array makes this index throw.
        Main.main.StartCoroutine(ShowDialog(MapDialogs[0]));
        Dialogs.ShowDialog(this.GetComponent<Dialog>());
        yield return null;
    }


    public void OnDisable()
    {
        ShowingDialog = false;
    }

    public IEnumerator ShowDialog(MapDialogInfo mapDialogInfo)
    {
        ActiveDialog = mapDialogInfo;
        MapDialogs.Remove(mapDialogInfo);

        // Show resets ActiveChar to -1, so only a conversation's first line waits here.
        if (ActiveChar == -1)
            yield return new WaitForSeconds(0.5f);

        ActiveChar = ActiveDialog.Char;
        // Waits for the delay ShowChar returns, which is 0.3 seconds for each character it newly
        // revealed.
        yield return new WaitForSeconds(ShowChar(ActiveDialog.Char, ActiveDialog.Tag));

        yield return null;
    }

    float ShowChar(int _Char, string _Tag)
    {
        float Delay = 0;

        // Only character 1 uses the left side and left title; every other number shares the right.
        bool _LeftSide = _Char == 1;

        if (_LeftSide)
        {
            if (ActiveDialog.Alone && ActiveRightChar)
            {
                ActiveRightChar.gameObject.SetActive(false);
                ActiveRightChar = null;
            }
            BoxDialog.anchoredPosition = new Vector2(-140, -214);
            BoxDialogTitleLeftLabel.transform.parent.gameObject.SetActive(true);
            BoxDialogTitleRightLabel.transform.parent.gameObject.SetActive(false);
            BoxDialogTitleLeftLabel.text = LocalizationManager.GetTermTranslation("char" + _Char);
        }
        else
        {
            if (ActiveDialog.Alone && ActiveLeftChar)
            {
                ActiveLeftChar.gameObject.SetActive(false);
                ActiveLeftChar = null;
            }
            BoxDialog.anchoredPosition = new Vector2(150, -214);
            BoxDialogTitleLeftLabel.transform.parent.gameObject.SetActive(false);
            BoxDialogTitleRightLabel.transform.parent.gameObject.SetActive(true);
            BoxDialogTitleRightLabel.text = LocalizationManager.GetTermTranslation("char" + _Char);
        }

        //Mostra o char 1 se o char ativo for diferente dele.
        ShowCharIfNeeded(1, ref Delay);

        //Mostra o char do dialogo.
        ShowCharIfNeeded(_Char, ref Delay);

        // For the tag "ending" the box stays invisible, though its text is still set below.
        if (_Tag == "ending")
        {
            BoxDialog.GetComponent<CanvasGroup>().alpha = 0;
        }
        else
        {
            BoxDialog.GetComponent<CanvasGroup>().alpha = 1;

            if (NeedFadeDialog)
            {
                NeedFadeDialog = false;
                BoxDialog.GetComponent<CanvasGroup>().alpha = 0;
                BoxDialog.GetComponent<CanvasGroup>().DOFade(1, 2);
            }
        }
        // The translated line's placeholder is filled with the player's name in a black color tag.
        labelDialog.text = string.Format(LocalizationManager.GetTermTranslation(_Tag), "<color=black>" + Main.main.player.SaveData.Name + "</color>");
        return Delay;
    }

    /// <summary>
    /// Does nothing while the character's image is already active. Otherwise any right-side
    /// character is hidden first, so at most one right speaker shows, and the requested one becomes
    /// the active left or right character, adding 0.3 seconds to _Delay. Example: with character 1
    /// visible and a line for character 3, the first call does nothing, and the second hides the
    /// current right character, shows 3 and adds 0.3.
    /// </summary>
    void ShowCharIfNeeded(int _Char, ref float _Delay)
    {
        if (Personagens[_Char - 1].gameObject.activeSelf == false)
        {
            bool ShowChar = false;

            if (ActiveRightChar)
            {
                ActiveRightChar.gameObject.SetActive(false);
                ActiveRightChar = null;
            }

            if (_Char != 1)
            {
                if (ActiveRightChar != Personagens[_Char - 1])
                {
                    ActiveRightChar = Personagens[_Char - 1];
                    ShowChar = true;
                }
            }

            if (_Char == 1 && ActiveLeftChar != Personagens[_Char - 1])
            {
                ShowChar = true;
                ActiveLeftChar = Personagens[_Char - 1];
            }

            if (ShowChar)
            {
                Personagens[_Char - 1].gameObject.SetActive(true);
                _Delay += 0.3f;
            }
        }
    }

    /// <summary>
    /// Ignored while UI is blocked, which includes the block Show sets; with no lines left, the
    /// conversation ends.
    /// </summary>
    public void NextDialog()
    {
        if (Main.main.BlockedUITickCount <= 0)
        {
            if (MapDialogs.Count > 0)
            {
                StartCoroutine(ShowDialog(MapDialogs[0]));
            }
            else
            {
                SkipDialog();
            }
        }
    }

    public void SkipDialog()
    {
        // Recording the tag is what turns Map.NeedShowDialog false for this conversation from now
        // on.
        Main.main.player.SaveData.PlayerDialog.Dialogs.Add(DialogTag);

        BoxDialog.gameObject.SetActive(false);
        Dialogs.CloseDialog(this.gameObject);

        // Runs after the modal has closed, so callbacks that open other screens or load scenes
        // start from a closed dialog.
        if (OnClose != null)
        {
            OnClose();
        }
    }
}
