/*
 * Holds the loading panel's widgets for LoadingScreen. Each frame it sets the _TintColor alpha of
 * both particle materials to the panel's CanvasGroup.alpha, so the particles fade along with the
 * panel.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;

public class Loading : MonoBehaviour {
	public TextMeshProUGUI label;
	public string LoadingText;
	public Image FillBar;
	public CanvasGroup CanvasGroup;
	public Image Black;
	public Renderer ParticleSystemRenderer;
	public ParticleSystem ParticleHalo;
	public Renderer ParticleHaloRenderer;

	public static Loading instance;

	void Awake() {
		instance = this;
		// Alpha starts at 0 so the particles stay hidden until the first Update.
		ParticleSystemRenderer.material.SetColor ("_TintColor", new Color (0.5f, 0.5f, 0.5f, 0f));
		ParticleHaloRenderer.material.SetColor ("_TintColor", new Color (1f, 1f, 1f, 0f));
	}

	// Use this for initialization
	void Start () {
		CanvasGroup.alpha = 0;
		LoadingText = LocalizationManager.GetTermTranslation ("loading");
		// Adds an ellipsis only when the translated term lacks one.
		label.text = (LoadingText.Contains ("...")) ? LoadingText : LoadingText + "...";
		Main.main.GameCursor.transform.SetAsLastSibling();
	}
	
	// Update is called once per frame
	void Update () {

		ParticleSystemRenderer.material.SetColor ("_TintColor", new Color (0.5f, 0.5f, 0.5f, CanvasGroup.alpha));
		ParticleHaloRenderer.material.SetColor ("_TintColor", new Color (1f, 1f, 1f, CanvasGroup.alpha));
	}
}
