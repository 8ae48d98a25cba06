/*
 * Shows the logo splash: the logo fades in after half a second, starts fading out at four seconds,
 * then loads mainmenu. A click before the fade-out begins skips ahead to it, and Saindo blocks a
 * second skip.
 */
using UnityEngine;
using DG.Tweening;

public class Splash : MonoBehaviour
{
    public SpriteRenderer Logo;

    public bool Saindo = false;

	private void Start ()
    {
        Logo.color = new Color(1, 1, 1, 0);
        Logo.DOColor(new Color(1, 1, 1, 1), 1).SetDelay(.5f);
        Logo.DOColor(new Color(1, 1, 1, 0), 1).SetDelay(4f).OnComplete(() => {
            LoadingScreen.LoadLevel("mainmenu");
        }).OnStart(() => {
            Saindo = true;
        });
    }

    private void Update()
    {
        if(Input.GetMouseButtonDown(0) && !Saindo)
        {
            // Kills the pending tweens on Logo so the scheduled fade-out cannot also load the
            // menu.
            DOTween.Kill(Logo);

            Logo.DOColor(new Color(1, 1, 1, 0), 1).OnComplete(() => {
                LoadingScreen.LoadLevel("mainmenu");
            }).OnStart(() => {
                Saindo = true;
            });
        }
    }
}
