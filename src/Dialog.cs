using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog window. Main presses EscapeButton on Escape and OkButton on Enter when it is the topmost
/// one.
/// </summary>
public class Dialog : MonoBehaviour
{
    public Button EscapeButton;
    public Button OkButton;

    public void Close()
    {
        Dialogs.CloseDialog(this);
    }
}
