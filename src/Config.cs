/*
 * A Unity component that holds the app's settings as inspector fields and, at startup, asks a
 * server whether this build's version is current and, when A/B testing is on, for bank tuning
 * values. Awake stores the component as the static instance that GetInstance returns and sets the
 * frame rate; Start then sends both requests through GetWWWCrypt.POST. The version callback sets
 * VersionOK and, when the server rejects the version, shows a confirm dialog that opens the
 * download URL. The bank callback overwrites MaxNrj, freeBuy, the energy tiers and BanqueVersion,
 * and picks a cohort suffix; a failed bank request is retried after two seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Config : MonoBehaviour
{

    public bool FBConnectAvailable;

	#region apps config

	public string AppName = "Otome1";
	public string Bundle = "com.example.app2";
	public string iOSID = string.Empty;
	public string supportEmail = "support@studio.example";
	public string raterEmail = "opinion@studio.example";
    public Color HighlightedButtonColor;
    public string urlCheckVersion = "gateway.php?action=version";
	[HideInInspector] public bool VersionOK;
	public string WinVersion = "0.1", MacVersion = "0.1"; 
	[HideInInspector] public string versionDLUrl = string.Empty;

	#endregion

	public string host = "http://common.example/";
	[Tooltip("Utiliser uniquement sur l'editor")]
	public bool useHost2, useHost3;
	[Tooltip("Utiliser uniquement sur l'editor")]
	public string host2 = "http://localhost:12080/";
	public string host3 = "http://test-story.example/dev/";
	public GameObject ViralPic;
	public GameObject timerBar, timerRedScreen;
	public int fps = 60;
	public int MaxNrj = 150;
    public int ChapitreMax = 1;
	public string CryptoKey = "YOUR_CRYPTO_KEY";
	public string apps = "apps1";

	//Chaine a mettre en debut de champ de product pour pouvoir le valider sur Apple store ET Google play
	[Tooltip("Il faut que cela finisse par un point (.)")]public string inAppRoot = "net.isitlove.cartercorp.gabriel.";

	#region ABTesting
	public bool activateABTesting;
	public string urlAbBanque = "gateway.php?action=ab_get&ab_key=bank";
	public string BanqueWebUrl = "Banque/web.php?user_id={USER_ID}&apps={APPS}&packageName={PACKAGE_NAME}&product={PRODUCT}&histoire={HISTOIRE}&chapitre={CHAPITRE}&scene={SCENE}&phrase={PHRASE}";
	public string abBanque = string.Empty;
	public bool abBanqueInit;
	public bool freeBuy;
	public int[] BanquePalierEnergie;
	public int BanquePalierEnergieEarlybird;
	#endregion

	/// <summary>
	/// Assigned in Awake, so GetInstance returns null until a Config has awoken; if several exist,
	/// the last one to awake is kept.
	/// </summary>
	private static Config instance;

	public bool Connected;

	public GameObject QTEBtn;

	public bool video_jour;
	public bool NoAds;

	public bool saveServer = true;

	public string BanqueVersion = "v1";

	#region Fabric Answers
	public bool NoCallbackNow;
	#endregion

	public string UnityAdsIOSId = "YOUR_UNITY_ADS_IOS_ID";
	public string UnityAdsAndroidId = "YOUR_UNITY_ADS_ANDROID_ID";

	public string crashReportingProjectId = "YOUR_CRASH_REPORTING_PROJECT_ID";

	public string OneSignalAppId = string.Empty;

	public string AdTrialAndroid = "YOUR_ADTRIAL_ANDROID_ID";
	public string AdTrialiOS = "YOUR_ADTRIAL_IOS_ID";

	public static Config GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		// fps is applied only here, so later changes to the field are not reapplied by this class.
		Application.targetFrameRate = fps;
	}

	void Start()
	{
		CheckVersion();
		GetAbBanque();
	}
    
	#region ab_banque
	void GetAbBanque()
	{
		// With A/B testing off no request is sent, so MaxNrj, the energy tiers and the other bank
		// fields keep their inspector values.
		if (!activateABTesting)
			return;

		GetWWWCrypt GWC = GetWWWCrypt.GetInstance();
		SortedDictionary<string, string> SD = new SortedDictionary<string, string>();

		// The failure callback schedules a new attempt, so each failed request leads to another
		// two seconds later until one succeeds or activateABTesting is turned off.
		GWC.POST(
			urlAbBanque,
			SD,
			this.CallbackGetAbBanque,
			() => { this.StartCoroutine(this.WaitAndGetAbBanqueAgain()); });
	}

	public void CallbackGetAbBanque(SortedDictionary<string, string> SD2)
	{
		// freeBuy becomes true only when the server sends "0"; any other value sets it false, and
		// a missing key leaves it unchanged.
		if (SD2.ContainsKey("freebuy"))
			freeBuy = SD2["freebuy"] == "0";

        if (SD2.ContainsKey("max_nrj"))
            MaxNrj = int.Parse(SD2["max_nrj"]);

		// The palier1 key alone gates reading palier0 to palier5 and palier_early, each through
		// the indexer and int.Parse, so all of them must be present and numeric;
		// BanquePalierEnergie needs at least six slots, and eight when palier6 and palier7 are
		// sent.
		if (SD2.ContainsKey("palier1")) {
			BanquePalierEnergie [0] = int.Parse (SD2 ["palier0"]);
			BanquePalierEnergie [1] = int.Parse (SD2 ["palier1"]);
			BanquePalierEnergie [2] = int.Parse (SD2 ["palier2"]);
			BanquePalierEnergie [3] = int.Parse (SD2 ["palier3"]);
			BanquePalierEnergie [4] = int.Parse (SD2 ["palier4"]);
			BanquePalierEnergie [5] = int.Parse (SD2 ["palier5"]);
			BanquePalierEnergieEarlybird = int.Parse (SD2 ["palier_early"]);
		}
		if (SD2.ContainsKey ("palier6")) 
		{
            BanquePalierEnergie[6] = int.Parse(SD2["palier6"]);
		}

		if (SD2.ContainsKey ("palier7")) 
		{
            BanquePalierEnergie[7] = int.Parse(SD2["palier7"]);
		}

		if (SD2.ContainsKey("bv") && SD2["bv"] == "v2")
			BanqueVersion = "v2";

		// The cohort is reset to the default before cohorte is read, so a missing or unrecognised
		// cohorte leaves abBanque empty.
		abBanqueInit = true;
		abBanque = string.Empty;

		if (!activateABTesting)
			return;

		// Example: cohorte "2" gives abBanque "b", "3" gives "c", and "1" keeps the empty default.
		if (SD2.ContainsKey("cohorte"))
		{
			if (SD2["cohorte"] == "1")
			{
				abBanqueInit = true;
				abBanque = string.Empty;
			}
			else if (SD2["cohorte"] == "2")
			{
				abBanqueInit = true;
				abBanque = "b";
			}
			else if (SD2["cohorte"] == "3")
			{
				abBanqueInit = true;
				abBanque = "c";
			}
		}
	}

	IEnumerator WaitAndGetAbBanqueAgain()
	{
		if (!activateABTesting)
			yield break;
		
		yield return new WaitForSeconds(2f);

		GetAbBanque();
	}
	#endregion

	#region version
	void CheckVersion()
	{
		GetWWWCrypt GWC = GetWWWCrypt.GetInstance();
		SortedDictionary<string, string> SD = new SortedDictionary<string, string>();

		// The platform is always sent as "android", whatever platform the build runs on.
		SD.Add("platform", "android");
		SD.Add("version", CurrentBundleVersion.shortVersion);

		// The failure callback does nothing, so a failed version check is not retried and
		// VersionOK keeps its current value.
		GWC.POST(
			urlCheckVersion,
			SD,
			this.CallbackCheckVersion,
			() =>
			{
			});
	}

	public void CallbackCheckVersion(SortedDictionary<string, string> SD2)
	{
		// Without a version_ok key, VersionOK is left as it was, which is false unless it has been
		// set elsewhere.
		if (SD2.ContainsKey("version_ok"))
		{
			Debug.LogWarning("Version " + CurrentBundleVersion.shortVersion);
			if (SD2["version_ok"] == "0")
			{
				versionDLUrl = SD2["version_url"];
				Debug.Log("-->" + GetInstance().versionDLUrl);
				// The confirm action reads versionDLUrl through the static instance when the user
				// accepts, not when the dialog is shown.
				Confirm.GetInstance().Display(() =>
					{
						Debug.Log("---->" + GetInstance().versionDLUrl);
						Application.OpenURL(GetInstance().versionDLUrl);
					},
					i18n.GetInstance().getTranslation("VERSION_OUT_OF_DATE"));
				VersionOK = false;
			}
			else VersionOK = true;
		}
	}
	#endregion

	public static string LangFallBack = "FR";
}
