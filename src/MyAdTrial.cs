/*
 * A scene singleton through which callers check Available and request PlayVideo with a completion
 * delegate. It is set in Start, so GetInstance returns null before then. Available returns false
 * whether or not bAdTrialActive is set.
 */
using UnityEngine;

public class MyAdTrial : MonoBehaviour {

	public bool bAdTrialActive = false;
    
    static MyAdTrial instance = null;

    public delegate void CallbackEventHandler();
    public CallbackEventHandler callback;

    public string urlAdTrial = "gateway.php?action=adtrial";
    public string callbackStr = "null";

	void Start () {
        instance = this;
	}

    public static MyAdTrial GetInstance()
    {
        return instance;
    }

    void OnAdTrialReady(bool success)
    {
    }

    void OnAdTrialResultNoAd()
    {
    }

    void OnAdTrialResultAdNoReward()
    {
    }

    void OnAdTrialResultAdRewarded()
    {
    }

    public bool Available()
    {
        if(!bAdTrialActive) return false;
    
        return false;
    }

    public void Test()
    {
        PlayVideo(delegate { });
    }
    public void PlayVideo(CallbackEventHandler C)
    {
    }
}
