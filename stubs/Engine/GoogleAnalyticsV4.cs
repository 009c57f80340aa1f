// Stands in for the Google Analytics v4 plugin component; a plain stand-in that records screens and transactions.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;
    public string bundleIdentifier;
    public string productName;

    // Recorded calls, for tests to observe. A transaction reads "transID|affiliation|revenue|tax|shipping|currency".
    public static List<string> Screens = new List<string>();
    public static List<string> Transactions = new List<string>();

    public void LogScreen(string title)
    {
        Screens.Add(title);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        Transactions.Add(string.Join("|", transID, affiliation, revenue.ToString(CultureInfo.InvariantCulture),
            tax.ToString(CultureInfo.InvariantCulture), shipping.ToString(CultureInfo.InvariantCulture), currencyCode));
    }
}
