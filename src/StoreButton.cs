/*
 * A store slot that loads its item's save record, shows or hides the item and a padlock overlay,
 * and passes purchases to SchoolScreen once the slot is unlocked. GetInfo must run before Buy, the
 * hint methods or the unlock animation, because they all read SchoolItemSave, which it fills.
 * Unlocking runs a timed coroutine of padlock shakes and fades and clears Locked only at its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class StoreButton : MonoBehaviour
{
    [Header("Editor")]
    public Image SlotSprite;
    public CanvasGroup PadLockCanvasGroup;
    public Image PadLock, PadLockOpen;
    [Header("Config")]
    public School SchoolItem;
    public bool DefaultUnlocked;
    public int Price = 2000;
    public SchoolItemSave SchoolItemSave;
    [Header("Runtime")]
    public int Index = -1;
    private void Awake()
    {
    }
    private void Start()
    {
    }
    public void GetInfo()
    {
        SchoolItemSave = Main.main.player.SaveData.GetSchoolItem(SchoolItem.ItemName, DefaultUnlocked);

        SchoolItem.ShowHide(SchoolItemSave.Bought);
        // A Bought value of zero or more dims the first child image, the same tint FadeOutButton
        // applies.
        if (SchoolItemSave.Bought >= 0) 
            transform.GetChild(0).GetComponent<Image>().color = new Color32(0, 0, 0, 66);

        PadLockCanvasGroup.gameObject.SetActive(SchoolItemSave.Locked);

    }
    void Update()
    {
        if (Application.isEditor && SchoolItem != null) name = SchoolItem.ItemName + "_Buy";
    }
    public void Buy()
    {
        // A locked slot shakes and returns before SchoolScreen is reached.
        if (SchoolItemSave.Locked)
        {
            MasterAudio.PlaySound("padlock_shake");
            ShakePadLock();
            return;
        }
        SchoolScreen.instance.ArrowFirstItem.gameObject.SetActive(false);
        SchoolScreen.instance.Buy(this, Vector3.zero);
    }
    public void ShakePadLock(float Strength = 5)
    {
        // Completing any running tween first keeps repeated taps from stacking rotations.
        PadLock.transform.DOKill(true);
        // The default strength of 5 gives a 0.5-second shake; any other value gives 0.9 seconds,
        // e.g. Strength 8.
        PadLock.transform.DOShakeRotation(.5f + (Strength == 5 ? 0 : .4f), new Vector3(0, 0, Strength), 10, 90, true);
    }
    public void FadeOutButton()
    {
        transform.GetChild(0).GetComponent<Image>().color = new Color32(0, 0, 0, 66);
    }
    public void Unlock()
    {
        StartCoroutine(AnimateUnlock());
    }
    IEnumerator AnimateUnlock()
    {
        // With integer arguments the upper bound is excluded, so the delay is 0 or 1 second.
        yield return new WaitForSeconds(Random.Range(0, 2));

        MasterAudio.PlaySound("padlock_shake");
        PadLock.transform.DOShakeRotation(.5f, new Vector3(0, 0, 7), 10, 90, true);
        yield return new WaitForSeconds(.5f);
        MasterAudio.PlaySound("padlock_shake");
        PadLock.transform.DOShakeRotation(.5f, new Vector3(0, 0, 7), 10, 90, true);
        yield return new WaitForSeconds(1f);

        MasterAudio.PlaySound("padlock_open");
        PadLock.DOFade(0, .5f);
        PadLockOpen.color = new Color(1, 1, 1, 0);
        PadLockOpen.gameObject.SetActive(true);
        PadLockOpen.DOFade(1, .5f);

        yield return new WaitForSeconds(2.5f);
        PadLockCanvasGroup.DOFade(0, 1f);
        // Locked stays true for 4 or 5 seconds after Unlock, so Buy keeps shaking until here.
        SchoolItemSave.Locked = false;

    }

    public void ShowHint()
    {
        if (!SchoolItemSave.Locked) StoreButtons.instance.ShowHint(SchoolItem.ItemName + "_name");
        // The hint is repositioned even when the slot is locked and no hint is shown.
        StoreButtons.instance.Hint.transform.position = GameUtils.Translate(transform.position, 0, 100, 0);
    }
    public void HideHint()
    {
        if (!SchoolItemSave.Locked) StoreButtons.instance.HideHint();
    }
}
