/*
 * Loads a JSON list of promoted games and builds one avatar per game offered for the configured
 * publisher. Start picks the list that was downloaded to persistent data if the update flag is set
 * and the file exists, else the bundled streaming-assets list, else returns to the main menu.
 * LoadGames fills Games, then CreateGameListAvatars shuffles it and creates avatars. Left, Right
 * and the avatars themselves move CurrentAvatarPos, and ShowAvatarsBanner shows that game's banner
 * and buttons.
 */
using DarkTonic.MasterAudio;
using d4160;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
[Serializable]
public class cross_game_platform
{
    public Publisher GamePlatform = Publisher.GoogleAndroidFree;
    public string Link = "http://www.placeholder-studio.example";
    public bool Free = true;

    public cross_game_platform()
    {
    }
}

[Serializable]
public class cross_game
{
    public string DefaultLink = "http://www.placeholder-studio.example";

    public string AvatarImageName;
    public string BannerImageName;
    public int DiscountPorcentage;
    public string Name;
    public bool New;

    public List<cross_game_platform> Platforms = new List<cross_game_platform>();

    public cross_game (string _name, string _avatarimagename, bool _new, int _discountporcentage)
    {
        Name = _name;
        AvatarImageName = _avatarimagename;
        New = _new;
        DiscountPorcentage = _discountporcentage;

        //Init
        Platforms.Add(new cross_game_platform());
    }

    /// <summary>
    /// Returns true if any platform entry matches the given publisher.
    /// </summary>
    public bool HavePlatform(Publisher _platform)
    {
        foreach (var item in Platforms)
        {
            if (item.GamePlatform == _platform)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first entry that matches the configured publisher wins; with no match, DefaultLink is
    /// returned.
    /// </summary>
    public string GetLink()
    {
        foreach (var item in Platforms)
        {
            if (item.GamePlatform == Main.main.MainConfig.Publisher)
            {
                return item.Link;
            }
        }
        return DefaultLink;
    }

    /// <summary>
    /// A game with no entry for the configured publisher counts as free.
    /// </summary>
    public bool IsFree()
    {
        foreach (var item in Platforms)
        {
            if (item.GamePlatform == Main.main.MainConfig.Publisher)
            {
                return item.Free;
            }
        }
        return true;
    }
}

[Serializable]
public class cross_games
{
    public List < cross_game > Games = new List<cross_game>();

    public cross_games ()
    {
    }

    public void Add (cross_game _game)
    {
        Games.Add(_game);
    }
}

public class crosspromotion_games : MonoBehaviour
{
    public static crosspromotion_games instance;

    public string CurrentGameName;
    public Image Banner;
    public RectTransform btMoreInfo;
    public RectTransform btPlayFree;
    public RectTransform btPlayNow;

    public Transform GamesArea;

    /// <summary>
    /// True when the list came from streaming assets rather than from the downloaded update.
    /// </summary>
    public bool CrossFromGameNotInternet = false;
    public bool IsRunningOnMobile = false;

    /// <summary>
    /// Directory of the games list; the avatars read their images from its iconsbanners subfolder.
    /// </summary>
    public string Folder;

    //Initialized
    [Header("Runtime")]
    public List<crosspromotion_avatar> Avatars = new List<crosspromotion_avatar>();

    public cross_games Games = new cross_games();
    /// <summary>
    /// Stays -1 until the first banner loads and an avatar calls OpenGameLink.
    /// </summary>
    public int CurrentAvatarPos = -1;
    
    public crosspromotion_avatar CurrentAvatar;
    
    public void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        var localStreamGames = Path.Combine(Application.streamingAssetsPath, "crosspromotion/") + "games.txt";
        var persistentDataGames = Path.Combine(Application.persistentDataPath, "crosspromotion/games.txt");

        //Se fez o update do cross no mobile
        if (PlayerPrefs.GetInt("CrossUpdated", 0) == 1 && File.Exists(persistentDataGames))
        {
            Folder = Path.GetDirectoryName(persistentDataGames);

            CrossFromGameNotInternet = false;
            StartCoroutine(LoadGames(persistentDataGames));
        }
        //Caso contrario, carrega lista do jogo
        else if (File.Exists(localStreamGames) || localStreamGames.Contains("://") || localStreamGames.Contains("jar:"))
        {
            IsRunningOnMobile = localStreamGames.Contains("://") || localStreamGames.Contains("jar:");
            CrossFromGameNotInternet = true;

            Folder = Path.GetDirectoryName(localStreamGames);

            StartCoroutine(LoadGames(localStreamGames));
        }
        else
        {
            LoadingScreen.LoadLevel("mainmenu");
        }
    }

    public void FadeInBanner()
    {
        // Starts fully transparent and fades to opaque over one second.
        Banner.color = new Color(1f, 1f, 1f, 0f);
        Banner.DOFade(1f, 1f);
    }

    IEnumerator LoadGames(string gamesList)
    {
        // URL-style paths are read with WWW; plain file paths are read directly.
        if (gamesList.Contains("://") || gamesList.Contains("jar:"))
        {
            WWW www = new WWW ( gamesList );

            yield return www;
            
            string _loadData = www.text;
            JsonUtility.FromJsonOverwrite(_loadData, Games);
        }
        else
        {
            string _loadData = File.ReadAllText(gamesList);
            JsonUtility.FromJsonOverwrite(_loadData, Games);
        }

        CreateGameListAvatars();
    }

    void CreateGameListAvatars()
    {
        var _totalAdded = 0;
        // Reseeds UnityEngine.Random from the current millisecond, a value from 0 to 999.
        UnityEngine.Random.seed = System.DateTime.Now.Millisecond;
        GameUtils.Shuffle(Games.Games);

        // Going backwards while inserting at index 0 leaves Avatars in shuffled-list order, while
        // the children are added to GamesArea in reverse order.
        for (int i = Games.Games.Count - 1; i >= 0; i--)
        {
            var _item = Games.Games[i];

            if (_item.HavePlatform(Main.main.MainConfig.Publisher))
            {
                 var _avatar = Instantiate(Resources.Load<GameObject>("Avatar")).GetComponent<crosspromotion_avatar>();
                _avatar.name = _item.Name;
                _avatar.Game = _item;
                _avatar.transform.SetParent(GamesArea);
                _avatar.Configure();

                Avatars.Insert(0, _avatar);

                _totalAdded ++;
            }

            // The width is 180 per avatar with a floor of 946: three avatars give 946, seven give
            // 1260.
            GamesArea.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Max(946, _totalAdded * 180), GamesArea.GetComponent<RectTransform>().sizeDelta.y);
        }
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    public void Left ()
    {
        CurrentAvatarPos--;

        // Wraps from the first avatar to the last. With no avatars, the position becomes -1 and
        // ShowAvatarsBanner returns early.
        if (CurrentAvatarPos < 0)
            CurrentAvatarPos = Avatars.Count - 1;

        ShowAvatarsBanner();
    }

    public void Right ()
    {
        CurrentAvatarPos++;

        if (CurrentAvatarPos > Avatars.Count - 1)
            CurrentAvatarPos = 0;

        ShowAvatarsBanner();
    }

    public void ShowAvatarsBanner()
    {
        if (Avatars.Count > 0)
        {
            CurrentAvatar = Avatars[CurrentAvatarPos];
            Banner.sprite = CurrentAvatar.BannerSprite;
        }
        else
        {
            // With no game for this publisher there is no avatar to show buttons for.
            return;
        }

        // Exactly one button shows: Play Now for this game itself, Play Free for a free game,
        // otherwise More Info.
        btPlayFree.gameObject.SetActive(!SameName() && CurrentAvatar.Game.IsFree());
        btMoreInfo.gameObject.SetActive(!SameName() && !CurrentAvatar.Game.IsFree());
        btPlayNow.gameObject.SetActive(SameName());
    }
    public bool SameName ()
    {
        // Also matches a product name whose " -" is written as ":", so "A - B" matches a game
        // named "A: B".
        return CurrentAvatar.Game.Name == Application.productName || CurrentAvatar.Game.Name == Application.productName.Replace(" -", ":");
    }

    public void PlayItFree ()
    {
        // Opens the link for the configured publisher, or the game's DefaultLink when it has none.
        Application.OpenURL(CurrentAvatar.Game.GetLink());
    }
}
