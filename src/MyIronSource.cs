/*
 * Wraps Supersonic rewarded video. Start registers event handlers and initializes the agent with a
 * platform key and the unique id. PlayVideo stores a callback and shows a video when one is
 * available, and the rewarded event runs that callback. Most handlers only log. The instance is
 * set in Start, so GetInstance returns null before then.
 */
using UnityEngine;

public class MyIronSource : MonoBehaviour
{
    private static MyIronSource instance = null;
    public string AndroidKey = string.Empty;
    public string iOSKey = string.Empty;
    public bool VideoViewed;
    public string callbackStr = "null";

    private bool rewardedVideoAvailability;
    public CallbackEventHandler callback;

    public static MyIronSource GetInstance()
    {
        return instance;
    }

    void Start()
    {
        instance = this;

        Supersonic.Agent.start();

        string ID = UniqueId.GetUniqueId();
        // The iOS key on iOS, the Android key everywhere else.
        string key = Application.platform == RuntimePlatform.IPhonePlayer ? iOSKey : AndroidKey;

        // Handlers are attached before initRewardedVideo so that init events raised during that
        // call reach them.
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent += VideoStartEvent;
        SupersonicEvents.onVideoEndEvent += VideoEndEvent;

        Supersonic.Agent.initRewardedVideo(key, ID);
    }

    void RewardedVideoInitSuccessEvent()
    {

        Debug.Log("MY IRON SOURCE RewardedVideoInitSuccessEvent ");

    }

    void RewardedVideoInitFailEvent(SupersonicError error)
    {

        Debug.Log("MY IRON SOURCE Init rewarded video error ");
    }

    void RewardedVideoAdOpenedEvent()
    {

        Debug.Log("MY IRON SOURCE RewardedVideoAdOpenedEvent ");
    }

    void RewardedVideoAdClosedEvent()
    {

        Debug.Log("MY IRON SOURCE RewardedVideoAdClosedEvent ");

    }

    void VideoAvailabilityChangedEvent(bool available)
    {
        Debug.Log("MY IRON SOURCE VideoAvailabilityChangedEvent ");
    }

    void VideoStartEvent()
    {

        Debug.Log("MY IRON SOURCE VideoStartEvent ");
    }

    void VideoEndEvent()
    {

        Debug.Log("MY IRON SOURCE VideoEndEvent ");

    }

    void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
    {
        VideoViewed = true;

        FBCaller.GetInstance().TrackViewRewardedVideo();

        Debug.Log("MY IRON SOURCE RewardedVideoAdRewardedEvent " + placement + " " + callbackStr + " getinstance -> " + GetInstance().callbackStr);

        // The callback is never cleared here, so it runs again for every later reward until
        // PlayVideo replaces it. With no callback set, a reward grants 3 extra turns to MiniGame
        // and saves.
        if (GetInstance().callback != null)
        {
            GetInstance().callback();
        }
        else
        {
            MiniGame.GetInstance().turnNumber += 3;
            MiniGame.GetInstance().SaveGame();
        }
    }


    public bool Available()
    {
        return Supersonic.Agent.isRewardedVideoAvailable();
    }

    /// <summary>
    /// Passes an empty callback, so a reward from this test neither runs game code nor falls back
    /// to the turn bonus. It then asks the agent to check its integration.
    /// </summary>
    public void Test()
    {
        PlayVideo(delegate()
        {
        });

        Supersonic.Agent.validateIntegration();
    }
    /// <summary>
    /// C must not be null, since C.ToString() runs first. The callback is stored even when no video
    /// is available, and nothing is shown in that case.
    /// </summary>
    public void PlayVideo(CallbackEventHandler C)
    {
        Debug.Log("MY IRON SOURCE MyIronSource playvideo callback " + C);

        callback = C;
        callbackStr = "setted " + C.ToString();

        if (Available())
        {
            Debug.Log("MY IRON SOURCE Available " + C);
            Supersonic.Agent.showRewardedVideo("DefaultRewardedVideo");
        }
    }

    public delegate void CallbackEventHandler();
}
