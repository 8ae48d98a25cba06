/*
 * Shows one promoted game in the cross-promotion list. Configure fills the labels and starts two
 * coroutines that load the icon and banner PNGs from crosspromotion_games.Folder. The first avatar
 * whose banner finishes loading while none is current becomes the shown game.
 */
using DarkTonic.MasterAudio;
using d4160;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.IO;

public class crosspromotion_avatar : MonoBehaviour
{
    public cross_game Game;
    public Image GameImage;
    public Sprite BannerSprite;
    public TextMeshProUGUI LabelTitle;
    public RectTransform NewGame;
    public TextMeshProUGUI OffPorcentage;

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    public void Configure()
    {
        //Title
        LabelTitle.text = Game.Name;
        // SetText fills the localized format with the discount. The badge's parent is shown only
        // when the discount is above 0.
        OffPorcentage.SetText(LocalizationManager.GetTermTranslation("discountporcentage"), Game.DiscountPorcentage);
        OffPorcentage.transform.parent.gameObject.SetActive(Game.DiscountPorcentage > 0);
        NewGame.gameObject.SetActive(Game.New);

        //Load Image
        StartCoroutine(LoadSprite());
        // Both coroutines run only to their first download yield here. The caller therefore adds
        // this avatar to Avatars before OpenGameLink looks up its index.
        StartCoroutine(LoadBanner());
    }

    protected IEnumerator LoadSprite()
    {
        string path;

        if (crosspromotion_games.instance.IsRunningOnMobile && crosspromotion_games.instance.CrossFromGameNotInternet)
        {
            path = Path.Combine(crosspromotion_games.instance.Folder, "iconsbanners/") + Game.AvatarImageName + ".png";
        }
        else
        {
            path = "file:///" + Path.Combine(crosspromotion_games.instance.Folder, "iconsbanners/") + Game.AvatarImageName + ".png";
        }

        Debug.Log("Loading Icon from - " + path);

        WWW localFile = new WWW (path);
        yield return localFile;
        Texture texture = localFile.texture;
    
        // If the texture is missing, the image keeps its current sprite.
        if (texture != null)
        {
            // The rectangle covers the whole texture, and the pivot is the bottom-left corner.
            Sprite sprite = Sprite.Create (texture as Texture2D, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
            GameImage.sprite = sprite;
        }
    }

    protected IEnumerator LoadBanner()
    {
       Debug.Log("LoadBanner - " + Game.Name + " OnMobile = " + crosspromotion_games.instance.IsRunningOnMobile);

        string path;

        if (crosspromotion_games.instance.IsRunningOnMobile && crosspromotion_games.instance.CrossFromGameNotInternet)
        {
            path = System.IO.Path.Combine(crosspromotion_games.instance.Folder, "iconsbanners/") + Game.BannerImageName + ".png";
        }
        else
        {
            path = "file:///" + System.IO.Path.Combine(crosspromotion_games.instance.Folder, "iconsbanners/") + Game.BannerImageName + ".png";
        }

        WWW localFile = new WWW (path);
        yield return localFile;
        Texture texture = localFile.texture;
        
        Sprite sprite = Sprite.Create (texture as Texture2D, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
        BannerSprite = sprite;
    
        //Aguarda uma frame
        yield return new WaitForFixedUpdate ();
    
        //Avatares carregados, mostra o primeiro inicializado
        if (crosspromotion_games.instance.CurrentAvatar == null)
        {
            Debug.Log("Fade In Banner - " + Game.Name);

            // OpenGameLink sets CurrentAvatar through ShowAvatarsBanner, so avatars that finish
            // later skip this block.
            OpenGameLink();
            
            crosspromotion_games.instance.Banner.sprite = BannerSprite;
            crosspromotion_games.instance.FadeInBanner();
        }
    }

    /// <summary>
    /// Returns null when the file does not exist.
    /// </summary>
    public Texture2D LoadPNG(string filePath)
    {
    
        Texture2D tex = null;
         
        if (File.Exists(filePath))
        {
            Debug.Log("Load PNG from Disk : " + filePath);
        
                var fileData = File.ReadAllBytes(filePath);
                tex = new Texture2D(2, 2);
            tex.LoadImage(fileData);//..this will auto-resize the texture dimensions.
        }      
        return tex;
    }
       
    public void OpenGameLink()
    {        
        // Stores this avatar's index so that Left and Right step from it.
        crosspromotion_games.instance.CurrentAvatarPos = crosspromotion_games.instance.Avatars.IndexOf(this);
        crosspromotion_games.instance.ShowAvatarsBanner();
    }
}
