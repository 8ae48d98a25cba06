using DG.Tweening;
using UnityEngine;

/// <summary>
/// A pointing arrow that bobs back and forth by its Offset.
/// </summary>
public class ArrowHelp : MonoBehaviour
{
    public Vector2 Offset;

    /// <summary>
    /// Shows the arrow where it stands.
    /// </summary>
    public void Show()
    {
        Show(GetComponent<RectTransform>().anchoredPosition, Offset, transform.localEulerAngles);
    }

    public void Show(Vector3 pos, Vector2 offset, Vector3 rotation)
    {
        RectTransform rect = GetComponent<RectTransform>();
        rect.DOKill();
        gameObject.SetActive(true);
        transform.localScale = Vector3.one;
        rect.anchoredPosition = pos;
        transform.localEulerAngles = rotation;
        Offset = offset;
        rect.DOAnchorPos((Vector2)pos + offset, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }
}
