/*
 * Gets a GCM push token once per install and posts it to the server. Start registers only if the
 * saved alreadyGetPushToken flag is not 1. FixedUpdate polls the registration id each physics step
 * until it arrives, then hands it to RegisterPushOnDB.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyParse_push : MonoBehaviour
{

    bool tokenSent = false;
    bool Saved = false;
    bool alreadyGetPushToken = false;

    public string[] AndroidSenderIds = new string[] { "YOUR_GOOGLE_PROJECT_NUMBER" };

    public string urlRegisterPush = "gateway.php?action=push_register";

    void Start()
    {

        alreadyGetPushToken = MyPlayerPrefs.GetInt("alreadyGetPushToken", 0) == 1;

        if (!alreadyGetPushToken)
        {
            GCM.Initialize();
            GCM.Register(AndroidSenderIds);
        }
    }

    void FixedUpdate()
    {
        if (Saved)
        {
            return;
        }

        if (tokenSent)
        {
            return;
        }

        if (!tokenSent && !alreadyGetPushToken)
        {
            string regID = null;

            // On Amazon this returns every step without sending, so polling continues.
            if (Amazon.isItAmazon())
            {
                return;
            }

            try
            {
                regID = GCM.GetRegistrationId();
            }
            catch (UnityException)
            {
                // A failed lookup ends polling for this run, but the saved flag stays unset, so
                // registration is tried again on the next launch.
                tokenSent = true;
            }

            if (regID != null && regID != string.Empty)
            {
                tokenSent = true;
                RegisterPushOnDB("android", regID);
            }
        }
    }

    public void RegisterPushOnDB(string platform, string token)
    {
        Debug.LogWarning("RegisterPushOnDB " + platform + " " + token);

        GetWWWCrypt getWWW = GetWWWCrypt.GetInstance();
        SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
        SD.Add("platform", platform);
        SD.Add("token", token);
        getWWW.POST(
            urlRegisterPush,
            SD,
            delegate (SortedDictionary<string, string> SD2)
            {
            },
            delegate ()
            {
            });

        // Set right after the request is issued, whatever its result, since both handlers are
        // empty; later launches skip registration.
        alreadyGetPushToken = true;
        MyPlayerPrefs.SetInt("alreadyGetPushToken", 1);
    }


}
