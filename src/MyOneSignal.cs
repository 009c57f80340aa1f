/*
 * Registers for OneSignal push on systems whose OS string does not start with Android; Android
 * systems only log that string. The lang and chapter tags are deleted, then resent from the
 * current language and the saved chapter (default 1), followed by a fixed test tag. Any exception
 * is swallowed, which skips the later steps.
 */
using UnityEngine;

public class MyOneSignal : MonoBehaviour
{
    void Start()
    {
        if (SystemInfo.operatingSystem.StartsWith("Android"))
        {
            Debug.Log("OS : " + SystemInfo.operatingSystem);
        }
        else
        {
            try
            {
                OneSignal.Init(Config.GetInstance().OneSignalAppId, "YOUR_GOOGLE_PROJECT_NUMBER");

                OneSignal.DeleteTags(new System.Collections.Generic.List<string>() { "lang", "chapter" });

                OneSignal.SendTags(new System.Collections.Generic.Dictionary<string, string>() {
                    {"lang", i18n.GetInstance().GetLangue()},
                    {"chapter", MyPlayerPrefs.GetInt("chapitre", 1).ToString()}

                });
                OneSignal.SendTags(new System.Collections.Generic.Dictionary<string, string>() {
                    { "test", "tyb2" }
                });
            }
            catch (System.Exception)
            { }
        }
    }
}
