// Stands in for the AppsFlyer attribution SDK; a plain stand-in that records the events tracked.
using System.Collections.Generic;

public static class AppsFlyer
{
    // Event names in order, with the values of each at the same index.
    public static List<string> TrackedEvents = new List<string>();
    public static List<Dictionary<string, string>> TrackedValues = new List<Dictionary<string, string>>();

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        TrackedEvents.Add(eventName);
        TrackedValues.Add(eventValues);
    }
}
