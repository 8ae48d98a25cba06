/*
 * A result slot that shows an objective sprite and an " xN" count, popping in from zero scale
 * after a given delay. Closed chests and gold bags also spawn a coin payout.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;
using DG.Tweening;
public class ObjectiveCompleted : MonoBehaviour
{
    public Image spriteObjective;
    public TextMeshProUGUI labelQtde;
    public int Total;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void Show(Sprite _sprite,float _delay,int _total,int _gold,string Name="")
    {
        spriteObjective.sprite = _sprite;
        this.gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
        gameObject.SetActive(true);
        // A closed chest pays 2000 per unit and a gold bag 200, so a total of 3 chests spawns
        // 6000. The coin spawn uses the same delay as the pop-in.
        if ((Name == "chest_closed") || (Name == "bag_gold")) {
            CoinBonus.Spawn((Name == "chest_closed") ? 2000 * _total : 200 * _total, transform.position, _delay,gameObject );
            transform.DOScale(Vector3.one, 0.2f).SetDelay(_delay).SetEase(Ease.InOutBack);
        } else {
            transform.DOScale(Vector3.one, 0.2f).SetDelay(_delay).SetEase(Ease.InOutBack);
        }
        Total = _total;
        labelQtde.text = " x" + Total;
    }

    public void Hide()
    {
        this.gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
    }

}
