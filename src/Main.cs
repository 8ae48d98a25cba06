/*
 * A persistent singleton that holds game-wide state: configuration, save data, the active player,
 * UI input blocking and screen mode. Awake keeps the first instance across scene loads and
 * destroys any later copy. Start takes a resolution and loads the configuration and prefabs.
 * FixedUpdate counts down the input block and keeps the MasterAudio volumes in line with SaveData.
 * Update sends Escape and Return to the topmost modal or to ReturnEscapeEvent, and applies pending
 * resolution changes. FadeInBlack and FadeOutBlack tween the BlackFront overlay that LoadingScreen
 * uses around scene changes.
 */
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;

public class Main : MonoBehaviour {
    public static string Version = "1.1.8";
    public static string VersionDate = "Jul-25-2017";
    public static Main main;

    [Header("Editor")]
    public Dialog formOptions;
    public Dialog formQuitGame;
    public Dialog formExtras;
    public Dialog formGameMode;
    public Dialog formDifficulty;
    public MainConfig MainConfig;
	public MyIAPManager MyIAPManager;
	public const int ScorePorToken = 10;
	public Image BlackFront;

    [Header("Runtime")]
    public GameCursor GameCursor;
    public bool GameStarted = false;
    public bool LoadingFinished = false;
    public bool NeedChangeResolution = false;
    public Vector2 RunningResolution;
    public float RunningTime = 0;
    /// <summary>
    /// Seconds left of the UI input block. FixedUpdate counts it down, and SetBlockedUITickCount
    /// only ever raises it.
    /// </summary>
    public float BlockedUITickCount;

    [Header("SaveData")]
    public SaveData SaveData;

    public Player player {
        get {
            // The index must lie within playerList; the default of -1 means no player and yields
            // null.
            if (SaveData.ActivePlayerIndex >= 0 && SaveData.ActivePlayerIndex <= SaveData.playerList.Count - 1) {
                return SaveData.playerList[SaveData.ActivePlayerIndex];
            }

            return null;
        }
    }

    void Awake() {
        Application.targetFrameRate = 60;
        Application.runInBackground = false;
        // Reserves room for 350 tweens and 50 sequences.
        DOTween.SetTweensCapacity(350, 50);

        if (main == null) {
            UnityEngine.Debug.Log("Starting Main...");
            main = this;
            DontDestroyOnLoad(gameObject);

            if (MyIAPManager == null) {
                MyIAPManager = new MyIAPManager();
            }
        } else {
            Destroy(gameObject);
        }
    }

    void Start() {
        // Uses the last entry of Screen.resolutions as the full-screen size; windowed mode takes
        // 80% of it.
        RunningResolution = new Vector2(Screen.resolutions[Screen.resolutions.Length - 1].width,Screen.resolutions[Screen.resolutions.Length - 1].height);
        UnityEngine.Debug.Log("Start Game... Resolution " + RunningResolution);
        StartGame();
        FinishLoading();
    }

    public void StartGame() {
        if (!GameStarted) {
            GameStarted = true;
            Load();
        }
    }

    public void Load() {
        MainConfig.Load();
    }

	void FixedUpdate() {
        RunningTime += Time.fixedDeltaTime;
        // Counts down in fixed steps and re-enables input once the count reaches zero, for example
        // 0.5 s after SetBlockedUITickCount(0.5) is called from zero.
        BlockedUITickCount -= Time.fixedDeltaTime;
        UIDisableInput.Enabled = BlockedUITickCount <= 0;

        // Saved volumes go into MasterAudio only once it has warmed up and exists, and only when
        // they differ.
        if (!MasterAudio.IsWarming && MasterAudio.SafeInstance != null) {
            if (SaveData.SfxVolume != MasterAudio.MasterVolumeLevel) {
                MasterAudio.MasterVolumeLevel = SaveData.SfxVolume;
            }

            if (SaveData.MusicVolume != MasterAudio.PlaylistMasterVolume) {
                MasterAudio.PlaylistMasterVolume = SaveData.MusicVolume;
            }
        }
	}

    public void SetBlockedUITickCount(float f) {
        // Only raises the block: with 100 s left, a call with 0.5 keeps 100.
        if (f > BlockedUITickCount) {
            BlockedUITickCount = f;
        }

        // UIDisableInput.Enabled passes through the opposite value first, then ends false for a
        // positive argument and true otherwise.
        if (f > 0) {
            UIDisableInput.Enabled = true;
            UIDisableInput.Enabled = false;
        } else {
            UIDisableInput.Enabled = false;
            UIDisableInput.Enabled = true;
        }
    }

    void OnApplicationFocus(bool focusStatus) {
        // Saves whenever the window loses focus.
        if (!focusStatus) {
            Save();
        }
    }

    void Update() {
        // A flag raised by SetFullScreen is applied on the next Update.
        if (NeedChangeResolution) {
            NeedChangeResolution = false;
            ChangeGameResolution();
        }

        if (player != null) {
            player.Update();
        }
        
        //ESC
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // Escape clicks the topmost modal's EscapeButton only if the button exists, is
            // interactable and has persistent listeners; otherwise it sets
            // ReturnEscapeEvent.EscapePressed.
            if (Dialogs.Modals.Count > 0 && Dialogs.Modals[Dialogs.Modals.Count - 1].EscapeButton != null && Dialogs.Modals[Dialogs.Modals.Count - 1].EscapeButton.interactable && Dialogs.Modals[Dialogs.Modals.Count - 1].EscapeButton.onClick.GetPersistentEventCount() > 0) {
                Dialogs.Modals[Dialogs.Modals.Count - 1].EscapeButton.onClick.Invoke();
            }else{
                ReturnEscapeEvent.EscapePressed = true;
            }
        }
        //ENTER
        if (Input.GetKeyDown(KeyCode.Return)) {
            // Return follows the same rule with the topmost modal's OkButton and
            // ReturnEscapeEvent.OkPressed.
            if (Dialogs.Modals.Count > 0 && Dialogs.Modals[Dialogs.Modals.Count - 1].OkButton != null && Dialogs.Modals[Dialogs.Modals.Count - 1].OkButton.interactable & Dialogs.Modals[Dialogs.Modals.Count - 1].OkButton.onClick.GetPersistentEventCount() > 0) {
                Dialogs.Modals[Dialogs.Modals.Count - 1].OkButton.onClick.Invoke();
            }else{
                ReturnEscapeEvent.OkPressed = true;
            }
        }

		// In cheat mode, F1 unlocks every school item of the active player. Read here, as a key
		// press lasts one frame and a frame may run no fixed step.
		if(Main.main.MainConfig.CheatMode && player != null){
			if (Input.GetKeyDown (KeyCode.F1)) {
				foreach(SchoolItemSave item in Main.main.player.SaveData.SchoolItems){
					item.Locked = false;
				}
			}
		}
    }

    public void SetSFXVolume(float value) {
        SaveData.SfxVolume = value;
    }

    public void SetMusicVolume(float value) {
        SaveData.MusicVolume = value;
    }

    public void ChangeFirstCursor() {
        SetCustomCursor(SaveData.CustomCursor);
    }

    /// <summary>
    /// Shows either the GameCursor object or the system cursor, never both, and stores the choice.
    /// </summary>
    public void SetCustomCursor(bool customCursor) {
        if (customCursor) {
            GameCursor.gameObject.SetActive(true);
            Cursor.visible = false;
        } else {
            GameCursor.gameObject.SetActive(false);
            Cursor.visible = true;
        }

        SaveData.CustomCursor = customCursor;
    }

    public void FinishLoading() {
        UnityEngine.Debug.Log("Finishing Loading...");
        LoadingFinished = true;
        MainConfig.LoadPrefabs();
    }

    public void Save() {
        MainConfig.SaveGame();
    }

    public void SetFullScreen(bool _fullScreen) {
        SaveData.FullScreen = _fullScreen;
        Screen.fullScreen = _fullScreen;
        NeedChangeResolution = true;
        // On macOS, once loading has finished, the resolution is reapplied again at about 0.2, 0.7
        // and 1.7 s, on top of the Update pass.
        if (Application.platform == RuntimePlatform.OSXPlayer && LoadingFinished) {
            StartCoroutine(ChangeResolutionMac(_fullScreen));
        }
    }

    public IEnumerator ChangeResolutionMac(bool _fullscreen) {
        yield return new WaitForSeconds(0.2f);
        ChangeGameResolution();
        yield return new WaitForSeconds(0.5f);
        ChangeGameResolution();
        yield return new WaitForSeconds(1f);
        ChangeGameResolution();
        // Ends by forcing windowed mode again when the saved setting is windowed.
        if (!main.SaveData.FullScreen) {
            Screen.fullScreen = false;
        }
    }

    private void ChangeGameResolution() {
        if (!main.SaveData.FullScreen) {
            // Windowed mode uses 80% of RunningResolution, so 1920x1080 gives 1536x864.
            Screen.SetResolution((int)(RunningResolution.x * 0.8f), (int)(RunningResolution.y * 0.8f), false);
            UnityEngine.Debug.Log(string.Format("Windowed Mode - {0}x{1}", (int)(RunningResolution.x * 0.8f), (int)(RunningResolution.y * 0.8f)));
        } else {
            // Full screen is set only when the current resolution differs from RunningResolution.
            if (Screen.currentResolution.width != RunningResolution.x || Screen.currentResolution.height != RunningResolution.y) {
                Screen.SetResolution((int)RunningResolution.x, (int)RunningResolution.y, true);
            }
            UnityEngine.Debug.Log(string.Format("Full Screen - {0}x{1}", (int)RunningResolution.x, (int)RunningResolution.y));
        }
    }

    /// <summary>
    /// Brings BlackFront to the front, tweens its alpha from 0 to _Alpha over 0.5 s, then calls
    /// _OnComplete; the overlay stays active afterwards.
    /// </summary>
    public void FadeInBlack(System.Action _OnComplete = null, float _Alpha = 1) {
        BlackFront.rectTransform.SetAsLastSibling();
        BlackFront.color = new Color(1, 1, 1, 0);
        BlackFront.gameObject.SetActive(true);
                DOTween.ToAlpha(() => BlackFront.color, x => BlackFront.color = x, _Alpha, 0.5f).SetEase(Ease.OutSine).OnComplete(delegate {
			if(_OnComplete != null){
				_OnComplete();
			}
		});
		// Moves the build-version panel after the overlay so it stays drawn above it.
		MainConfig.BuildVersion.transform.parent.SetAsLastSibling();
	}

	/// <summary>
	/// Starts from full alpha, fades over 0.3 s, then deactivates the overlay before calling the
	/// callback.
	/// </summary>
	public void FadeOutBlack(System.Action _OnComplete = null) {
		BlackFront.rectTransform.SetAsLastSibling();
		BlackFront.color = new Color(1, 1, 1, 1);
        DOTween.ToAlpha(() => BlackFront.color, x => BlackFront.color = x, 0, 0.3f).SetEase(Ease.InSine).OnComplete(delegate {
			BlackFront.gameObject.SetActive(false);
			if(_OnComplete != null){
				_OnComplete();
			}
		});
		MainConfig.BuildVersion.transform.parent.SetAsLastSibling();
	}

    void OnApplicationQuit() {
        UnityEngine.Debug.Log("Application ending after " + Time.time + " seconds");
        // Outside the editor, the process is killed after logging.
        if (!Application.isEditor) {
			Process.GetCurrentProcess().Kill();
        }
    }

	public IEnumerator ResetEventSystem(float Delay){
		yield return new WaitForSeconds (Delay);
		EventSystem es = EventSystem.current;

		// Disables and re-enables the current EventSystem after Delay seconds; EventSystem.current
		// must be non-null by then.
		es.enabled = false;
		es.enabled = true;
	}
}
