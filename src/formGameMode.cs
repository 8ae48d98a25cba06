/*
 * Stores the chosen game mode (0 challenge, 1 relaxed, 2 timed), then opens the difficulty dialog.
 */
using UnityEngine;

public class formGameMode : MonoBehaviour
{
    public void SetGameMode(int gameMode)
    {
        Main.main.player.SaveData.GameMode = (GameMode)gameMode;
        Dialogs.CloseDialog(GetComponent<Dialog>());
        Dialogs.ShowDialog(Main.main.formDifficulty);
    }
}
