/*
 * Puts the message into the error dialog's label, then shows the dialog.
 */
using TMPro;
using UnityEngine;

public class formError : MonoBehaviour
{
    public TextMeshProUGUI labelMessage;

    public void Show(string message)
    {
        labelMessage.text = message;
        Dialogs.ShowDialog(GetComponent<Dialog>());
    }
}
