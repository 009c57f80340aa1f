/*
 * Captures the game screen with chosen UI objects hidden and optionally a viral overlay shown,
 * then hands the image to a share or mail flow. Execute and ExecuteNoViralPic pick whether the
 * overlay appears and start the Android coroutine, guarded by screenInProgress, which each capture
 * coroutine clears after waiting secondsBetweenScreen. On Android, saveScreenshotToSDCard hides
 * the UI, waits for the frame to finish, writes the frame as a PNG to persistent storage and
 * passes the path to the share intent. The iOS and desktop coroutines follow the same hide,
 * capture, restore order before their own share step.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

/*
 * Prend un screen de l'ecran de jeux
 * l'enregistre et le partage
 */

public class Screenshot : MonoBehaviour {

    /// <summary>
    /// Set once a capture coroutine is started and cleared at its end; while it is true, Execute
    /// and ExecuteNoViralPic start nothing new.
    /// </summary>
    private bool screenInProgress = false;
    // seconds to wait until next ticker
    float secondsBetweenScreen=2f;

    /// <summary>
    /// Decides whether HideGO activates Config's ViralPic overlay and ShowAfterHideGO deactivates
    /// it again.
    /// </summary>
    bool viralpic = true;//si pic viral

    private int count=0;

    private Screenshot() { }
    /// <summary>
    /// Assigned in Awake; GetInstance only creates an instance when Awake has not run.
    /// </summary>
    private static Screenshot Instance;
    private i18n Translator;

    /// <summary>
    /// Objects deactivated just before each capture and reactivated afterwards.
    /// </summary>
    public GameObject[] ToHide;
    public string[] ToShow;


    void Awake()
    {
        Instance = this;
        Translator = i18n.GetInstance();

    }

    public static Screenshot GetInstance()
    {
        if (Instance == null)
        {
            Instance = new Screenshot();
        }
        return Instance;
    }

    /*
     * Lance le screen et le partage sans l'image virale
     */
    public void ExecuteNoViralPic(string texte = "texte par defaut")
    {
        viralpic = false;
        Debug.Log("execute screen");
        if (!screenInProgress)
        {
            MyGameAnalytics.GetInstance().TrackProgress("Screenshot");
            // The coroutine runs synchronously up to its first yield (WaitForEndOfFrame), so
            // screenInProgress is already true before any pixels are read.
            StartCoroutine(screenAndShareAndroid(texte));
            screenInProgress = true;
        }
    }


    /*
     * Lance le screen et le partage
     */
    public void Execute(string texte = "texte par defaut")
    {
        Debug.Log("execute screen");
        if (!screenInProgress)
        {
            viralpic = true;
            MyGameAnalytics.GetInstance().TrackProgress("Screenshot");
            StartCoroutine(screenAndShareAndroid(texte));
            screenInProgress = true;
        }
    }

    /*
     * Cache les element d'UI qui ne doivent pas etre dans le screen
     */
    public void HideGO()
    {
        for (int i = 0; i < ToHide.Length; i++)
        {
            ToHide[i].SetActive(false);
        }

        // Only captures started through Execute show the overlay, so it ends up inside the image.
        if (viralpic == true)
        {
            Config.GetInstance().ViralPic.SetActive(true);
        }
    }

    /*
     * Affiche les elements de l'UI
     */
    public void ShowAfterHideGO()
    {
        for (int i = 0; i < ToHide.Length; i++)
        {
            ToHide[i].SetActive(true);
        }

        if (viralpic == true)
        {
            Config.GetInstance().ViralPic.SetActive(false);
        }
    }


    /*
     * Fonctions de prise de screen et sauvegarde du PNG
     */
    IEnumerator savePNG(string texte)
    {
        HideGO();
        Debug.Log("savepng");

        // The default argument "texte par defaut" is not empty, so only an explicit empty string
        // is replaced by the translated TEXTE_PARTAGE.
        if (texte == string.Empty)
        {
            texte = Translator.getTranslation("TEXTE_PARTAGE");
        }
        // Waiting for the end of the frame lets the frame render with the hidden objects already
        // gone before capturing.
        yield return new WaitForEndOfFrame();
        string path = Application.dataPath;
       
        // For example, with language fr, chapter 2, scene 3 and sentence 4 this gives
        // dataPath/screen-fr_2_3_4.png.
        path+="/screen-"+i18n.GetInstance().GetLangue()+"_"+HistoireGoogleFU.GetInstance().chapitre+"_"+HistoireGoogleFU.GetInstance().scene+"_"+HistoireGoogleFU.GetInstance().phrase+".png";
        
        Application.CaptureScreenshot(path);
        ShowAfterHideGO();
        yield return new WaitForSeconds(secondsBetweenScreen);
        OpenInFileBrowser.Open(path);
        string url = "mailto:?";
        url += "subject=&";
        // EscapeURL encodes spaces as '+', which mail clients show literally, so they become %20;
        // "Hello world" is sent as "Hello%20world".
        url += "body=" + WWW.EscapeURL(texte).Replace("+", "%20");

        Application.OpenURL(url);
        screenInProgress = false;
    }




    IEnumerator savePNG_old()
    {
        yield return new WaitForEndOfFrame();


    }

    private IEnumerator screenAndShareiOS(string texte = "")
    {
        HideGO();

        if (texte == string.Empty)
        {
            texte = Translator.getTranslation("TEXTE_PARTAGE");
        }
        Debug.Log("screen and share ios : " + texte);

        yield return new WaitForEndOfFrame();
        IOSNativeUtility.ShowPreloader();

        var width = Screen.width;
        var height = Screen.height;
        // ReadPixels copies the current frame buffer into the texture, and Apply uploads it before
        // it is shared.
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        IOSNativeUtility.HidePreloader();
        IOSSocialManager.instance.ShareMedia(texte, tex);
        Destroy(tex);
        ShowAfterHideGO();

        yield return new WaitForSeconds(secondsBetweenScreen);
        screenInProgress = false;

    }


    IEnumerator screenAndShareAndroid(string texte = "")
    {

        if(texte == string.Empty)
        {
            texte = Translator.getTranslation("TEXTE_PARTAGE");
        }
        
        Debug.Log("screen and share android todo : "+texte);

        yield return new WaitForEndOfFrame();
        
        // saveScreenshotToSDCard runs as its own coroutine with its own hide and end-of-frame
        // wait. After the delay this coroutine calls ShowAfterHideGO a second time and clears the
        // flag.
        StartCoroutine(saveScreenshotToSDCard(path =>
                {
                   
                    // The title is fixed, and texte is used for both subject and text.
                    Prime31.EtceteraAndroid.shareWithNativeShareIntent("Check this out!", texte, texte, path);

                }));

        yield return new WaitForSeconds(secondsBetweenScreen);
        ShowAfterHideGO();

        screenInProgress = false;
    }
    private IEnumerator saveScreenshotToSDCard(Action<string> completionHandler)
    {
        HideGO();

        yield return new WaitForEndOfFrame();

        // The pixels are encoded straight to PNG bytes, and the texture is destroyed before the
        // file is written.
        var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        var bytes = tex.EncodeToPNG();
        Destroy(tex);
        // The file name is fixed, so each capture overwrites the previous one.
        var path = Path.Combine(Application.persistentDataPath, "myImage.png");
        File.WriteAllBytes(path, bytes);

        // The share handler runs before the UI is restored, in the same frame as the file write.
        completionHandler(path);
        ShowAfterHideGO();
    }

}
