using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item of the school scene; its art shows once it is bought.
/// </summary>
public class School : MonoBehaviour
{
    public string ItemName;

    public void ShowHide(int bought)
    {
        GetComponent<Image>().enabled = bought >= 0;
    }
}
