/*
 * Holds a single static switch, ActiveShadow, which is true by default.
 */
using UnityEngine;

public class _2DxFX : MonoBehaviour
{
    public static bool ActiveShadow = true;
}
