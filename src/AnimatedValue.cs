using TMPro;
using UnityEngine;

/// <summary>
/// A number label that counts up to the value it is given.
/// </summary>
public class AnimatedValue : MonoBehaviour
{
    public float Value;
    public int Target;

    public void SetValue(int value)
    {
        Target = value;
    }

    void Update()
    {
        // Closes the gap at twice its size a second, at least one point a frame.
        if (Value < Target)
        {
            Value = Mathf.Min(Target, Value + Mathf.Max(1, (Target - Value) * Time.deltaTime * 2));
        }
        else
        {
            Value = Target;
        }

        GetComponent<TextMeshProUGUI>().text = ((int)Value).ToString();
    }
}
