/*
 * Wraps Google Play Games sign-in, achievements, events and player stats behind a singleton; every
 * entry point except Update returns early when Amazon.isItAmazon() is true. Start chooses between
 * an automatic first-run sign-in, a silent retry when the saved flag says one may work, or just
 * replaying chapter achievements when a user is already signed in. The result of SignIn updates
 * the MyGPGSBtn label and list, replays chapter achievements and stores
 * gpgs_SilentLoginMaybeAvailable, which Update also keeps in step with the live auth state.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

using System.Collections.Generic;

public class MyGPGS : MonoBehaviour {

    // Instance pour Singleton
    static MyGPGS Instance;
    public delegate void CallbackEventHandler();
    /// <summary>
    /// Shared by every SignIn call, and each completion reads it when it fires, so if sign-ins
    /// overlap, a success runs whichever callback was stored last.
    /// </summary>
    public CallbackEventHandler callback;

    /// <summary>
    /// Read from prefs only in Start; later writes to gpgs_SilentLoginMaybeAvailable change the
    /// stored pref but not this field.
    /// </summary>
    public bool SilentLoginMaybeAvailable = false;
    private bool bPlayerStatsRequested=false;
    string urlPlayerStats = "gateway.php?action=playerStats";
    /// <summary>
    /// Starts true, so the first Update with no signed-in user clears the saved silent-login flag;
    /// it is set back to 1 once authentication succeeds.
    /// </summary>
    public bool authed=true;

	void Start () 
    {

        // On Amazon builds Start returns here, before the singleton is registered, so GetInstance
        // stays null.
        if(Amazon.isItAmazon()) return;
        SilentLoginMaybeAvailable = MyPlayerPrefs.GetInt("gpgs_SilentLoginMaybeAvailable", 0)==1;
        Debug.Log("GPGS Start MyGPGS authenticated?" +PlayGamesPlatform.Instance.localUser.authenticated);
        Debug.Log("GPGS Start MyGPGS gpgs_SilentLoginMaybeAvailable?" + SilentLoginMaybeAvailable);
        Debug.Log("GPGS Start MyGPGS gpgs_already2?" + MyPlayerPrefs.GetInt("gpgs_already2", 0));
        // When a user is already signed in, no sign-in is attempted and only the chapter
        // achievements are replayed from the saved chapitre value.
        if(PlayGamesPlatform.Instance.localUser.authenticated)
        {
            UnlockChapter(MyPlayerPrefs.GetInt("chapitre",0));
        }
        else if(MyPlayerPrefs.GetInt("gpgs_already2", 0)==0)
        {
            // On the first run, with gpgs_already2 unset, one interactive sign-in is tried and the
            // key is set to 1 straight away, so a failed attempt is not repeated on later
            // launches. After that, this method only signs in when the silent-login flag was saved
            // as 1.
            SignIn(delegate { });
            Debug.Log("GPGS Start MyGPGS auto once");
            MyPlayerPrefs.SetInt("gpgs_already2", 1);
        }
        else if (SilentLoginMaybeAvailable)
        {
            SignIn(delegate { });
        }
        // Any sign-in above has already started before a duplicate instance destroys its
        // GameObject here.
        if (GetInstance() == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }

	}
    // Retourne MyGPGS
    public static MyGPGS GetInstance()
    {
        return Instance;
    }

    public void IncrementEvent(string ev)
    {
        if(Amazon.isItAmazon()) return;
        PlayGamesPlatform.Instance.Events.IncrementEvent(ev,1);
    }

    public void UnlockChapter(int ch)
    {
        // Chapter numbers are shifted down by one, so reaching chapitre N reports the first N-1
        // achievements. For example, chapitre 3 gives ch 2 and reports the first two at 100, while
        // chapitre 0 or 1 reports none. Only the first achievement may force a sign-in, and only
        // when a silent login is thought possible.
        ch--;
        if(ch>=1) UnlockAchievement("CggIhqOGlykQAhAF",100,SilentLoginMaybeAvailable);
        if(ch>=2) UnlockAchievement("CggIhqOGlykQAhAG",100,false);
        if(ch>=3) UnlockAchievement("CggIhqOGlykQAhAH",100,false);
        if(ch>=4) UnlockAchievement("CggIhqOGlykQAhAI",100,false);
        if(ch>=5) UnlockAchievement("CggIhqOGlykQAhAJ",100,false);
        if(ch>=6) UnlockAchievement("CggIhqOGlykQAhAK",100,false);
        if(ch>=7) UnlockAchievement("CggIhqOGlykQAhAL",100,false);
        if(ch>=8) UnlockAchievement("CggIhqOGlykQAhAM",100,false);
        if(ch>=9) UnlockAchievement("CggIhqOGlykQAhAN",100,false);
        if(ch>=10) UnlockAchievement("CggIhqOGlykQAhAO",100,false);
        if(ch>=11) UnlockAchievement("CggIhqOGlykQAhAP",100,false);
    }


    public void ProgressScreenshot()
    {
        // The saved count rises by one per call and is reported as count times ten, so the third
        // screenshot reports progress 30. The count is saved even when no user is signed in and
        // nothing is reported.
        int cpt = MyPlayerPrefs.GetInt("nbScreenshot", 0);
        cpt++;
        UnlockAchievement("CggIhqOGlykQAhAQ",cpt*10,false);
        MyPlayerPrefs.SetInt("nbScreenshot", cpt);
        
    }
    public void UnlockAchievement(string id, float progress, bool forceAuthenticate)
    {
        if (Amazon.isItAmazon()) return;
        Debug.Log("UnlockAchievement 1 " +id+" "+progress);
        if (!PlayGamesPlatform.Instance.localUser.authenticated)
        {

            Debug.Log("UnlockAchievement !authenticated");
            // Without forceAuthenticate the progress is dropped. The retry after a successful
            // sign-in passes false, so one call never prompts twice.
            if(forceAuthenticate)
                SignIn(  delegate   { UnlockAchievement(id, progress, false);});
        }
        else
        {
            Debug.Log("UnlockAchievement authenticated");
            PlayGamesPlatform.Instance.ReportProgress(id, progress, (bool success) => {
                Debug.LogError("GPGS Unlock success:" +success);
            });
        }
    }
    public void ShowAchievements()
    {
        if (Amazon.isItAmazon()) return;
        if (!PlayGamesPlatform.Instance.localUser.authenticated)
        {
            // Signs in and, only on success, calls itself again to show the UI; a failed sign-in
            // shows nothing.
            SignIn(delegate { ShowAchievements(); });
        }
        else
        {
            // Show Achievements UI.
           PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
   }

    public void SignIn(CallbackEventHandler C)
    {
        // The callback is stored before the Amazon check, so on Amazon it is kept but never
        // invoked.
        callback = C;
        if (Amazon.isItAmazon()) return;
        
        // authenticate user:
        PlayGamesPlatform.Instance.localUser.Authenticate((bool success) =>
        {
            Debug.LogError("GPGS Authenticate success:" + success);
            // The caller's callback runs before the button and chapter updates below, and a failed
            // sign-in never invokes it.
            if (success && callback!=null)
            {
                callback.Invoke();
            }
            if(success)
            {    
                if (MyGPGSBtn.GetInstance() != null)
                    MyGPGSBtn.GetInstance().transform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = i18n.GetInstance().getTranslation("DISCONNECT");
        
                if (MyGPGSBtn.GetInstance() !=null)     MyGPGSBtn.GetInstance().listBtn.SetActive(true);
                // Every successful sign-in replays the chapter achievements, including one started
                // by UnlockChapter's own forced sign-in.
                UnlockChapter(MyPlayerPrefs.GetInt("chapitre", 0));
                MyPlayerPrefs.SetInt("gpgs_SilentLoginMaybeAvailable", 1);
            }
            else
            {
                if (MyGPGSBtn.GetInstance() != null)
                    MyGPGSBtn.GetInstance().transform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = i18n.GetInstance().getTranslation("CONNECT");
                
                
                if (MyGPGSBtn.GetInstance() != null)
                   MyGPGSBtn.GetInstance().listBtn.SetActive(false);
                MyPlayerPrefs.SetInt("gpgs_SilentLoginMaybeAvailable", 0);
            }
        });
    }


    public void SignOut()
    {
        if (Amazon.isItAmazon()) return;
        // Signing out resets the button to CONNECT and clears the silent-login flag, so the next
        // launch does not try a silent sign-in.
        PlayGamesPlatform.Instance.SignOut();

        if (MyGPGSBtn.GetInstance() != null)   MyGPGSBtn.GetInstance().transform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = i18n.GetInstance().getTranslation("CONNECT");
        if (MyGPGSBtn.GetInstance() != null)   MyGPGSBtn.GetInstance().listBtn.SetActive(false);
        MyPlayerPrefs.SetInt("gpgs_SilentLoginMaybeAvailable", 0);

    }

    public void Update()
    {
        // bPlayerStatsRequested limits the stats request to once per run, on the first signed-in
        // frame.
        if(PlayGamesPlatform.Instance.localUser.authenticated && bPlayerStatsRequested == false)
        {
            PlayerStats();
            Debug.Log("GPGS XXX authenticated");
        }

        // Keeps the saved silent-login flag in step with the live auth state, writing it only when
        // the state flips; this also catches sign-outs made outside SignOut.
        if (authed == true && PlayGamesPlatform.Instance.localUser.authenticated == false)
        {
            authed = false;
            MyPlayerPrefs.SetInt("gpgs_SilentLoginMaybeAvailable", 0);
        }
        else if (authed == false && PlayGamesPlatform.Instance.localUser.authenticated == true)
        {
            authed = true;
            MyPlayerPrefs.SetInt("gpgs_SilentLoginMaybeAvailable", 1);
        }
    }

    public void PlayerStats()
    {
        if (Amazon.isItAmazon()) return;
        ((PlayGamesLocalUser)PlayGamesPlatform.Instance.localUser).GetStats((rc, stats) => {
            Debug.Log("rc " + rc);
            var G = GetWWWCrypt.GetInstance();
            var SD = new SortedDictionary<string, string>();
            // Only the churn probability is sent, as text, and both result callbacks are ignored.
            SD.Add("churn", stats.ChurnProbability.ToString());
            G.POST(urlPlayerStats, SD, delegate { }, delegate { });
        });
        // Set as soon as the request is made, not when stats arrive, so a failed request is not
        // retried during this run.
        bPlayerStatsRequested=true;
    }

}
