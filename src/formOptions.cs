using UnityEngine;

/// <summary>
/// The options dialog. Its sliders and toggles call Main's setters; Cancel puts back what was
/// there when it opened.
/// </summary>
public class formOptions : MonoBehaviour
{
    void OnEnable()
    {
        Main.main.SaveData.Backup();
    }

    public void Ok()
    {
        Main.main.Save();
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }

    public void Cancel()
    {
        Main.main.SaveData.Restore();
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }
}
