using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A piece on the board. Pointing at it makes it the board's TokenMouseOver; a drag from it to a
/// neighbour asks the board for a swap.
/// </summary>
public class Token : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IEndDragHandler
{
    public TokenInfo Info = new TokenInfo();
    public int TokenID;
    public TabObstacle PresoPattern;
    public SpriteRenderer tokenSprite;
    public BoardTab AnexadoEm;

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

    public void OnEndDrag(PointerEventData eventData)
    {
        Board.board.Swap(this, eventData.pointerEnter == null ? null : eventData.pointerEnter.GetComponent<Token>());
    }
}
