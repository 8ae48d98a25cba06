/*
 * One level button on the map. In play mode, Start loads the level's saved record, shows stars for
 * completed levels below the unlocked one, picks the finished or selected sprite, and starts a
 * pulsing scale loop on the currently selected level's button; in the editor, Update renames the
 * object after its level. A click checks demo and unlock limits, moves the pulse here through the
 * shared ActiveMapLevelButton, and a second click on the already selected level calls Map.Play.
 * Hovering shows Map's info panel and shakes buttons that are not active.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MapLevel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Config")]
    public Sprite SpriteDisabled;

    public Sprite SpriteSelected;
    public Sprite SpriteFinished;

    public GameObject Star1;
    public GameObject Star2;
    public GameObject Star3;

    public Image LevelSprite;

    [Header("Info")]
    public int Level;

    [Header("Runtime")]
    public LevelInfo LevelInfo;

    public Tweener Shake;

    /// <summary>
    /// Forwards to the field on Map.instance, so all buttons share one selection that Map reads for
    /// its focus scroll; Map.Awake must already have set Map.instance.
    /// </summary>
    public static MapLevel ActiveMapLevelButton
    {
        get
        {
            return Map.instance.ActiveMapLevelButton;
        }
        set
        {
            Map.instance.ActiveMapLevelButton = value;
        }
    }

    void Start()
    {
        // Because of ExecuteInEditMode, Start also runs in the editor, so this guard keeps the
        // setup to play mode.
        if (!Application.isPlaying)
            return;

        this.LevelInfo = Main.main.player.SaveData.LevelInfo(this.Level);
        // Stars show only for a completed level strictly below the unlocked one; there the first
        // star always shows, and the other two follow LevelInfo.Stars.
        if (LevelInfo.Completed && Main.main.player.SaveData.UnlockedLevel > Level)
        {
            Star1.gameObject.SetActive(true);
            Star2.gameObject.SetActive(LevelInfo.Stars >= 2);
            Star3.gameObject.SetActive(LevelInfo.Stars >= 3);
        }
        else
        {
            Star1.gameObject.SetActive(false);
            Star2.gameObject.SetActive(false);
            Star3.gameObject.SetActive(false);
        }

        if (LevelInfo.Completed)
        {
            LevelSprite.sprite = SpriteFinished;
        }

        // Checked after the finished sprite, so the unlocked level shows the selected sprite even
        // when completed.
        if (Main.main.player.SaveData.UnlockedLevel == Level)
        {
            LevelSprite.sprite = SpriteSelected;
        }

        if (Main.main.player.SaveData.Level == Level)
        {
            ActiveMapLevelButton = this;
            transform.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        }
    }

    void Update()
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            name = "MapLevel" + Level;
        }
    }

    public void Click()
    {
        if (Main.main.MainConfig.Demo)
        {
            if (Level >= 41)
            {
                MasterAudio.PlaySound("sfx-levellocked");
                Dialogs.ShowDialog(Map.instance.formDemoEnded);
                return;
            }
        }

        if (Main.main.player.SaveData.UnlockedLevel < Level)
        {
            MasterAudio.PlaySound("sfx-levellocked");
            transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.1f).SetLoops(2, LoopType.Yoyo);
            return;
        }

        if (ActiveMapLevelButton != null)
        {
            // Stops the old button's pulse and resets its scale before the pulse moves to this
            // button.
            DOTween.Kill(ActiveMapLevelButton.transform);
            ActiveMapLevelButton.transform.localScale = Vector3.one;
        }
        ActiveMapLevelButton = this;
        // Squashes the button once, then starts the endless pulse on it.
        transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            transform.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        });

        MasterAudio.PlaySound("sfx-levelselect");
        Map.instance.labelLevel.transform.localScale = Vector3.one;
        Map.instance.labelLevel.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);

        // Compared before the assignment below, so only a click on the level that is already
        // selected starts play.
        if (Main.main.player.SaveData.Level == Level)
        {
            Map.instance.Play();
        }
        Main.main.player.SaveData.Level = Level;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Map.instance.ShowLevelInfo(LevelInfo, GetComponent<RectTransform>().anchoredPosition);

        if (ActiveMapLevelButton != this)
        {
            // Created only for buttons that are not active; OnPointerExit kills it with complete
            // set to true.
            Shake = transform.DOShakePosition(0.5f, 2, 30, 90).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Map.instance.HideLevelInfo();
        Shake.Kill(true);
    }
}
