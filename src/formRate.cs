/*
 * Dialog that asks the player to rate the game and passes the choice to RateControl. Rating and
 * declining both set DontAsk; reminding later only closes it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class formRate : MonoBehaviour
{
    public Button btRateNow;

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }

    /// <summary>
    /// Scales the button up by 0.15 on each axis over one second and back again, looping until
    /// OnDisable kills tweens on that transform.
    /// </summary>
    public void OnEnable()
    {
        //Pulsar
        btRateNow.transform.DOScale(Vector3.one * 0.15f, 1f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }

    public void OnDisable()
    {
        //Mata o tween
        DOTween.Kill(btRateNow.transform);
    }
    #region onclicks
    public void RateNow()
    {
        MasterAudio.PlaySound("sfx-click");

        //Rate and don't ask later
        RateControl.instance.DontAsk = true;
        RateControl.instance.LastVersionRated = Main.Version;
        RateControl.instance.Save();
        
        // RateControl.RateNow sets DontAsk again and saves a second time after opening the store
        // page.
        RateControl.RateNow();
        Close();
    }

    public void RemindLater()
    {
        MasterAudio.PlaySound("sfx-click");

        // Leaves every counter unchanged, so the next threshold in RateControl.Save prompts again.
        Close();
    }

    public void NoThanks()
    {
        MasterAudio.PlaySound("sfx-click");

        //Don't ask
        RateControl.instance.DontAsk = true;
        RateControl.instance.Save();
        Close();
    }
    #endregion
    public void Show()
    {
        // Index childCount - 2 places the form just below the last child of its parent.
        gameObject.transform.SetSiblingIndex(gameObject.transform.parent.childCount - 2);
        Dialogs.ShowDialog(this.gameObject);
    }

    void Close()
    {
        Dialogs.CloseDialog(this.gameObject);
    }
}
