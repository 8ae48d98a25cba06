/*
 * Lists the saved players, numbered from 0, each time the dialog is enabled; Select makes the
 * player at that index active and closes the dialog.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// The player list of the main menu.
/// </summary>
public class formPlayers : MonoBehaviour
{
    public TextMeshProUGUI labelPlayers;

    void OnEnable()
    {
        labelPlayers.text = string.Empty;
        for (int i = 0; i < Main.main.SaveData.playerList.Count; i++)
        {
            // The numbers match the index Select expects; for example, the first line reads "0. "
            // followed by the name.
            labelPlayers.text += i + ". " + Main.main.SaveData.playerList[i].SaveData.Name + "\n";
        }
    }

    public void Select(int index)
    {
        Main.main.SaveData.ActivePlayerIndex = index;
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }

    public void NewPlayer()
    {
        Dialogs.ShowDialog(MainMenu.instance.formCreatePlayer);
    }
}
