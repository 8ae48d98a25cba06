using DG.Tweening;
using UnityEngine;

public class BoardCamera : MonoBehaviour
{
    public static BoardCamera instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Completes any zoom tween on the camera at once.
    /// </summary>
    public void AcabaZoom()
    {
        transform.DOKill(true);
    }
}
