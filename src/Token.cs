using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A piece on the board. Pointing at it makes it the board's TokenMouseOver.
/// </summary>
public class Token : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TokenInfo Info = new TokenInfo();
    public int TokenID;
    public TabObstacle PresoPattern;
    public SpriteRenderer tokenSprite;
    public BoardTab Anexasdoem;

    public void OnPointerEnter(PointerEventData eventData)
    {
        Board.board.TokenMouseOver = this;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (Board.board.TokenMouseOver == this)
        {
            Board.board.TokenMouseOver = null;
        }
    }
}
