/*
 * Sets the player's difficulty from 0 (casual) or 1 (expert), closes the dialog, and saves.
 */
using UnityEngine;

public class formDifficulty : MonoBehaviour
{
    public void SetDifficulty(int difficulty)
    {
        Main.main.player.SaveData.Difficulty = (Difficulty)difficulty;
        Dialogs.CloseDialog(GetComponent<Dialog>());
        Main.main.Save();
    }
}
