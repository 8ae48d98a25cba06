using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public enum ShowDialogEffect
{
    Fade
}

/// <summary>
/// The open dialogs, topmost last.
/// </summary>
public static class Dialogs
{
    public static List<Dialog> Modals = new List<Dialog>();

    /// <summary>
    /// Activates the dialog on top, fades it in over time seconds, then runs onComplete.
    /// </summary>
    public static void ShowDialog(Dialog dialog, float time = 0, ShowDialogEffect effect = ShowDialogEffect.Fade, Action onComplete = null)
    {
        dialog.gameObject.SetActive(true);
        dialog.transform.SetAsLastSibling();
        Modals.Remove(dialog);
        Modals.Add(dialog);

        CanvasGroup group = dialog.GetComponent<CanvasGroup>() ?? dialog.gameObject.AddComponent<CanvasGroup>();
        DOTween.Kill(group);
        group.alpha = 0;
        group.DOFade(1, time).OnComplete(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    public static void ShowDialog(GameObject dialog, float time = 0, ShowDialogEffect effect = ShowDialogEffect.Fade, Action onComplete = null)
    {
        ShowDialog(dialog.GetComponent<Dialog>(), time, effect, onComplete);
    }

    public static void ShowDialog(RectTransform dialog, float time = 0, ShowDialogEffect effect = ShowDialogEffect.Fade, Action onComplete = null)
    {
        ShowDialog(dialog.GetComponent<Dialog>(), time, effect, onComplete);
    }

    public static void CloseDialog(Dialog dialog)
    {
        Modals.Remove(dialog);
        dialog.gameObject.SetActive(false);
    }

    public static void CloseDialog(GameObject dialog)
    {
        CloseDialog(dialog.GetComponent<Dialog>());
    }

    public static void CloseModals()
    {
        foreach (Dialog dialog in Modals.ToArray())
        {
            CloseDialog(dialog);
        }
    }
}

/// <summary>
/// True while the UI takes input; Main keeps it in step with its block counter.
/// </summary>
public static class UIDisableInput
{
    public static bool Enabled = true;
}

/// <summary>
/// Raised by Main when Escape or Enter finds no dialog button to press.
/// </summary>
public static class ReturnEscapeEvent
{
    public static bool EscapePressed;
    public static bool OkPressed;
}
