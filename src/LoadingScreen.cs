/*
 * LoadLevel records the target scene in static fields, blocks UI input, clears the modals and
 * fades to black before loading the "loading" scene. In that scene, Start runs LoadScene.
 * LoadScene fades the Loading panel in, loads LevelToLoad asynchronously with activation held
 * back, animates the fill bar and halo, and ends in ExitNow, which lets the scene activate and
 * fades the black cover out.
 */
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;

public class LoadingScreen : MonoBehaviour {
	public static bool LoadingNow = false;
    public static string LevelToLoad = "mainmenu";
	public static string LastLevelLoaded = string.Empty;
	public static string NeedBackTo = string.Empty;
	private AsyncOperation async;

	public Loading Loading;

	public void Awake() {
		// Needs Loading's Awake to have run first; otherwise this picks up whatever
		// Loading.instance held before.
		Loading = global::Loading.instance;
	}

	// Use this for initialization
	void Start() {
		MasterAudio.ChangePlaylistByName ("Ambience", "Night");
		MasterAudio.FadeAllPlaylistsToVolume (1, 1f);
		Resources.UnloadUnusedAssets ();
	 	StartCoroutine (LoadScene ());
	}

	public void ExitNow(){
		Loading.FillBar.fillAmount = 0;
		Main.main.BlockedUITickCount = 0.5f;
		LoadingNow = false;
		async.allowSceneActivation = true;
		Main.main.FadeOutBlack ();

		Dialogs.CloseModals ();
		Main.main.BlockedUITickCount = 0;
		UIDisableInput.Enabled = true;
		UIDisableInput.Enabled = false;
	}

	public void OnEnable(){
		Loading.CanvasGroup.alpha = 0;
	}

	public static void LoadLevel(string _Level){
		// Loading "credits" leaves LastLevelLoaded on the previous level.
		if (_Level != "credits") {
			LoadingScreen.LastLevelLoaded = _Level;
		}
		LoadingNow = true;
		LoadingScreen.LevelToLoad = _Level;
		// Blocks input for up to 100 seconds; ExitNow zeroes the count.
		Main.main.SetBlockedUITickCount (100);
		Dialogs.Modals.Clear ();
		LoadingScreen.LevelToLoad = _Level;
		Main.main.FadeInBlack (delegate {	
			SceneManager.LoadScene ("loading");
		});
	}

	// Update is called once per frame
	public void Update() {
		
	}

	IEnumerator LoadScene(){
		Loading.Black.color = new Color (0, 0, 0, 0);
		Loading.CanvasGroup.DOFade (1, 0.5f);
		Loading.ParticleHalo.transform.localPosition = new Vector3 (-273, -17.2f, 0);
		Loading.ParticleHalo.Play ();
		Loading.ParticleHalo.gameObject.SetActive (true);

		yield return new WaitForSeconds (0.5f);
		Loading.Black.DOFade (0.5f, 0.5f);

		yield return new WaitForSeconds (0.5f);
		async = SceneManager.LoadSceneAsync (LevelToLoad);
		// Held back so the scene switches in only in ExitNow, after the fade-out.
		async.allowSceneActivation = false;

		float progress = 0f;
		// While activation is held back, async.progress stops at 0.9. This loop creeps toward it
		// by 0.01 per tick, and the next loop fills the rest on its own.
		while(progress < 0.9f){
			if(progress < async.progress) 
				progress += 0.01f;
			Loading.FillBar.fillAmount = progress;
			// Moves the halo with the fill, from x = -273 at progress 0 to 254 at progress 1.
			Loading.ParticleHalo.transform.localPosition = new Vector3 (527 * progress - 273, -17.2f, 0);

			yield return new WaitForSeconds(0.01f);
		}

		while(progress < 1f){
			progress += 0.01f;
			Loading.FillBar.fillAmount = progress;
			Loading.ParticleHalo.transform.localPosition = new Vector3 (527 * progress - 273, -17.2f, 0);
			yield return new WaitForSeconds(0.01f);
		}


		Loading.ParticleHalo.Stop ();
		Loading.ParticleHalo.transform.localPosition = new Vector3 (-273, -17.2f, 0);
		Loading.ParticleHalo.gameObject.SetActive (false);

		Loading.Black.DOFade (0, 0.5f);
		Loading.CanvasGroup.DOFade (0, 0.5f).SetDelay (0.5f);

		yield return new WaitForSeconds(1f);		

		ExitNow ();
	}
}
