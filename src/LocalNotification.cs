/*
 * Static helpers over the Prime31 Etcetera Android plugin for scheduling and cancelling local
 * notifications. LocalShedule returns the id from scheduleNotification, which CancelNotification
 * accepts. LocalSheduleGroup posts a group summary two seconds after the given delay under the
 * same comeback group key, so the scheduled notices gather under it.
 */
using UnityEngine;

public class LocalNotification : MonoBehaviour
{
    void Start()
    {
    }

    public static void CancelNotification(int MyNotificationId)
    {
        Prime31.EtceteraAndroid.cancelNotification(MyNotificationId);
    }

    public static int LocalShedule(int sec, string msg, bool sound, int badges)
    {
        Debug.LogWarning("local notif android "+msg);
        var notification = new Prime31.AndroidNotificationConfiguration( sec, "Hey", msg, "" ) { extraData = "", groupKey = "comeback", smallIcon = "notif_small", largeIcon = "notify" };
        // Sound and vibration are both switched on for every notification scheduled here.
        notification.sound = true;
        notification.vibrate = true;
        
        return Prime31.EtceteraAndroid.scheduleNotification( notification );
	}

    public static void LocalSheduleGroup(int sec, string msg, bool sound, int badges)
    {
        var notification = new Prime31.AndroidNotificationConfiguration(sec+2, "Hey", msg, "") { groupKey = "comeback", isGroupSummary = true };
        Prime31.EtceteraAndroid.scheduleNotification(notification);
    }
}
