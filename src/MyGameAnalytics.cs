/*
 * Sends screen, purchase and progress events to both Unity Analytics and a GoogleAnalyticsV4
 * component, which is found on the GAv4 object when it is not assigned. Awake sets the version,
 * and Start sets the bundle id and product name. The static TrackPurchase goes through
 * GetInstance, so this component must have woken first.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;

public class MyGameAnalytics : MonoBehaviour
{

    private static MyGameAnalytics instance;
    public GoogleAnalyticsV4 googleAnalytics;

    void Awake()
    {
        instance = this;

        if (googleAnalytics == null)
        {
            googleAnalytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
        }

        googleAnalytics.bundleVersion = CurrentBundleVersion.shortVersion;

        print(UniqueId.GetUniqueId() + "_" + System.Guid.NewGuid().ToString("N"));
    }

    void Start()
    {
        googleAnalytics.bundleIdentifier = Config.GetInstance().Bundle;
        googleAnalytics.productName = Config.GetInstance().AppName;
    }

    public static MyGameAnalytics GetInstance()
    {
        return instance;
    }

    public void LogScreen(string screenName)
    {
        googleAnalytics.LogScreen(screenName);
    }

    public static void TrackPurchase(string name, string currency, float amount)
    {
        int amountInt = (int)amount;
        // Whole amounts are taken as already in cents, and fractional ones are scaled: 4.99
        // becomes RoundToInt(499.0) = 499.
        if (amountInt != amount)
        {
            amountInt = Mathf.RoundToInt(amount * 100f);
        }

        // Divided as a decimal, so 499 reports 4.99.
        UnityAnalytics.Transaction(name, amountInt / 100m, currency);
        GetInstance().googleAnalytics.LogTransaction(UniqueId.GetUniqueId() + "_" + System.Guid.NewGuid().ToString("N"), name, amount, 0, 0, currency);
    }

    public void TrackProgress(string eventName)
    {


        LogScreen(eventName);

        // Splits on ':', so "World:Level3" yields Cat World and SubCat Level3. Names without ':'
        // are only logged as screens, and any parts after the second are dropped.
        string[] t = eventName.Split(":"[0]);
        if (t.Length >= 2)
        {
            UnityAnalytics.CustomEvent("Progress", new Dictionary<string, object> {
                {"Cat", t [0]},
                {"SubCat", t [1]}
            });
        }

    }
}
