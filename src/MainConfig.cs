/*
 * Holds the game's startup settings and carries out the save-file and localization steps around
 * them. Awake runs its setup once per process, guarded by a static flag: it creates the save
 * folder under the user's application-data directory, builds the version text and sends a start
 * analytics event. Load reads save.dat as BSON into Main.main.SaveData and applies the screen and
 * volume settings. It then picks a language, trying an external translation file before the
 * inspector-chosen or system language. SaveGame writes the same object back as BSON, and Update
 * handles the debug keys, the FPS readout and the keyboard shortcuts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using I2.Loc;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

/// <summary>
/// Inspector language choice: AutoDetect keeps the saved or system language, while every other
/// value forces that language in ConfiguraGameLanguage and selects a file in
/// CheckExternalTranslation.
/// </summary>
public enum GameLanguage
{
    AutoDetect,
    English,
    French,
    German,
    Portuguese,
    Spanish,
    Italian,
    Dutch,
    Polish,
    Czech,
    Russian,
    Japanese
}

public class MainConfig : MonoBehaviour
{
    [Header("Editor")]
    public TextMeshProUGUI BuildVersion;

    public TextMeshProUGUI BuildFPS;

    public Canvas Canvas;
    public Canvas CanvasFront;
    public Canvas CanvasLoading;
    public Canvas CanvasCursor;

    [Header("Config")]
    public Publisher Publisher;

    public GameLanguage GameLanguage;

    /// <summary>
    /// Copied into SaveData.UnlockedGame only when no save file exists, so an existing save keeps
    /// its own unlocked state.
    /// </summary>
    public bool FullGame = true;
    /// <summary>
    /// Enables the F4, F5 and G keys in Update; Awake forces it on in debug builds.
    /// </summary>
    public bool CheatMode;
    /// <summary>
    /// When set, Load replaces localization with a file from StreamingAssets and skips
    /// ConfiguraGameLanguage.
    /// </summary>
    public bool ExternalTranslation;

    [Header("Extra Config")]
    public bool LevelEditor;

    public bool LogLevelsInfo;
    public bool UseAchievements;

    public bool Demo;

    public bool ShowBuildVersion;
    public float TimeToCheckAchievements;

    [Header("RunTime")]
    public String SaveFolder = String.Empty;

    public String BuildVersionText = String.Empty;

    /// <summary>
    /// Static, so it outlives scene loads: any MainConfig awakened later skips the setup block in
    /// Awake.
    /// </summary>
    public static bool MainConfigStarted = false;

    /// <summary>
    /// Smoothed frame time in seconds, updated every frame and read by the FPS readout.
    /// </summary>
    private float deltaTime;

    private void Awake()
    {
        if (!MainConfigStarted)
        {
            SaveFolder = GetSaveFolder();
            Debug.Log("Save Folder : " + SaveFolder);
            // Created up front so that later writes of save.dat into the folder have a directory
            // to go to.
            if (!Directory.Exists(SaveFolder))
            {
                Directory.CreateDirectory(SaveFolder);
            }

            // Backslashes become forward slashes only in the displayed text; SaveFolder itself
            // keeps the platform path.
            BuildVersionText = "Save Folder : " + SaveFolder.Replace("\\", "/") + "\n";
            BuildVersionText += string.Format("Build {0} {1} - Publisher: {2}", Main.Version, Main.VersionDate,
                Publisher);
            BuildVersion.transform.parent.gameObject.SetActive(ShowBuildVersion);
            BuildVersion.text = BuildVersionText;
            Debug.Log(BuildVersionText);

            if (Debug.isDebugBuild)
            {
                CheatMode = true;
            }

            Analytics.CustomEvent("Game Started", new Dictionary<string, object>
            {
                {"Publisher", Publisher.ToString()}
            });

            MainConfigStarted = true;
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
        // Exponential moving average with factor 0.1: from 0.020 s, a 0.030 s frame moves it to
        // 0.020 + 0.1 × 0.010 = 0.021 s, which damps flicker in the readout.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        if (CheatMode)
        {
            if (Input.GetKeyDown(KeyCode.F5))
            {
                // Switches between normal and 5x speed; from any other scale, including the 0.1
                // set by F4, it returns to 1.
                Time.timeScale = Time.timeScale == 1 ? 5 : 1;
            }

            if (Input.GetKeyDown(KeyCode.F4))
            {
                Time.timeScale = Time.timeScale == 1 ? 0.1f : 1;
            }

            if (Input.GetKeyDown(KeyCode.G))
            {
                // Adds to the active player's save data, so Main.main.player must be set when the
                // key is pressed.
                Main.main.player.SaveData.Gold += 1000;
            }
        }

        if (ShowBuildVersion)
        {
            float msec = deltaTime * 1000.0f;
            // With a smoothed 0.021 s this gives 21.0 ms and about 47.6 fps, shown as "21.0 ms (48
            // fps)".
            float fps = 1.0f / deltaTime;
            BuildFPS.text = string.Format(" {0:0.0} ms ({1:0.} fps)", msec, fps);
        }

        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.V) || Input.GetKeyDown(KeyCode.B))
            {
                // The panel and the flag are flipped together so the FPS update runs only while
                // the panel is visible.
                BuildVersion.transform.parent.gameObject.SetActive(!BuildVersion.transform.parent.gameObject.activeSelf);
                ShowBuildVersion = !ShowBuildVersion;
            }
        }

        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.S))
        {
            // Hands the folder path to OpenURL so the platform opens the save folder.
            Application.OpenURL(SaveFolder);
        }
    }

    /// <summary>
    /// Returns true once the external file has been imported and applied, and false when
    /// ExternalTranslation is off, so that Load falls back to ConfiguraGameLanguage.
    /// </summary>
    public bool CheckExternalTranslation()
    {
        Debug.Log(LocalizationManager.CurrentLanguage);

        if (ExternalTranslation)
        {
            var csv = string.Empty;

            switch (GameLanguage)
            {
                case GameLanguage.AutoDetect:
                    // AutoDetect reads the generic lang.csv instead of choosing a file by system
                    // language; only the Japanese case also records its language name in the save
                    // data.
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/lang.csv", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.English:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/en.txt", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.French:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/fr.txt", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.German:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/de.txt", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.Portuguese:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/br.txt", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.Spanish:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/es.txt", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.Italian:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/it.txt", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.Dutch:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/nl.txt", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.Polish:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/pl.csv", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.Czech:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/cz.csv", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.Russian:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/ru.csv", System.Text.Encoding.UTF8);
                    break;
                case GameLanguage.Japanese:
                    csv = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/ja.txt",
                        System.Text.Encoding.UTF8);
                    Main.main.SaveData.GameLanguage = "Japanese";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Parses the file as tab-separated and replaces the first localization source's data
            // with the imported rows.
            LocalizationManager.Sources[0].Import_CSV(string.Empty, csv, eSpreadsheetUpdateMode.Replace, '\t');

            // Selects the language at index 1 of the source rather than by name, so the imported
            // file must define at least two languages; LocalizeAll then refreshes the localized
            // components.
            LocalizationManager.CurrentLanguage = LocalizationManager.Sources[0].mLanguages[1].Name;
            LocalizationManager.LocalizeAll();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Settles the language name kept in the save. An empty value is first seeded from the OS
    /// language, any explicit GameLanguage then overrides it, and AutoDetect keeps what was saved
    /// or seeded. For example, AutoDetect with an empty save on a French system ends with French.
    /// </summary>
    public void ConfiguraGameLanguage()
    {
        if (Main.main.SaveData.GameLanguage == string.Empty)
        {
            Main.main.SaveData.GameLanguage = Application.systemLanguage.ToString();
        }

        switch (GameLanguage)
        {
            case GameLanguage.AutoDetect:
                break;
            case GameLanguage.English:
                Main.main.SaveData.GameLanguage = "English";
                break;
            case GameLanguage.French:
                Main.main.SaveData.GameLanguage = "French";
                break;
            case GameLanguage.German:
                Main.main.SaveData.GameLanguage = "German";
                break;
            case GameLanguage.Portuguese:
                Main.main.SaveData.GameLanguage = "Portuguese";
                break;
            case GameLanguage.Spanish:
                Main.main.SaveData.GameLanguage = "Spanish";
                break;
            case GameLanguage.Italian:
                Main.main.SaveData.GameLanguage = "Italian";
                break;
            case GameLanguage.Dutch:
                Main.main.SaveData.GameLanguage = "Dutch";
                break;
            case GameLanguage.Polish:
                Main.main.SaveData.GameLanguage = "Polish";
                break;
            case GameLanguage.Czech:
                Main.main.SaveData.GameLanguage = "Czech";
                break;
            case GameLanguage.Russian:
                Main.main.SaveData.GameLanguage = "Russian";
                break;
            case GameLanguage.Japanese:
                Main.main.SaveData.GameLanguage = "Japanese";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        LocalizationManager.CurrentLanguage = Main.main.SaveData.GameLanguage;
        // Reading the value back stores whatever name the localization manager reports after the
        // assignment, keeping the save in line with the active language.
        Main.main.SaveData.GameLanguage = LocalizationManager.CurrentLanguage;
    }

    /// <summary>
    /// Creates the shared dialogs and the game cursor from Resources, parents them under the
    /// canvases and leaves the dialogs hidden until shown. It reads SaveData.CustomCursor, so the
    /// save data should be loaded first.
    /// </summary>
    public void LoadPrefabs()
    {
        Debug.Log("Starting Form Options...");
        Main.main.formOptions = Instantiate(Resources.Load("Prefabs/formOptions")).GetComponent<Dialog>();
        Main.main.formOptions.transform.SetParent(Canvas.transform);
        // Only the options dialog is re-centred on its canvas; the other dialogs keep the position
        // they have after parenting.
        Main.main.formOptions.transform.localPosition = Vector3.zero;
        Main.main.formOptions.gameObject.SetActive(false);

        Debug.Log("Starting Form Quit Game...");
        Main.main.formQuitGame = Instantiate(Resources.Load("Prefabs/formQuitGame")).GetComponent<Dialog>();
        Main.main.formQuitGame.transform.SetParent(Canvas.transform);
        Main.main.formQuitGame.gameObject.SetActive(false);

        Debug.Log("Starting FormGameMode...");
        Main.main.formGameMode = Instantiate(Resources.Load("Prefabs/formGameMode")).GetComponent<Dialog>();
        Main.main.formGameMode.transform.SetParent(Canvas.transform);
        Main.main.formGameMode.gameObject.SetActive(false);

        Debug.Log("Starting formDifficulty...");
        Main.main.formDifficulty = Instantiate(Resources.Load("Prefabs/formDifficulty")).GetComponent<Dialog>();
        Main.main.formDifficulty.transform.SetParent(Canvas.transform);
        Main.main.formDifficulty.gameObject.SetActive(false);

        Debug.Log("Starting Form Extras");
        Main.main.formExtras = Instantiate(Resources.Load("Prefabs/formExtras")).GetComponent<Dialog>();
        Main.main.formExtras.transform.SetParent(Canvas.transform);
        Main.main.formExtras.gameObject.SetActive(false);

        Debug.Log("Starting Game Cursor...");
        Main.main.GameCursor = Instantiate(Resources.Load("Prefabs/Cursor")).GetComponent<GameCursor>();
        Main.main.GameCursor.transform.SetParent(CanvasCursor.transform);
        Main.main.GameCursor.transform.position = Vector3.zero;
        Main.main.SetCustomCursor(Main.main.SaveData.CustomCursor);
        // The last sibling draws after the other children of the cursor canvas, keeping the cursor
        // on top.
        Main.main.GameCursor.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Rebuilds SaveData from save.dat when the file is present, otherwise sets first-run defaults;
    /// both paths end by choosing the language.
    /// </summary>
    public void Load()
    {
        Debug.Log("Load Game");

        Debug.Log("Persistet Data Path = " + SaveFolder);

        if (File.Exists(Path.Combine(SaveFolder, "save.dat")))
        {
            // Populate fills a fresh instance, so fields absent from the file keep the defaults of
            // a new SaveData.
            Main.main.SaveData = new SaveData();
            var saveData = File.ReadAllBytes(Path.Combine(Main.main.MainConfig.SaveFolder, "save.dat"));
            using (MemoryStream ms = new MemoryStream(saveData))
            {
                JsonSerializer serializer = new JsonSerializer();
                BsonReader read = new BsonReader(ms);
                serializer.Populate(read, Main.main.SaveData);
            }

            // Full screen is not applied for the Windows Store publisher, on either the load or
            // the first-run path.
            if (Main.main.MainConfig.Publisher != Publisher.WindowsStore)
            {
                Main.main.SetFullScreen(Main.main.SaveData.FullScreen);
            }

            Main.main.SetMusicVolume(Main.main.SaveData.MusicVolume);
            Main.main.SetSFXVolume(Main.main.SaveData.SfxVolume);
        }
        else
        {
            if (Main.main.MainConfig.Publisher != Publisher.WindowsStore)
            {
                Main.main.SetFullScreen(true);
            }

            // An empty language makes ConfiguraGameLanguage seed the save from the system language
            // when GameLanguage is AutoDetect.
            Main.main.SaveData.GameLanguage = String.Empty;
            LocalizationManager.CurrentLanguage = Main.main.SaveData.GameLanguage;
            StartUnlockedInfo();
            Debug.Log("No Previous Game Found...");
        }

        // The external translation takes precedence; the normal language setup runs only when the
        // external file was not applied.
        if (!CheckExternalTranslation())
        {
            ConfiguraGameLanguage();
        }
    }

    /// <summary>
    /// Writes nothing while the player list is empty. Otherwise it replaces save.dat with the BSON
    /// form of SaveData and logs the time taken.
    /// </summary>
    public void SaveGame()
    {
        if (Main.main.SaveData.playerList.Count > 0)
        {
            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();

            String saveData = Path.Combine(SaveFolder, "save.dat");

            JsonSerializerSettings settings = new JsonSerializerSettings();
            // Custom converters handle the Unity Vector2 and Vector3 values in the save data.
            settings.Converters = new JsonConverter[] {new Vector2Converter(), new Vector3Converter()};

            using (FileStream fs = new FileStream(saveData, FileMode.Create))
            {
                JsonSerializer serializer = JsonSerializer.Create(settings);

                using (BsonWriter writer = new BsonWriter(fs))
                {
                    serializer.Serialize(writer, Main.main.SaveData);
                }
            }

            watch.Stop();

            Debug.Log("Time taken Save Dat: " + watch.Elapsed);
        }
    }

    public void BuyNow()
    {
        LoadingScreen.LoadLevel("paywall");
    }

    /// <summary>
    /// Within Load this runs only on first run, when no save file exists.
    /// </summary>
    internal void StartUnlockedInfo()
    {
        Main.main.SaveData.UnlockedGame = FullGame;
    }

    /// <summary>
    /// Builds the path under the roaming application-data directory; the relative part uses
    /// backslashes and ends with a separator.
    /// </summary>
    public string GetSaveFolder()
    {
        string appSupportPath = Environment
            .GetFolderPath(Environment.SpecialFolder.ApplicationData);
        return Path.Combine(appSupportPath,@"Sample Studio\Secrets of Magic 3 - Happy Halloween\");
    }
}
