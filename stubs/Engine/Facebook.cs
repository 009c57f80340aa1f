// Stands in for the Facebook SDK (FB app events, access token); a plain stand-in: no login exists, app events are recorded.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        // No login flow exists here, so there is never a current token.
        public static AccessToken CurrentAccessToken { get; private set; }

        public string UserId { get; private set; }
    }

    public static class FB
    {
        // Event names in order, with the parameters of each (null when none) at the same index.
        public static List<string> LoggedEvents = new List<string>();
        public static List<Dictionary<string, object>> LoggedParameters = new List<Dictionary<string, object>>();


        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            LoggedEvents.Add(logEvent);
            LoggedParameters.Add(parameters);
        }
    }
}
