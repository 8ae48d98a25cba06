using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class formMenu : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }


    private void Options()
    {
        // Opens the options dialog with a fade and no delay.
        Dialogs.ShowDialog(Main.main.formOptions, 0f, ShowDialogEffect.Fade, null);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
