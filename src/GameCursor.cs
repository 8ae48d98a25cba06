/*
 * Moves this object to the mouse's screen position every frame.
 */
using UnityEngine;

public class GameCursor : MonoBehaviour
{
    void Update()
    {
        transform.position = Input.mousePosition;
    }
}
