/*
 * Runs the school store screen. It mirrors the saved gold into an animated counter, fades the map
 * button in or out, and opens a one-time dialog once each item has been bought. Buying passes the
 * chosen StoreButton to formBuy. Unlocking a group points the StoreButtons carousel at it before
 * unlocking its buttons. Map() hands the view over to MapCamera. Gold is read from the save in
 * Awake and afterwards only follows SaveData.Gold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine.EventSystems;
using I2.Loc;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using CameraTransitions;

public class SchoolScreen : MonoBehaviour
{
    public static SchoolScreen instance;

    [Header("Editor")]
    public Map MapScreen;
    public formBuy formBuy;
    public Camera MapCamera;
    public Camera SchoolCamera;
    public CameraTransitionsAssistant CameraTransition;
    public TextMeshProUGUI labelGold;
    public CanvasGroup btMap;

    [Header("Help")]
    public ArrowHelp ArrowMap;
    public ArrowHelp ArrowFirstItem;

    public StoreButton Pumpkin;
    public StoreButton Skull;
    public StoreButton Hat;
    public StoreButton Hand;
    public StoreButton Broom;
    public StoreButton Cauldron;
    public StoreButton Coffin;

    public List<StoreButton> Group1 = new List<StoreButton>();
    public List<StoreButton> Group2 = new List<StoreButton>();
    public List<StoreButton> Group3 = new List<StoreButton>();
    public List<StoreButton> Group4 = new List<StoreButton>();
    public List<StoreButton> Group5 = new List<StoreButton>();

    [Header("Runtime")]
    public float Gold;
    /// <summary>
    /// Set while a gold tween runs, so Update does not start a new tween every frame.
    /// </summary>
    public bool AnimatingGold;
    public bool HideMapButton;

    private void Awake()
    {
        Gold = Main.main.player.SaveData.Gold;
        instance = this;
    }

    private void Update()
    {
        // Rounded each frame, so a tween from 100 to 250 shows whole numbers counting up over two
        // seconds.
        labelGold.SetText("{0}", Mathf.RoundToInt(Gold));

        // The target value is read once here. If the save changes again mid-tween, the check after
        // OnComplete starts another tween toward the new value.
        if (!AnimatingGold && Gold != Main.main.player.SaveData.Gold)
        {
            AnimatingGold = true;
            DOTween.To(() =>
            {
                return Gold;
            }, x => Gold = x, Main.main.player.SaveData.Gold, 2).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                AnimatingGold = false;
            });
        }

        // The button's interactable flag doubles as the state, so each fade starts only once per
        // change of HideMapButton.
        if (HideMapButton && btMap.interactable)
        {
            btMap.interactable = false;
            btMap.DOFade(0, 0.5f);
        }

        if (!HideMapButton && !btMap.interactable)
        {
            btMap.interactable = true;
            btMap.DOFade(1, 0.5f);
        }

        // Dialogs wait until no dialog is showing and the UI is not blocked. A Bought value of -1
        // means not bought, as in StoreButtons.OnEnable. NeedShowDialog skips tags already in the
        // player's saved dialog list.
        if (!MapDialog.ShowingDialog && Main.main.BlockedUITickCount <= 0)
        {
            if (Pumpkin.SchoolItemSave.Bought >= 0 && NeedShowDialog("pumpkin"))
            {
                MapScreen.MapDialog.Show("pumpkin", new MapDialogInfo[]
                {
                       new MapDialogInfo("dialog10")}
                );
            }

            if (Skull.SchoolItemSave.Bought >= 0 && NeedShowDialog("skull"))
            {
                MapScreen.MapDialog.Show("skull", new MapDialogInfo[]
                {
                       new MapDialogInfo("dialog11")}
                );
            }

            if (Hat.SchoolItemSave.Bought >= 0 && NeedShowDialog("hat"))
            {
                MapScreen.MapDialog.Show("hat", new MapDialogInfo[]
                {
                       new MapDialogInfo("dialog12")}
                );
            }

            if (Hand.SchoolItemSave.Bought >= 0 && NeedShowDialog("hand"))
            {
                MapScreen.MapDialog.Show("hand", new MapDialogInfo[]
                {
                       new MapDialogInfo("dialog13")}
                );
            }

            if (Broom.SchoolItemSave.Bought >= 0 && NeedShowDialog("broom"))
            {
                MapScreen.MapDialog.Show("broom", new MapDialogInfo[]
                {
                       new MapDialogInfo("dialog14")}
                );
            }

            if (Cauldron.SchoolItemSave.Bought >= 0 && NeedShowDialog("cauldron"))
            {
                MapScreen.MapDialog.Show("cauldron", new MapDialogInfo[]
                {
                       new MapDialogInfo("dialog15")}
                );
            }

            if (Coffin.SchoolItemSave.Bought >= 0 && NeedShowDialog("coffin"))
            {
                MapScreen.MapDialog.Show("coffin", new MapDialogInfo[]
                {
                       new MapDialogInfo("dialog16")}
                );
            }
        }
    }

    /// <summary>
    /// The global:: prefix is needed because inside this class Map names the method below, not the
    /// type.
    /// </summary>
    public void FixedUpdate()
    {
        global::Map.instance.ShowDialog();
    }

    private bool NeedShowDialog(string Tag)
    {
        return !Main.main.player.SaveData.PlayerDialog.Dialogs.Contains(Tag);
    }

    /// <summary>
    /// Switches the view from SchoolCamera to MapCamera through the transition assistant.
    /// </summary>
    public void Map()
    {
        CameraTransition.cameraA = SchoolCamera;
        CameraTransition.cameraB = MapCamera;
        CameraTransition.ExecuteTransition();
    }

    /// <summary>
    /// Opens the purchase form for the button at the given position and hides the map help arrow.
    /// </summary>
    public void Buy(StoreButton _button, Vector3 _position)
    {
        formBuy.Show(_button, _position);        
        ArrowMap.gameObject.SetActive(false);
    }

    public void OnEnable()
    {
        MasterAudio.PlaySound("wolf");
        StartCoroutine(NextWolf());
    }

    public void OnDisable()
    {
        StopCoroutine(NextWolf());
    }

    IEnumerator NextWolf()
    {
        while(true)
        {
            // Uses the integer overload of Random.Range, so each wait is a whole number of seconds
            // from 30 to 199.
            yield return new WaitForSeconds(Random.Range(30, 200));
            MasterAudio.PlaySound("wolf");
        }        
    }

    /// <summary>
    /// Focuses the carousel on the group's first button, then unlocks every button in the group.
    /// Values other than 1 to 5 do nothing. Group 5 focuses the last button of Group4.
    /// </summary>
    public void UnlockItems(int Group)
    {
        if(Group == 1)
        {
            FocusButton(Group1[0]);
            foreach (StoreButton storeButton in Group1)
            {
                storeButton.Unlock();
            }
        }
        if (Group == 2)
        {
            FocusButton(Group2[0]);
            foreach (StoreButton storeButton in Group2)
            {
                storeButton.Unlock();
            }
        }
        if (Group == 3)
        {
            FocusButton(Group3[0]);
            foreach (StoreButton storeButton in Group3)
            {
                storeButton.Unlock();
            }
        }
        if (Group == 4)
        {
            FocusButton(Group4[0]);
            foreach (StoreButton storeButton in Group4)
            {
                storeButton.Unlock();
            }
        }
        if (Group == 5)
        {
            FocusButton(Group4.Last());
            foreach (StoreButton storeButton in Group5)
            {
                storeButton.Unlock();
            }
        }
    }

    /// <summary>
    /// Points the carousel at the button's index in StoreButtonsList and slides the buttons over
    /// 0.2 seconds.
    /// </summary>
    private void FocusButton(StoreButton storeButton)
    {
        StoreButtons.instance.ActiveButtonIndex = StoreButtons.instance.StoreButtonsList.IndexOf(storeButton);
        StoreButtons.instance.ReorderButtons(0.2f);
    }
}
