/*
 * Creates a player from the typed name. A blank or already-used name raises the error form. A
 * valid name adds the player, makes it active, hides the player list, closes this dialog, opens
 * the game-mode dialog and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;
using I2.Loc;
using DG.Tweening;

public class interfaceCreatePlayer : MonoBehaviour
{
    public Button btCancel;
    public int PosYMobile;
    public bool PosicaoMobile;
    public TMP_InputField edName;

    // Use this for initialization
    void Start()
    {

    }

    public void NewPlayerOk()
    {
        if (edName.text == string.Empty)
        {
            MainMenu.instance.formError.Show(LocalizationManager.GetTermTranslation("playernameblank"));
        }
        else if (Main.main.SaveData.TemPlayer(edName.text))
        {
            MainMenu.instance.formError.Show(string.Format(LocalizationManager.GetTermTranslation("alreadyexists"), edName.text));
        }
        else
        {
            Main.main.SaveData.playerList.Add(new Player(edName.text));
            // The new player is last in the list, so its index is Count - 1.
            Main.main.SaveData.ActivePlayerIndex = Main.main.SaveData.playerList.Count - 1;
            // The player list is removed from the modal list and deactivated directly, rather than
            // closed through the dialog system.
            Dialogs.Modals.Remove(MainMenu.instance.formPlayers.GetComponent<Dialog>());
            MainMenu.instance.formPlayers.gameObject.SetActive(false);
            Dialogs.CloseDialog(GetComponent<Dialog>());
            Dialogs.ShowDialog(Main.main.formGameMode, 0f, ShowDialogEffect.Fade, null);
            Main.main.Save();
        }
    }

    private void OnEnable()
    {
        // Cancel works only when a player already exists, so the first player has to be created
        // before the dialog can be left.
        btCancel.interactable = Main.main.SaveData.playerList.Count > 0;
        edName.text = string.Empty;
        ShowKeyboard();
        // Focus is requested now and again after 0.2 seconds.
        Invoke("ShowKeyboard", 0.2f);
    }

    public void ShowKeyboard()
    {

        edName.Select();
        edName.ActivateInputField();
    }

    public void CloseNewPlayer()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }

    public void Update()
    {
        PosicaoMobile = false;
        // Runs every frame and starts a new half-second tween toward local Y 0 each time.
        transform.DOLocalMoveY(0f, 0.5f);
    }

}
