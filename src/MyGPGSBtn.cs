/*
 * Drives a Google Play Games connect/disconnect button and the achievements list button beside it.
 * Start hides both on Amazon builds and returns before any Play Games call is made. Otherwise the
 * label reads DISCONNECT or CONNECT according to sign-in state, and Update reapplies this every
 * frame so the button follows sign-ins and sign-outs made anywhere. Toggle signs out or in through
 * MyGPGS, and ShowAchievementsList sets the public MustUpdateChecked flag before opening the
 * achievements view.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyGPGSBtn : MonoBehaviour
{
    private static MyGPGSBtn Instance;
    public GameObject listBtn;
    public bool MustUpdateChecked;

    void Start()
    {
        Instance = this;
        
        if (Amazon.isItAmazon())
        {
            // Deactivating this object also stops Update, so the per-frame state sync never runs
            // on Amazon.
            gameObject.SetActive(false);
            listBtn.SetActive(false);

            return;
        }
        else
        {
            gameObject.SetActive(true);
        }


        Debug.Log("START GPGS authenticated? " + GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated);
        if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated == true)
        {
            transform.Find("Text").gameObject.GetComponent<Text>().text = i18n.GetInstance().getTranslation("DISCONNECT");
            listBtn.SetActive(true);
        
        } 
        else
        {
        
            transform.Find("Text").gameObject.GetComponent<Text>().text = i18n.GetInstance().getTranslation("CONNECT");
            listBtn.SetActive(false);

        }
        
    }

    void Update()
    {
        if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated == true)
        {
            transform.Find("Text").gameObject.GetComponent<Text>().text = i18n.GetInstance().getTranslation("DISCONNECT");
            listBtn.SetActive(true);
        }
        else
        {
            transform.Find("Text").gameObject.GetComponent<Text>().text = i18n.GetInstance().getTranslation("CONNECT");
            listBtn.SetActive(false);
			// This is written every frame while signed out, so the stored value stays 0 until a
			// sign-in succeeds.
			MyPlayerPrefs.SetInt("gpgs_SilentLoginMaybeAvailable",0);
        }
    }

    public static MyGPGSBtn GetInstance()
    {
        return Instance;
    }

    public void Toggle()
    {
        if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
        {
            MyGPGS.GetInstance().SignOut();
            listBtn.SetActive(false);
        } 
        else
        {
            MyGPGS.GetInstance().SignIn(delegate()
            {
                listBtn.SetActive(true);
            });
        }
    }

    public void ShowAchievementsList()
    {
        MustUpdateChecked = true;
        MyGPGS.GetInstance().ShowAchievements();
    }



}
