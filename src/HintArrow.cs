using UnityEngine;

/// <summary>
/// The board's hint arrow.
/// </summary>
public class HintArrow : MonoBehaviour
{
}
