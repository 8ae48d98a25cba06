/*
 * A dialog that points at a power-up button in LevelPowerUpBar. Show sets the localized text,
 * places the panel 250 units below the button and the mask on it, and shows the arrow only after
 * the dialog's 2-second fade. Close blocks input for 0.5 s, fades the arrow out, then hides and
 * closes the dialog.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class PowerUpUnlocked : MonoBehaviour {
	public TextMeshProUGUI labelText;
	public ArrowHelp Arrow;
	public RectTransform Mask;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Show(string helpTag, LevelPowerUps powerup, float ArrowOffSetY = 0, float ArrowOffSetX = 500) {
		labelText.text = LocalizationManager.GetTermTranslation (helpTag);
		// GetPowerUp must find powerup, or this line throws.
		transform.position = new Vector3 (transform.position.x, LevelPowerUpBar.instance.GetPowerUp(powerup).transform.position.y - 250, transform.position.z);
		Arrow.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (ArrowOffSetX, ArrowOffSetY);
		Mask.transform.position = LevelPowerUpBar.instance.GetPowerUp(powerup).transform.position;
		Arrow.gameObject.SetActive(false);

		Dialogs.ShowDialog (GetComponent<Dialog> (), 2f, ShowDialogEffect.Fade, delegate {
			Arrow.Show(Arrow.transform.position, Arrow.GetComponent<ArrowHelp>().Offset, Vector3.zero);
		});
	}

	public void Close() {
		Main.main.SetBlockedUITickCount (0.5f);
		DOTween.ToAlpha (() => Arrow.GetComponent<Image>().color, x => Arrow.GetComponent<Image>().color = x, 0f, 0.5f).OnComplete (delegate {
			gameObject.SetActive (false);
			Dialogs.CloseDialog(GetComponent<Dialog>());
		});
	}

	public void OnDisable() {
		Debug.Log ("Disable");
	}
}
