/*
 * Highlights bonus tokens while a help panel is up. On enable, every board token whose type ranks
 * at or above the bonus row type moves, with all its children, onto the UIGlobal layer, and the
 * panel is placed above or below them. On disable, the same tokens go back to the Board layer.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using I2.Loc;

public class HelpBonusPowerUp : MonoBehaviour
{

    public float Y;

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        foreach (Token v in Board.board.TokenList)
        {
            if (v.Info.TipoToken >= TipoToken.tsBonusRow)
            {
                v.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                foreach (Transform v2 in v.transform.GetComponentsInChildren<Transform>())
                {
                    v2.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                    // Y is overwritten for every child visited, so the last child of the last
                    // matching token decides where the panel goes.
                    Y = v2.localPosition.y;
                }
            }
        }
        // At 500 or more the panel goes to y -220, and below 500 to y 220, so it sits away from
        // the highlighted tokens.
        GetComponent<RectTransform>().anchoredPosition = Y < 500 ? new Vector2(27,220) : new Vector2(27, -220);
    }

    private void OnDisable()
    {
        foreach (Token v in Board.board.TokenList)
        {
            if (v.Info.TipoToken >= TipoToken.tsBonusRow)
            {
                v.gameObject.layer = LayerMask.NameToLayer("Board");
                foreach (Transform v2 in v.transform.GetComponentsInChildren<Transform>())
                {
                    v2.gameObject.layer = LayerMask.NameToLayer("Board");
                }
            }
        }
    }

}
