// Stand-in for Unity's engine API: UnityEngine.Cloud.Analytics, recording what it is given.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
    public enum AnalyticsResult { Ok = 0 }

    public static class UnityAnalytics
    {
        // "productId amount currency", e.g. "pack1 4 EUR".
        public static readonly List<string> Transactions = new List<string>();
        // "name key=value, key=value", e.g. "Progress Cat=Progress, SubCat=Otome".
        public static readonly List<string> CustomEvents = new List<string>();

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            Transactions.Add(productId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? string.Empty : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            CustomEvents.Add((customEventName + " " + data).TrimEnd());
            return AnalyticsResult.Ok;
        }
    }
}
