/*
 * Decides when to ask the player to rate the game and opens the store page when they agree. Awake
 * loads the counters from PlayerPrefs, LogStart and LogEvent raise them, and Save checks the
 * thresholds, sets NeedShowRateScreen and writes every counter back. A coroutine started in Start
 * checks that flag once a second and shows formRate outside ignored scenes. Once DontAsk is set,
 * Save stops raising the flag but still saves the counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RateControl : MonoBehaviour
{
    #region Consts

    const string kUniRateiOSAppStoreURLFormat = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=";
    const string kUniRateiOS7AppStoreURLFormat = "itms-apps://itunes.apple.com/app/id";
    const string kUniRateAndroidMarketURLFormat = "market://details?id=";
    const string kUniRateAmazonAppstoreURLFormat = "amzn://apps/android?p=";

    #endregion

    /// <summary>
    /// Set in Awake. The static LogStart, LogEvent and RateNow reach the component through it.
    /// </summary>
    public static RateControl instance;

    //Runtime
    [Header("Runtime")]
    public int EventCount;

    /// <summary>
    /// Counts starts since the last start-triggered prompt. Save resets it to 0 when a start
    /// threshold fires.
    /// </summary>
    public int StartCount;
    public bool DontAsk;
    /// <summary>
    /// Number of start-triggered prompts so far. At 0, StartsToShowFirstTime applies; at any higher
    /// value, StartsToShowSecondTimeTime applies.
    /// </summary>
    public int ShowCount;
    public formRate formRate;
    /// <summary>
    /// Raised by Save and cleared once the form is shown, so a prompt raised in an ignored scene
    /// waits for a later scene.
    /// </summary>
    public bool NeedShowRateScreen;

    //Config
    [Header("Config")]
    public int EventsToShow = 10; //LOG' quantos são necessários a serem chamados para exibir o form

    public int StartsToShowFirstTime = 3; //Quantas vezes abriu o jogo
    public int StartsToShowSecondTimeTime = 8;
    public List<string> LevelsToIgnore = new List<string>(); //Niveis que é pra ignorar completamente
    public string iOSAppID = string.Empty;
    public string LastVersionRated = string.Empty;
    public bool UseIgnoreLevelsList = true;

    /// <summary>
    /// The major version after "iPhone OS " is parsed, for example "10.3" gives 10. The value is 0
    /// when parsing fails.
    /// </summary>
    private float iOSVersion {
        get {
            float _version = -1;
            string _clearString = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
            float.TryParse(_clearString.Split('.')[0], out _version);

            return _version;
        }
    }

    void Awake()
    {
        instance = this;
        EventCount = PlayerPrefs.GetInt("EventCount", 0);
        StartCount = PlayerPrefs.GetInt("StartCount", 0);
        DontAsk = PlayerPrefs.GetInt("DontAsk", 0) == 1;
        ShowCount = PlayerPrefs.GetInt("ShowCount", 0);
        LastVersionRated = PlayerPrefs.GetString("LastVersionRated", string.Empty);
    }

    IEnumerator CheckRateScreen()
    {
        while (true)
        {
            if (NeedShowRateScreen)
            {
                // Showing the form sets UseIgnoreLevelsList back to true, so turning the list off
                // bypasses it for a single prompt only.
                if (!LevelsToIgnore.Contains(SceneManager.GetActiveScene().name) || !UseIgnoreLevelsList)
                {
                    UseIgnoreLevelsList = true;
                    formRate.Show();
                    NeedShowRateScreen = false;
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    // Use this for initialization
    void Start ()
    {
        // The coroutine's first check runs at once, before LogStart, so a prompt raised by this
        // launch appears at the next check about a second later.
        StartCoroutine(CheckRateScreen());
        LogStart();
    }
    
    // Update is called once per frame
    void Update ()
    {
        // Editor-only shortcut that shows the form without touching the counters or DontAsk.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.R))
            formRate.Show();
    }

    internal static void LogStart()
    {
        // Unity's object test is false when no instance is set or it was destroyed, and the start
        // is then not counted.
        if (instance)
        {
            instance.StartCount++;
            instance.Save();
        }
    }

    internal static void LogEvent()
    {
        if (instance)
        {
            instance.EventCount++;
            instance.Save();
        }
    }

    /// <summary>
    /// At most one rule fires per call, checked in this order: event count, first start threshold,
    /// later start threshold. With the defaults, the third start at ShowCount 0 resets StartCount
    /// to 0, sets ShowCount to 1 and raises the flag; after that, eight more starts are needed each
    /// time.
    /// </summary>
    public void Save()
    {
        //Update system
        if (!DontAsk)
        {
            //Event system
            if (EventCount == EventsToShow)
            {
                // The event count must equal EventsToShow exactly, and firing resets only
                // EventCount.
                EventCount = 0;
                NeedShowRateScreen = true;
            }
            else if (StartCount >= StartsToShowFirstTime && ShowCount == 0)
            {
                StartCount = 0;
                ShowCount++;
                NeedShowRateScreen = true;
            }
            else if (StartCount >= StartsToShowSecondTimeTime && ShowCount > 0)
            {
                StartCount = 0;
                ShowCount++;
                NeedShowRateScreen = true;
            }
        }
        
        // These keys must match the ones Awake reads.
        PlayerPrefs.SetInt("EventCount", EventCount);
        PlayerPrefs.SetInt("StartCount", StartCount);
        PlayerPrefs.SetInt("DontAsk", DontAsk ? 1 : 0);
        PlayerPrefs.SetInt("ShowCount", ShowCount);
        PlayerPrefs.SetString("LastVersionRated", LastVersionRated);
    }

    public static void RateNow()
    {
        if (Main.main.MainConfig.Publisher == Publisher.iOSFree || Main.main.MainConfig.Publisher == Publisher.iOSFull)
        {
            // Major version 7 or higher selects the newer URL format; a lower or unparsed version
            // selects the older review-page format.
            string _globalString = (instance.iOSVersion >= 7f) ? kUniRateiOS7AppStoreURLFormat + instance.iOSAppID : kUniRateiOSAppStoreURLFormat + instance.iOSAppID;

            Debug.Log("Rate iOS - " + _globalString);
            Application.OpenURL(_globalString);
        }

        if (Main.main.MainConfig.Publisher == Publisher.GoogleAndroidFree || Main.main.MainConfig.Publisher == Publisher.GoogleAndroidFull)
        {
            Application.OpenURL(kUniRateAndroidMarketURLFormat + Application.identifier);
        }

        if (Main.main.MainConfig.Publisher == Publisher.AmazonAndroidFree || Main.main.MainConfig.Publisher == Publisher.AmazonAndroidFull)
        {
            Application.OpenURL(kUniRateAmazonAppstoreURLFormat + Application.identifier);
        }

        if (Main.main.MainConfig.Publisher == Publisher.WindowsStore)
        {
        }

        // Runs for every publisher, including one that opens no page, so no further prompts are
        // raised.
        instance.DontAsk = true;
        instance.Save();
    }

    public static void ShowMoreGames()
    {
        // A publisher without its own case opens the default web page.
        switch (Main.main.MainConfig.Publisher)
        {
            case Publisher.WindowsStore:
                Application.OpenURL("ms-windows-store://publisher/?name=Placeholder Studio");
                break;

            case Publisher.GoogleAndroidFree:
            case Publisher.GoogleAndroidFull:
                Application.OpenURL("market://search?q=pub:Placeholder Studio");
                break;

            case Publisher.AmazonAndroidFree:
            case Publisher.AmazonAndroidFull:
                Application.OpenURL(kUniRateAmazonAppstoreURLFormat + Application.identifier + "&showAll=1");
                break;

            case Publisher.iOSFree:
            case Publisher.iOSFull:
                Debug.Log("More Games iOS");

                Application.OpenURL("itms://itunes.apple.com/WebObjects/MZStore.woa/wa/viewArtist?artistId=YOUR_ARTIST_ID");
                break;
            case Publisher.MacAppStore:
                Application.OpenURL("http://appstore.com/mac/placeholderstudio");
                break;
            default:
                Application.OpenURL("http://www.placeholder-studio.example");
                break;
        }
    }
}
