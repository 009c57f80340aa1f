// Stands in for the GCM (cloud messaging) push plugin; a plain stand-in: Register gives an id made from the sender ids.
using System.Collections.Generic;

public static class GCM
{
    static string registrationId = string.Empty;

    // Calls as text, for tests to observe.
    public static List<string> Calls = new List<string>();

    public static void Initialize()
    {
        Calls.Add("Initialize");
    }

    public static void Register(params string[] senderIds)
    {
        Calls.Add("Register " + string.Join(",", senderIds));
        registrationId = "gcm-" + string.Join("-", senderIds);
    }

    // "" until Register has run.
    public static string GetRegistrationId() => registrationId;
}
