/*
 * Offers 30 extra seconds for 500 gold when the timer runs out. With enough gold it deducts the
 * cost, closes the dialog, flags the purchase in the board statistics and adds the seconds through
 * a coroutine. Without enough gold it shows a short-lived message with the missing amount while
 * the button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using I2.Loc;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class formOutOfTime : MonoBehaviour
{
    public RectTransform btBuy;
    public RectTransform Coin;
    public RectTransform NeedMoreCoins;
    public TextMeshProUGUI labelNeedMoreCoins;

    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }

    public void Buy()
    {
        if (Main.main.player.SaveData.Gold >= 500)
        {
            CoinUse.Spawn(500f, btBuy.transform.position);
            Main.main.player.SaveData.Gold -= 500;
            MasterAudio.PlaySound("sfx_use_coin");
            MasterAudio.PlaySound("sfx-coins");
            // The coroutine runs on Main.main because this dialog is closed right after, and a
            // coroutine on a deactivated object would stop.
            Main.main.StartCoroutine(Plus30Seconds());
            Dialogs.CloseDialog(gameObject);
            Board.board.Statistics.BoughtExtraTime = true;
        }
        else
        {
            GetComponentInChildren<Button>().interactable = false;
            Coin.transform.DOScale(new Vector3(0f, 0f, 1f), 0.2f);
            MasterAudio.PlaySound("sfx-needmorecoins");
            // The message shows the shortfall; for example, with 120 gold it shows 500 - 120 =
            // 380.
            labelNeedMoreCoins.SetText(LocalizationManager.GetTermTranslation("needmorecoins"), 500 - Main.main.player.SaveData.Gold);
            NeedMoreCoins.transform.localScale = new Vector3(0f, 0f, 1f);
            NeedMoreCoins.gameObject.SetActive(true);
            NeedMoreCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            // This shrink starts one second in, after the pop-in has ended. Once the message is
            // hidden, the coin scales back and the button is re-enabled.
            NeedMoreCoins.transform.DOScale(new Vector3(0f, 0f, 1f), 0.5f).SetEase(Ease.InBack).SetDelay(1).OnComplete(() => {
                NeedMoreCoins.gameObject.SetActive(false);
                Coin.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
                GetComponentInChildren<Button>().interactable = true;
            });
        }
    }
    private IEnumerator Plus30Seconds()
    {
        yield return new WaitForSeconds(0.5f);
        LevelInterface.instance.Playing = true;
        // One second is added per step after play resumes. Each 0.025 second wait lasts at least
        // one frame, so the 30 steps take at least 0.75 seconds, and longer at low frame rates.
        for (int i = 1; i <= 30; i++)
        {
            Board.board.Info.TimeLimit += 1;
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return new WaitForSeconds(0.025f);
        }
    }
}
