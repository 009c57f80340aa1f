// Stands in for the Prime31 Etcetera Android plugin (local notifications, share intent); a plain stand-in that records calls.
using System.Collections.Generic;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public string extraData;
        public string groupKey;
        public string smallIcon;
        public string largeIcon;
        public bool sound;
        public bool vibrate;
        public bool isGroupSummary;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        static int lastId;

        // Notifications scheduled and not cancelled, by id; share intents as "subject|body|chooser|image".
        public static Dictionary<int, AndroidNotificationConfiguration> Scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
        public static List<string> Shared = new List<string>();

        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int id = ++lastId;
            Scheduled[id] = config;
            return id;
        }

        public static void cancelNotification(int notificationId)
        {
            Scheduled.Remove(notificationId);
        }

        public static void shareWithNativeShareIntent(string subject, string body, string chooserTitle, string imagePath)
        {
            Shared.Add(subject + "|" + body + "|" + chooserTitle + "|" + imagePath);
        }
    }
}
