using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

/// <summary>
/// The tutorial balloon of the level screen.
/// </summary>
public class formHelp : MonoBehaviour
{
    public RectTransform ShowHelp;
    public RectTransform BackgroudFirst;
    public TextMeshProUGUI labelHelp;
    public List<Token> HelpTokens = new List<Token>();

    private Action OnComplete;

    /// <summary>
    /// Shows the translated text of tags[0] at (x, y); Close runs onComplete.
    /// </summary>
    public void Show(string[] tags, float x, float y, Action onComplete)
    {
        OnComplete = onComplete;
        labelHelp.text = LocalizationManager.GetTermTranslation(tags[0]);
        GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        Dialogs.ShowDialog(GetComponent<Dialog>(), 0.3f);
    }

    public void Close()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());
        if (OnComplete != null)
        {
            Action onComplete = OnComplete;
            OnComplete = null;
            onComplete();
        }
    }
}
