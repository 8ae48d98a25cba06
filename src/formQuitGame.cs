using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class formQuitGame : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void QuitGame()
    {
        // Application.Quit has no effect when running in the Unity editor.
        Application.Quit();
    }

    public void CloseQuitGame() {
        // Closes only this dialog; the game keeps running.
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }


}
