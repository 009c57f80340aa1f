// Stands in for the OneSignal push SDK; a plain stand-in that records Init and the tags sent or deleted.
using System.Collections.Generic;

public static class OneSignal
{
    // Tags as they stand after the calls, and each call as text, for tests to observe.
    public static Dictionary<string, string> Tags = new Dictionary<string, string>();
    public static List<string> Calls = new List<string>();

    public static void Init(string appId, string googleProjectNumber)
    {
        Calls.Add("Init " + appId + " " + googleProjectNumber);
    }

    public static void DeleteTags(IList<string> keys)
    {
        foreach (string k in keys) Tags.Remove(k);
        Calls.Add("DeleteTags " + string.Join(",", keys));
    }

    public static void SendTags(IDictionary<string, string> tags)
    {
        var parts = new List<string>();
        foreach (var kv in tags)
        {
            Tags[kv.Key] = kv.Value;
            parts.Add(kv.Key + "=" + kv.Value);
        }
        Calls.Add("SendTags " + string.Join(",", parts));
    }
}
