using DG.Tweening;
using UnityEngine;

public class Char04_Animate : MonoBehaviour
{
    Vector2 StartPosition;

    void Awake()
    {
        StartPosition = GetComponent<RectTransform>().anchoredPosition;
    }

    void Update()
    {
    }


    void OnEnable()
    {
        // Relative yoyo loop bobs 20 units up and back forever.
        GetComponent<RectTransform>().DOAnchorPosY(20, 2).SetRelative().SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }

    void OnDisable()
    {
        // Kills the looping tween so re-enabling does not stack another one, and puts the element
        // back where the relative bob starts.
        GetComponent<RectTransform>().DOKill();
        GetComponent<RectTransform>().anchoredPosition = StartPosition;
    }
}
