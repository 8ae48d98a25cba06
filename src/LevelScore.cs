/*
 * Keeps a static instance set in Awake; ShowHint and HideHint switch the Hint object on and off.
 */
using UnityEngine;

public class LevelScore : MonoBehaviour
{
    public static LevelScore instance;

    public GameObject Hint;

    void Awake()
    {
        instance = this;
    }

    public void ShowHint()
    {
        Hint.SetActive(true);
    }

    public void HideHint()
    {
        Hint.SetActive(false);
    }
}
