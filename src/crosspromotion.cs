using DarkTonic.MasterAudio;
using d4160;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class crosspromotion : MonoBehaviour
{
    
    [Header("Runtime")]
    public bool Closing = false;

    [Header("Editor")]
    public CanvasGroup CrossGroup;
    
    [Header("Config")]
    public string UpdateUrl = "http://www.promo-host.example/crosspromotion/";
    public string Email;
    public string FacebookURL;
    public string TwitterURL;

    // Use this for initialization
    void Start ()
    {
        // Runs on Main.main rather than on this component, so Close() destroying this scene's
        // objects does not stop the download.
        Main.main.StartCoroutine(UpdateCrossPromotion());
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (Closing)
        {
            // Fades at 2 per second, so a full panel goes from alpha 1 to 0 in about half a
            // second.
            CrossGroup.alpha -= Time.deltaTime * 2f;
        }

        if (CrossGroup.alpha < 0f)
        {
            CrossGroup.gameObject.SetActive(false);
        }
    }

    public void SendEmail()
    {
        SendMailCrossPlatform.SendEmail(Email, Application.productName, string.Empty);
        MasterAudio.PlaySound("sfx-click");
    }

    public void Facebook()
    {
        Application.OpenURL(FacebookURL);
        MasterAudio.PlaySound("sfx-click");
    }

    public void Twitter()
    {
        Application.OpenURL(TwitterURL);
        MasterAudio.PlaySound("sfx-click");
    }

    public void Close()
    {
        Closing = true;
        MasterAudio.PlaySound("sfx-click");
        LoadingScreen.LoadLevel("mainmenu");
    }

    public IEnumerator UpdateCrossPromotion()
    {
        //Create Directory
        cross_games Games = new cross_games();
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "crosspromotion/"));
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "crosspromotion/iconsbanners"));

        WWW www = new WWW ( UpdateUrl + "games.txt" );

        yield return www;
        // A failed download keeps the list saved before.
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            yield break;
        }
        string _loadData = www.text;
        // The list is parsed before being saved, and the raw bytes are written as they came, so
        // later launches read the same JSON from persistentDataPath.
        JsonUtility.FromJsonOverwrite(_loadData, Games);

        var fullPath = Path.Combine(Application.persistentDataPath, "crosspromotion/games.txt");

        //Escrevendo todos bytes
        File.WriteAllBytes(fullPath, www.bytes);
        www.Dispose();

        var avatarFolder = Path.Combine(Application.persistentDataPath, "crosspromotion/iconsbanners");

        //Baixando todos os avatares e banners, onde crosspromotion_avatar os procura
        foreach (var item in Games.Games)
        foreach (var image in new[] { item.AvatarImageName, item.BannerImageName })
        {
            var imageName = Path.Combine(avatarFolder, image + ".png");

            // Image names come from the downloaded list. A name with ".." or a rooted path can
            // resolve outside the image folder, so such entries are skipped.
            if (!IsInsideFolder(avatarFolder, imageName))
            {
                Debug.LogWarning("CrossPromotion - Ignoring avatar outside folder - " + image);
                continue;
            }

            //Se o arquivo não existe, faz download
            if (!File.Exists(imageName))
            {
                Debug.Log ( "Downloading - " + UpdateUrl + "iconsbanners/" + image + ".png" );

                WWW imageDownload = new WWW (UpdateUrl + "iconsbanners/" + image + ".png");

                yield return imageDownload;

                //Escrevendo avatar; a failed download saves nothing, so the next update tries again
                if (string.IsNullOrEmpty(imageDownload.error))
                    File.WriteAllBytes(imageName, imageDownload.bytes);

                //Dispose - avoid memory leek
                imageDownload.Dispose();
            }
        }

        // crosspromotion_games shows the downloaded list from now on.
        PlayerPrefs.SetInt("CrossUpdated", 1);
        Debug.Log("CrossPromotion - Update Completed");
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        // The trailing separator stops a sibling such as "avatar2" from matching the prefix of
        // "avatar".
        var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(root, System.StringComparison.Ordinal);
    }
}
