/*
 * Holds the live key and the collect and engage URLs set in the Inspector, plus a singleton
 * registered in Start. Callers use that singleton to report purchases, UI interactions, option
 * changes and level-ups.
 */
using UnityEngine;

public class MyDeltaDNA : MonoBehaviour {

    static MyDeltaDNA instance;

    public string LiveKey   = "YOUR_DELTADNA_LIVE_KEY";
    public string CollectURL= "YOUR_DELTADNA_COLLECT_URL";
    public string EngageURL = "YOUR_DELTADNA_ENGAGE_URL";

    public static MyDeltaDNA GetInstance()
    {
        return instance;
    }

	// Use this for initialization
	void Start ()
    {
        instance = this;
	}

    public void TrackPurchase(string name, int amount, string curr)
    {
    }

    public void TrackUIInteraction(string name)
    {
    }

    public void TrackOptions(bool soundAble)
    {
    }

    public void TrackLevelUp(int level, int influence)
    {
    }
}
