/*
 * Drives an interactive story one screen at a time. It asks a server gateway for the player's
 * chapter, scene and phrase, wraps the returned row fragments into one JSON document for
 * HistoireDB, and renders the current row as layered backgrounds, characters, foregrounds, sounds
 * and one of several panels: dialogue, choice, input, viral, time or cutscene. Every player action
 * (tap, choice, QTE, timer expiry, input submit, long-story button) goes through next, which
 * spends energy and gets the next screen's data in the Energie callback; nextCallback then reloads
 * through CallbackLoadAndPlayScreen. Update runs the typewriter text, the choice timer and the
 * cutscene/QTE clock each frame. Shared state is ecran/previousEcran, the position numbers,
 * hashTokens for $-token substitution and layer objects kept between screens, and Start must set
 * these up before the first screen loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Runtime.InteropServices;
using SimpleJSON;

/// <summary>
/// Classe qui contient la logique pour les histoires Google Form
/// </summary>
public class HistoireGoogleFU : MonoBehaviour
{
    /// <summary>
    /// Instance de la classe HistoireGoogleFU
    /// </summary>
	private static HistoireGoogleFU Instance;
    /// <summary>
    /// Permet de savoir si nous avons déjà cliqué sur le bouton "Suivant"
    /// </summary>
    public bool nextInProgress;
    /// <summary>
    /// Permet d'arrêter un effet (fade in, out, translate)
    /// </summary>
	private bool tw_off = false;

    /// <summary>
    /// Row store for the shown screens: each server reply is passed to H.LoadJSON, and rows are
    /// read with GetRow using keys like PHRASE_chapitre_scene_phrase, e.g. PHRASE_3_2_7.
    /// </summary>
    public HistoireDB H;

	/// <summary>
	/// Contient le nom de l'histoire (Otome-histoire1, Otome-histoire7, etc.)
	/// </summary>
    public string histoire = "Otome-histoire1";

	/// <summary>
	/// Contient le nom de l'histoire de secours.
	/// </summary>
	public string histoireFallback = "Otome-histoire1";

	/// <summary>
	/// Numéro du chapitre où se trouve l'utilisateur.
	/// </summary>
	[HideInInspector]
    public int chapitre = 1;

	/// <summary>
	/// Numéro de la scène où se trouve l'utilisateur.
	/// </summary>
	[HideInInspector]
    public int scene = 1;

	/// <summary>
	/// Numéro de la phrase où se trouve l'utilisateur.
	/// </summary>
	[HideInInspector]
    public int phrase = 1;

	/// <summary>
	/// Phrase number of the second option on a choice screen; ClickOnChoix with pid 1 moves phrase
	/// to it, and DisplayInterfaceGUI labels its text B).
	/// </summary>
	[HideInInspector]
    public int phrase2;

	/// <summary>
	/// Panel mode set in CallbackLoadAndPlayScreen: "choix" when the reply carried an alternative
	/// row, otherwise viral, time, input, cutscene or dialogue from EcranType. DisplayInterfaceGUI
	/// and TypeWriterEffect branch on it.
	/// </summary>
	[HideInInspector]
    public string ecranType = "dialogue";

	/// <summary>
	/// Url pour obtenir les informations concernant l'histoire où l'utilisateur se trouve. Chapitre, scène, phrase... 
	/// </summary>
    public string urlGetProgressAndInfo = "gateway.php?action=histoire_progress";

    /// <summary>
    /// Contient toutes les informations de l'histoire où l'utilisateur se trouve
    /// </summary>
	[HideInInspector]
    public HistoireDBRow ecran;
    /// <summary>
    /// Row shown before the current one, set in nextCallback. Calques compares it with ecran to
    /// keep unchanged layers, and nextCallback credits its _INFLUENCE. It is null until the first
    /// advance, which makes every layer be created.
    /// </summary>
    [HideInInspector]
    public HistoireDBRow previousEcran;

	/// <summary>
	/// Receives the Shake message when a row has _VIBRATIONIMAGE.
	/// </summary>
	public GameObject MainCamera;
	/// <summary>
	/// Parents under which Calque.AddCalque creates the background, foreground and character
	/// layers.
	/// </summary>
	public GameObject Backgrounds;
	public GameObject Foregrounds;
	public GameObject Characters;

	/// <summary>
	/// Live layer objects for the four background, foreground and character slots. They persist
	/// between screens and are destroyed only when their image changes or the slot becomes empty.
	/// BG_tmp holds the crossfade copy made in Calques and is destroyed at the start of the next
	/// Calques.
	/// </summary>
	private GameObject BG1, BG2, BG3, BG4, BG_tmp;
	private GameObject FG1, FG2, FG3, FG4;
	private GameObject CH1, CH2, CH3, CH4;
	/// <summary>
	/// Black bars created for a cutscene and animated out by Update two seconds before it ends.
	/// </summary>
	private GameObject CUTSCENE_HAUT, CUTSCENE_BAS;
    /// <summary>
    /// Set when a background slot just crossfaded between its blurred and sharp versions; the next
    /// Calques then forces that slot to be rebuilt and empties the previous row's fade value for
    /// it.
    /// </summary>
    private bool BG1Transition, BG2Transition, BG3Transition, BG4Transition;

    /// <summary>
    /// Audio sources. GOSound1 and GOSound1b alternate for track 1, so a new track starts on one
    /// while the other is stopped.
    /// </summary>
    public GameObject GOSound1, GOSound1b, GOSound2, GOSound3, GOSound4;
	/// <summary>
	/// Names of the tracks currently playing on each channel, compared with the next row so the
	/// same track is not restarted.
	/// </summary>
	string Sound1;
	string Sound2;
	string Sound3;
	string Sound4;
    /// <summary>
    /// Picks which of GOSound1 or GOSound1b receives the next new track 1; flipped after each
    /// change.
    /// </summary>
    bool Sound1b;

    /// <summary>
    /// Set by nextCallback when the row left had _NEXT "-2". CallbackLoadAndPlayScreen then opens
    /// the chapter popup instead of its own fade, and DisplayNewChapitre clears it.
    /// </summary>
    public bool MustDisplayNewChapter;

    /// <summary>
    /// Effet de texte. Nombre de caractères par seconde
    /// </summary>
    public float tw_charsPerSecond = 20;
	/// <summary>
	/// Effet de texte. Temps écoulé (depuis l'apparition de la scène, etc.)
	/// </summary>
	float effect_timeElapsed = 0f;
    /// <summary>
    /// Permet de savoir si l'effet de texte est arrivé à son terme (texte visible entièrement)
    /// </summary>
    public bool tw_finish = false;
    /// <summary>
    /// Texte actuellement affiché à l'écran concernant les histoires. Utile pour l'effet de texte.
    /// </summary>
	string textOnScreen = string.Empty;

	/// <summary>
	/// Same Text as PnjTexteUILabel; Update writes the typewriter text into it every frame.
	/// </summary>
	Text PnjTexteText;

    /// <summary>
    /// bTimer_choix means a timer row's countdown is running, bTimer_choix_done that its expiry
    /// jump already fired, bTimer_ecran_rouge that the red warning started.
    /// CallbackLoadAndPlayScreen resets all three for each screen.
    /// </summary>
    public bool bTimer_choix;
    public bool bTimer_choix_done;
    public bool bTimer_ecran_rouge;
    /// <summary>
    /// Seconds added by Update while bTimer_choix is set; compared with the duration in the row's
    /// _TYPE.
    /// </summary>
    float timer_choix;

	// =====================================================
	// = GUI																						=
	// =====================================================

	public GameObject GainImagePopup;
    /// <summary>
    /// Gateway action posted by GainImage with the unlocked image name.
    /// </summary>
    public string urlUnlockImage = "gateway.php?action=imagegain_unlock";
    public string urlGetUnlockedImage = "gateway.php?action=imagegain_get";
    /// <summary>
    /// Image names mapped to 1 once GainImage has unlocked them; created empty in Start.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, int> hashImagesGains;
    [HideInInspector]
    public Dictionary<string, string> hashImagesGainsCondition;
    [HideInInspector]
    public Dictionary<string, string> hashImagesGainsConditionDesc;
    [HideInInspector]
    public List<string> arrImagesGains;

    /// <summary>
    /// Root searched by child path in GetReferenceGUI and SubmitInputPnjTexte; the named children
    /// must exist or the Find result is null and the next call on it throws.
    /// </summary>
    public GameObject InterfaceGUI;
	/// <summary>
	/// The five panels; DisplayInterfaceGUI activates exactly one of them per screen, or none
	/// during a cutscene.
	/// </summary>
	private GameObject PnjChoixGO;
	private GameObject PnjTexteGO;
	private GameObject PnjInputGO;
	private GameObject PnjViralGO;
	private GameObject PnjTimeGO;
    /// <summary>
    /// Popups opened from a row's _TYPE: PopupSecretGO for histoiresecrete, PopupLongueGO and
    /// PopupLongueConfirmGO for secret, PopupNewChapitre at a chapter change. BtnPopupLongStoryGO
    /// is shown only on a secret row.
    /// </summary>
    public GameObject PopupSecretGO;
	public GameObject PopupLongueGO;
	public GameObject PopupLongueConfirmGO;
    public GameObject PopupNewChapitre;
    public GameObject BtnPopupLongStoryGO;

    private Text PnjNameUILabel;
	private Text PnjTexteChoix1UILabel;
	private Text PnjTexteChoix2UILabel;
	private Text PnjTexteUILabel;
	private Text PnjViralUILabel;
	private Text PnjTimeUILabel;
	/// <summary>
	/// Its Decrease call gates every advance; the callback receives the server data for the next
	/// screen.
	/// </summary>
	public Energie EnergieScript;
    public GameObject AlertTextPopup;

	/// <summary>
	/// For a time screen: TimeConsumingTimeStamp is the server-time second when the wait ends and
	/// TimeConsumingNbFilleulObjective the referral count to reach. Both are stored per screen in
	/// MyPlayerPrefs.
	/// </summary>
	[HideInInspector]
	public int TimeConsumingNbFilleulObjective;
	[HideInInspector]
	public int TimeConsumingTimeStamp;
	/// <summary>
	/// Current referral count from Joueur.GetNbFilleuls; the objective is this plus
	/// TimeConsumingNbFilleulStep, e.g. 3 + 5 = 8. TimeConsumingTimeInHours sets the wait: 20 hours
	/// is 72000 seconds.
	/// </summary>
	public int TimeConsumingNbFilleul;
	public int TimeConsumingNbFilleulStep = 5;
	public int TimeConsumingTimeInHours = 20;

	/// <summary>
	/// Cryptage des variables de l'utilisateur.
	/// </summary>
    public string cryptokey = "CRYPTO_KEY_PLACEHOLDER";

    /// <summary>
    /// Runs before Start, so GetInstance already answers when other objects start, and the pref
    /// keys and ObscuredPrefs key are set before any pref is read.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        MyPlayerPrefs.LoadKeys();

        ObscuredPrefs.SetNewCryptoKey(cryptokey);
    }

    // static updater to return the singleton instance.
    public static HistoireGoogleFU GetInstance()
    {
        return Instance;
    } 

	/// <summary>
	/// Order matters: panel references and hashTokens must exist before LoadTokens fills the tokens
	/// and before the first screen is requested half a second later.
	/// </summary>
	void Start ()
    {
		GetReferenceGUI();
		hashTokens = new Dictionary<string, string>();
        hashImagesGains = new Dictionary<string, int>();
        hashImagesGainsCondition = new Dictionary<string, string>();
        hashImagesGainsConditionDesc = new Dictionary<string, string>();
        arrImagesGains = new List<string>();

		H = new HistoireDB();
		LoadTokens();
		StartCoroutine(WaitAndLoadNextScreen(0.5f));
	}

    IEnumerator WaitAndLoadNextScreen(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        LoadAndPlayScreen();
    }

    /// <summary>
    /// True until the first screen loads. That screen always gets the FadeOut; later ones get it
    /// only at phrase 1.
    /// </summary>
    private bool firstPhraseSession = true;

    /// <summary>
    /// Posts the current language to the progress action. The reply carries the position numbers,
    /// the influence and JSON row fragments: info is the current row, alternative the second choice
    /// row, secret an extra row. They are joined into one array, e.g. {"HistoireDB":[{…},{…}]}, so
    /// H loads them together. On failure an alert sends the player back to the Main scene.
    /// </summary>
    public void LoadAndPlayScreen()
    {

        GetWWWCrypt W = GetWWWCrypt.GetInstance();

        SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
        SD.Add("langue",i18n.GetInstance().GetLangue());
        W.POST(urlGetProgressAndInfo, SD, SD2 =>
        {
            // int.Parse throws if a key is missing or not numeric, and then nothing loads.
            chapitre = int.Parse(SD2["chapitre"]);
            scene = int.Parse(SD2["scene"]);
            phrase = int.Parse(SD2["phrase"]);
            phrase2 = int.Parse(SD2["phrase2"]);
            influenceServer = int.Parse(SD2["influence"]);

			string json = "{\"HistoireDB\":[";
			json += SD2["info"];
            bool choix = false;
            // An alternative row marks a choice screen; the flag makes CallbackLoadAndPlayScreen
            // use the choix panel whatever the row's _TYPE.
            if (SD2.ContainsKey("alternative")) {
                choix = true;
                json += ",";
                json += SD2["alternative"];
            }
			if (SD2.ContainsKey("secret")) {
				json += ",";
				json += SD2["secret"];
			}
			
            json += "]}";

			CallbackLoadAndPlayScreen(choix, json);

		}, () =>
		{
            Alert.GetInstance().Display(() =>
                {
                    Application.LoadLevelAsync("Main");
                },i18n.GetInstance().getTranslation("ERROR_CONNEXION_SERVER"));
		});
	}

    /// <summary>
    /// Shared end of both load paths: loads the rows, picks the panel type, substitutes tokens,
    /// resets the typewriter and timer state, stops the heartbeat sound, then builds the screen via
    /// Calques. The timer reset comes first so the red overlay and bar of a previous timed screen
    /// are hidden before the new one shows.
    /// </summary>
    private void CallbackLoadAndPlayScreen(bool choix, string str)
    {
        H.LoadJSON(str);

        bool justStartGame = false;
        if (firstPhraseSession)
        {
            firstPhraseSession = false;
            justStartGame = true;
            StartCoroutine(FadeOut.GetInstance().Display());
        }

        if (choix) {
            ecranType = "choix";
		} else {
			ecranType = EcranType(chapitre, scene, phrase);
		}
        // Current row key; chapitre 2, scene 4, phrase 1 gives PHRASE_2_4_1. ReplaceTokens
        // rewrites _PNJ and _TEXT from their _BASE fields, so substitution can be repeated on the
        // same row.
        ecran = H.GetRow("PHRASE_" + chapitre + "_" + scene + "_" + phrase);
        ecran = ReplaceTokens(ecran);
        // Zero elapsed time restarts the typewriter from the first character; tw_finish false
        // keeps the full text hidden until Update reaches its length.
        effect_timeElapsed = 0f;
        tw_finish = false;
        bTimer_choix = false;
        bTimer_choix_done = false;
		bTimer_ecran_rouge = false;
		Config.GetInstance().timerRedScreen.GetComponent<TweenUIRedAlpha>().pingPong = false;
		Config.GetInstance().timerBar.SetActive(false);
		Config.GetInstance().timerRedScreen.SetActive(false);
		SoundManager.StopSound(GameObject.Find("Sounds/Sound_ui"));
		timer_choix = 0f;

        Calques(ecran);

        // Chapter fade only for a first phrase that is neither the session's first screen, which
        // already faded, nor one followed by the chapter popup.
        if(phrase==1 && !justStartGame && !MustDisplayNewChapter)
        {
            StartCoroutine(FadeOut.GetInstance().Display());            
        }

        if(MustDisplayNewChapter)
        {
            DisplayNewChapitre();
        }
    }

	// =================================================

	void next(HistoireDBRow e)
    {
        // Single entry point for advancing. nextInProgress blocks re-entry, and each early return
        // clears it so the player can tap again. The checks run in order: no screen, end marker
        // -5, -2 at the last chapter, offline, outdated version; energy is spent only after all
        // pass.
        if (nextInProgress) { 
            return;
        } else {
            nextInProgress = true;
        }

        if (ecran == null)
        {
            nextInProgress = false;
            return;
        }
        else
        {
            // A _NEXT of -5 shows the end-of-story alert and sends nothing.
            if (ecran._NEXT == "-5")
            {
                Alert.GetInstance().Display(() => {}, i18n.GetInstance().getTranslation("FIN_ACTUELLE_HISTOIRE"));
                nextInProgress = false;
                return;
            }
        }
        // A _NEXT of -2 is refused at the last chapter; with ChapitreMax 10, chapitre 10 shows the
        // same end alert.
        if (ecran._NEXT == "-2")
        {
            if (chapitre >= Config.GetInstance().ChapitreMax)
            {
                Alert.GetInstance().Display(() => { }, i18n.GetInstance().getTranslation("FIN_ACTUELLE_HISTOIRE"));
                nextInProgress = false;
                return;
            }
        }

        if(!Config.GetInstance().Connected)
        {
            Alert.GetInstance().Display(() => { }, i18n.GetInstance().getTranslation("CONNEXION_EN_COURS"));
            nextInProgress = false;
            return;
        }

		if(!Config.GetInstance().VersionOK)
		{
			// Confirm opens the download URL; the advance is cancelled in either case.
			Confirm.GetInstance().Display(() => {
				Application.OpenURL(Config.GetInstance().versionDLUrl);
			}, i18n.GetInstance().getTranslation("VERSION_OUT_OF_DATE"));
			nextInProgress = false;
			return;
		}

        MyGameAnalytics.GetInstance().LogScreen("Story");

		// The server reply for the next screen comes back through the energy decrease callback.
		// The flag stays set until nextCallback has loaded the new screen, so a tap during the
		// fades spends nothing.
		EnergieScript.Decrease((SD2)=>{
            StartCoroutine(nextCallback(SD2));
		});
	}

    /// <summary>
    /// Coroutine run with the server reply. It ends running tweens, tracks progress with the old
    /// position before the reply overwrites it, plays a 2-second fade for a -2 or -1 row, then
    /// keeps the row left as previousEcran, parses the new position, rebuilds the JSON as
    /// LoadAndPlayScreen does and loads it.
    /// </summary>
    IEnumerator nextCallback(SortedDictionary<string, string> SD2)
    {
        if (SD2.ContainsKey("ok") && SD2["ok"] == "0")
        {
            yield return 1;
        }
        // Re-enables Update's typewriter, which the choice, QTE and timer handlers turned off.
        tw_off = false;
        EndEffectNOW();

        FBCaller.GetInstance().TrackLevel(chapitre);
        // With the default story, chapitre 2, scene 3, phrase 7 is tracked as
        // Progress:Otome-histoire1:02:03:07.
        MyGameAnalytics.GetInstance().TrackProgress("Progress:" + histoire + ":" + chapitre.ToString("00") + ":" + scene.ToString("00") + ":" + phrase.ToString("00"));

        // Uses the old position, so this fires when leaving phrase 1 of chapter 2.
        if (chapitre == 2 && phrase == 1) FBCaller.GetInstance().TrackTutorial();

        if (ecran._NEXT == "-2") {

            FadeOut.GetInstance().RestoreFader();

            // Set before loading so CallbackLoadAndPlayScreen opens the chapter popup and skips
            // its own fade. The 2-second wait matches the fade-in duration, so the new screen
            // loads after it completes.
            MustDisplayNewChapter = true;
            Fader.Instance.FadeIn(2.0f).FadeOut(2.0f);
            yield return new WaitForSeconds(2.0f);

		} else if (ecran._NEXT == "-1") {

            FadeOut.GetInstance().RestoreFader();

            Fader.Instance.FadeIn(2.0f);
			yield return new WaitForSeconds(2.0f);

		}

		// Must precede CallbackLoadAndPlayScreen, because Calques compares the new row with this
		// one.
		previousEcran = ecran;
        
        chapitre = int.Parse(SD2["chapitre"]);
        scene = int.Parse(SD2["scene"]);
        phrase = int.Parse(SD2["phrase"]);
        phrase2 = int.Parse(SD2["phrase2"]);
        influenceServer = int.Parse(SD2["influence"]);

		string json = "{\"HistoireDB\":[";
		json += SD2["info"];
		bool choix = false;
		if(SD2.ContainsKey("alternative")) {
			choix = true;
			json += ",";
			json += SD2["alternative"];
		}
		if(SD2.ContainsKey("secret")) {
			json += ",";
			json += SD2["secret"];
		}

		json += "]}";

        CallbackLoadAndPlayScreen(choix, json);

        // Influence is added after loading, from previousEcran: the row the player acted on (the
        // chosen answer), not the new screen.
        if (previousEcran._INFLUENCE != 0)
        {
            // Stored per chapter under keys like influence_Otome-histoire1_chapitre_3; a stored 4
            // and a row influence of -2 store 2.
            int newInfluence = MyPlayerPrefs.GetInt("influence_" + histoire + "_chapitre_" + previousEcran._CHAPITRE, 0);
            newInfluence += previousEcran._INFLUENCE;
            MyPlayerPrefs.SetInt("influence_" + histoire + "_chapitre_" + previousEcran._CHAPITRE, newInfluence);
        }

        // The image gain checked is the newly loaded row's, not the row the player left.
        StartCoroutine(GainImage(ecran));
        nextInProgress = false;
	}

	// =====================================================
	// = Interactions																	=
	// =====================================================

	public void ClickOnPnjTexte(){
        // A first tap while the text is typing skips to its end by pushing elapsed time far past
        // any length (1,000,000 s × 20 chars/s); the next tap advances.
        if (tw_finish)
        {
            next(ecran);
        }
        else
        {
            effect_timeElapsed = 1000000;
        }
	}

	/// <summary>
	/// Overwrites the row's _NEXT with the chosen phrase id, so the end checks in next test that id
	/// rather than the row's own value.
	/// </summary>
	public void ClickOnLongStory(int phraseId){
		ecran._NEXT = "" + phraseId;
		next(ecran);
	}

	/// <summary>
	/// pid 1 selects the second option by moving phrase to phrase2; any other pid keeps phrase, the
	/// first option. ecran becomes that option's row, so its _NEXT and _INFLUENCE drive the
	/// advance. tw_off pauses Update's typewriter until nextCallback clears it.
	/// </summary>
	public void ClickOnChoix(int pid){
		tw_off = true;
		if(pid==1){
			phrase = phrase2;
		}
		ecran = H.GetRow("PHRASE_" + chapitre + "_" + scene + "_" + phrase);
		next(ecran);
	}

	/// <summary>
	/// Called from Update when every QTE of a cutscene was tapped; the jump target replaces _NEXT.
	/// </summary>
	public void ClickOnQTE(int phraseId){
		tw_off = true;
		ecran._NEXT = phraseId.ToString();
		next(ecran);
	}
	/// <summary>
	/// Called from TypeWriterEffect when a timer row's countdown expires; the last _TYPE item
	/// replaces _NEXT.
	/// </summary>
	public void ClickTimer(int phraseId){
		tw_off = true;
		ecran._NEXT = phraseId.ToString();
		next(ecran);
	}

    
	/// <summary>
	/// Saves the typed text under the row's _VAR name, then empties both the displayed Text and the
	/// InputField value so the next input screen starts blank.
	/// </summary>
	public void SubmitInputPnjTexte(){
		Text PnjInputGOText = InterfaceGUI.transform.Find("PnjInput/InputField/Text").GetComponent<Text>();
        
		SaveInput(ecran._VAR, PnjInputGOText.text);

		InterfaceGUI.transform.Find("PnjInput/InputField/Text").GetComponent<Text>().text = string.Empty;    
		InterfaceGUI.transform.Find("PnjInput/InputField").GetComponent<InputField>().text = string.Empty;
        
		next(ecran);
	}
    
    // =================================================
    // = Update																	=
    // =====================================================
    public bool inCutScene = false;
    /// <summary>
    /// Set once the closing bar animation starts, so it is launched once per cutscene.
    /// </summary>
    bool outCutscene;
    /// <summary>
    /// Seconds left in the cutscene, from the number after the comma in _TYPE; "cutscene,8" gives
    /// 8.
    /// </summary>
    float CutSceneDuration= -1;
    /// <summary>
    /// Hidden while a cutscene plays and shown again when it ends.
    /// </summary>
    public GameObject[] cutSceneHideGO;
    /// <summary>
    /// Seconds since the cutscene started; QTE windows are checked against it.
    /// </summary>
    float timeInScreen;
    /// <summary>
    /// QTEs parsed from the row's _QTE; QTEPid is the phrase jumped to when all of them were
    /// tapped.
    /// </summary>
    List<QTE> QTEList;
    int QTEPid;

    /// <summary>
    /// Two independent parts: the typewriter and choice timer run whenever a screen is loaded and
    /// tw_off is unset; the cutscene clock counts down and, at zero, shows the hidden objects again
    /// and advances. The advance goes through next, so calls repeated on later frames are ignored
    /// while nextInProgress is set.
    /// </summary>
    void Update(){

		if(ecran!=null && !tw_off) {
				
			effect_timeElapsed += Time.deltaTime;
				
			if(bTimer_choix){
			  timer_choix+=Time.deltaTime;
			}
				
			TypeWriterEffect();

			PnjTexteText.text = textOnScreen;
		}
        
		if(inCutScene) {
            CutSceneDuration -= Time.deltaTime;
			if(CutSceneDuration <= 0) {
				// Forces the text complete so ClickOnPnjTexte below advances instead of only
				// skipping the typewriter.
				effect_timeElapsed = 1000000;
                for (int i = 0; i < cutSceneHideGO.Length; i++)
                {
                    cutSceneHideGO[i].SetActive(true);
                }
                // The QTE branch needs at least one QTE, all tapped; an empty list counts as
                // failed, so a cutscene without QTEs ends through the normal advance.
                bool isAllQTEtap = true;
                if (QTEList.Count <= 0)
                {
                    isAllQTEtap = false;
                }
                for (int i = 0; i < QTEList.Count; i++)
                {
                    if(!QTEList[i].tapped)
                    {
                        isAllQTEtap = false;
                        break;
                    }
                }

                if (isAllQTEtap)
                {
                    ClickOnQTE(QTEPid);
                }
                else
                {
                    ClickOnPnjTexte();
                }			
			} else if(CutSceneDuration <= 2 && !outCutscene) {
			    // From two seconds before the end, the bars made in Calques get their out effects
			    // once, with mirrored values for the upper and lower bar.
			    outCutscene = true;
			    LaunchEffects(CUTSCENE_HAUT , "out|4", "verticalout|8|9", 0, 11, false, string.Empty);
				LaunchEffects(CUTSCENE_BAS , "out|4", "verticalout|-8|9", 0, -11, false, string.Empty);
			}
            
            // Only the first untapped QTE whose window from _DELAY to _DELAY + _DURATION contains
            // timeInScreen is shown, at _X,_Y, with the seconds left rounded; delay 3 and duration
            // 2 at 4.2 s shows 1.
            timeInScreen+= Time.deltaTime;
            bool btnDisplay = false;
            for (int i = 0; i < QTEList.Count; i++)
            {
                QTE tmpQTE = QTEList[i];
                if (!tmpQTE.tapped && tmpQTE._DELAY <= timeInScreen && tmpQTE._DELAY + tmpQTE._DURATION >= timeInScreen)
                {
                    btnDisplay = true;
                    GameObject QTEBtnTmp = Config.GetInstance().QTEBtn;
                    QTEBtnTmp.SetActive(true);
                    QTEBtnTmp.GetComponent<RectTransform>().localPosition = new Vector2(tmpQTE._X,  tmpQTE._Y);
                    QTEBtnTmp.transform.Find("Text").GetComponent<Text>().text = Mathf.Round(tmpQTE._DELAY + tmpQTE._DURATION - timeInScreen).ToString();
                    break;
                }
            }
            if (!btnDisplay)
            {
				Config.GetInstance().QTEBtn.SetActive(false);
            }
		}
    }

    public void TapOnQTE()
    {
        for (int i = 0; i < QTEList.Count; i++)
        {
            QTE tmpQTE = QTEList[i];
            // A tap goes to the first live QTE not yet tapped, the one Update shows.
            if (!tmpQTE.tapped && tmpQTE._DELAY <= timeInScreen && tmpQTE._DELAY + tmpQTE._DURATION >= timeInScreen)
            {
                // Marks the QTE hit and hides the button; on the next frame Update shows the
                // following live QTE, if any.
                tmpQTE.tapped = true;
				Config.GetInstance().QTEBtn.SetActive(false);
                break;
            }
        }

    }

	/// <summary>
	/// Permet de faire un effet machine à écrire.
	/// </summary>
	void TypeWriterEffect() {

        // Text counts as complete on choice screens, on rows without text, or once elapsed × chars
        // per second exceeds its length; 50 characters at 20/s complete after 2.5 s. Once
        // complete, a timer row starts its bar; while it runs, the last four seconds start the red
        // pulse and heartbeat, and expiry calls ClickTimer.
        if (ecranType == "choix")
        {
            tw_finish = true;
        } else if (ecran._TEXT == null) {
			tw_finish = true;
		}else if(effect_timeElapsed * tw_charsPerSecond > ecran._TEXT.Length){
            tw_finish=true;
		}

        if(tw_finish)
        {
            // A timer _TYPE is split on commas: item 1 is the duration in seconds, the last item
            // the phrase id for expiry. "timer,10,42" runs 10 s, turns red after 6 s and jumps to
            // 42.
            string[] EcranType = ecran._TYPE.Split(",".ToCharArray());
            if (bTimer_choix)
            {
                if (!bTimer_ecran_rouge && timer_choix > float.Parse(EcranType[1]) - 4)
                {
                    bTimer_ecran_rouge = true;
                    Config.GetInstance().timerRedScreen.SetActive(true);
                    SoundManager.PlaySound(GameObject.Find("Sounds/Sound_ui"), "coeur", 1.0f);
                    Config.GetInstance().timerRedScreen.GetComponent<Image>().color = new Color(197f / 255f, 26f / 255f, 34f / 255f, 42f / 255f);
					Config.GetInstance().timerRedScreen.GetComponent<TweenUIRedAlpha>().Destination = 0f;
					Config.GetInstance().timerRedScreen.GetComponent<TweenUIRedAlpha>().Origine = 42f / 255f;
					Config.GetInstance().timerRedScreen.GetComponent<TweenUIRedAlpha>().Duration = 0.8f;
                    Config.GetInstance().timerRedScreen.GetComponent<TweenUIRedAlpha>().pingPong = true;
                    Config.GetInstance().timerRedScreen.GetComponent<TweenUIRedAlpha>().PlayForward();
                    Config.GetInstance().timerRedScreen.transform.Find("fill").gameObject.GetComponent<TweenUIScale>().PlayForward();

                }
				// bTimer_choix_done makes the jump fire once, as Update keeps calling this method.
				if (!bTimer_choix_done && timer_choix > float.Parse(EcranType[1]))
                {
                    ClickTimer(int.Parse(EcranType[EcranType.Length-1]));
                    bTimer_choix_done = true;
                }
			}else{
				// Starts the countdown on the first frame the text is complete; bTimer_choix then
				// keeps this branch from restarting it. The bar is reset to full scale before its
				// tween plays for the duration.
				if(EcranType[0]=="timer"){
					bTimer_choix = true;
					Config.GetInstance().timerBar.SetActive(true);
					Config.GetInstance().timerBar.transform.Find("fill").localScale = new Vector3(1, 1, 1);
					Config.GetInstance().timerBar.transform.Find("fill").gameObject.GetComponent<TweenUIScale>().Duration = float.Parse(EcranType[1]);
					Config.GetInstance().timerBar.transform.Find("fill").gameObject.GetComponent<TweenUIScale>().PlayForward();
				}
			}
            textOnScreen = ecran._TEXT;
        }
        else
        {
            // The cast truncates: 1.99 s × 20 = 39.8 shows 39 characters.
            textOnScreen = ecran._TEXT.Substring(0, (int)(effect_timeElapsed * tw_charsPerSecond));
        }
	}

    /// <summary>
    /// Strips $ from both, since tokens appear as $name in text, and trims the value. It is stored
    /// in MyPlayerPrefs, in hashTokens so later rows show it at once, and through Token.Save.
    /// </summary>
    void SaveInput(string varName, string varValue)
    {
        varValue = varValue.Replace("$", string.Empty).Trim();
        varName = varName.Replace("$", string.Empty);

        MyPlayerPrefs.SetString(varName, varValue);
        hashTokens[varName] = varValue;

        Token.Save(varName, varValue);
    }

	// =================================================

	// Tokens
	Dictionary<string, string> hashTokens;
    /// <summary>
    /// Replaces each $key with its value, one key after another. Null or empty input is returned
    /// unchanged. With firstname set to A, "Bonjour $firstname" becomes "Bonjour A".
    /// </summary>
    public string ReplaceTokensInString(string str)
    {
        string s = str;
        if (s == null || s == string.Empty)
        {
            return s;
        }
        foreach (string k in hashTokens.Keys)
        {
            s = s.Replace("$" + k, hashTokens[k]);
        }
		return s;
    }

    /// <summary>
    /// Stops all iTween animations so the old screen's effects do not run into the new one; a Unity
    /// exception is logged instead of stopping the advance.
    /// </summary>
    void EndEffectNOW() {
		try {
			iTween.Stop();
		} catch(UnityEngine.UnityException e){
			Debug.LogError (e);
		}
	}

    /// <summary>
    /// Acts only when the row names an image gain: marks it unlocked in prefs and hashImagesGains,
    /// loads its sprite from Resources GAIN/&lt;name&gt;, slides the popup in and selects its share
    /// button. After a zero-second wait it starts the fill effect and posts the unlock, ignoring
    /// the reply.
    /// </summary>
    IEnumerator GainImage(HistoireDBRow e)
    {
        if (e._IMAGEGAIN != null && e._IMAGEGAIN != string.Empty)
        {
            string name = e._IMAGEGAIN;

            MyPlayerPrefs.SetInt("imagegain_" + name, 1);
            hashImagesGains[name] = 1;

            GameObject go = GainImagePopup.transform.Find("Image").gameObject;
            Sprite sprite = Resources.Load("GAIN/" + name, typeof(Sprite)) as Sprite;
            go.GetComponent<Image>().sprite = sprite;

            GainImagePopup.SetActive(true);
            GainImagePopup.GetComponent<TweenUIPosition>().PlayForward();
            
            EventSystem.current.SetSelectedGameObject(GainImagePopup.transform.Find("ShareBtn").gameObject);

            yield return new WaitForSeconds(0);
            
            
            go.GetComponent<ImageFill>().FillItStart();
            
            GetWWWCrypt W = GetWWWCrypt.GetInstance();
            SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
            SD.Add("image", name);
            W.POST(urlUnlockImage, SD, SD2 =>
            {
               
             
            }, () =>
            {
            
            });
        }
    }

	/// <summary>
	/// Clears the flag so the popup shows once, sets the title for the new chapitre, opens the
	/// connect popup from chapter 2 on when no Facebook user id is known, and records the chapter
	/// through MyGPGS, MyPlayerPrefs and AppsFlyerTracking.
	/// </summary>
	void DisplayNewChapitre(){
        MustDisplayNewChapter = false;
        PopupNewChapitre.SetActive(true);
        PopupNewChapitre.transform.Find("Text").GetComponent<Text>().text = ChangeChapitre.ChapitreTitre(chapitre);
        
        EventSystem.current.SetSelectedGameObject(PopupNewChapitre);


        if (Config.GetInstance().FBConnectAvailable && chapitre > 1 && FBCaller.GetFBUserId() == null)
        {
            FBConnectPopup.GetInstance().Open();
        }

        MyGPGS.GetInstance().UnlockChapter(chapitre);
        MyPlayerPrefs.SetInt("chapitre", chapitre);

        AppsFlyerTracking.TrackProgress(chapitre);
    }

    public void HideNewChapitre()
    {
        PopupNewChapitre.SetActive(false);
    }

	/// <summary>
	/// Fills missing tokens only, from MyPlayerPrefs with an empty default: firstname, name,
	/// blanchette, then every _VAR named in the loaded rows. Entries already present, such as
	/// server values, are never overwritten.
	/// </summary>
	void LoadTokens_local() {
		string varname = string.Empty;
		if(hashTokens.ContainsKey("firstname")==false) {
			hashTokens["firstname"] = MyPlayerPrefs.GetString("firstname","");
		}
		if(hashTokens.ContainsKey("name")==false) {
			hashTokens["name"] = MyPlayerPrefs.GetString("name","");
		}
		if(hashTokens.ContainsKey("blanchette")==false) {
			hashTokens["blanchette"] = MyPlayerPrefs.GetString("blanchette","");
		}

		foreach (string k in H.Rows.Keys) {
			varname = H.Rows[k]._VAR.Replace("$", string.Empty);
			if(varname != string.Empty && varname != null) {
                if (hashTokens.ContainsKey(varname) == false)
                {
                    hashTokens[varname] = MyPlayerPrefs.GetString(varname, string.Empty);
                }
			}
		}
	}

	/// <summary>
	/// Local values come first so text can be substituted at once; Token.GetAll later hands the
	/// server values to CallbackLoadTokens.
	/// </summary>
	void LoadTokens() {
		LoadTokens_local();
		Token.GetAll(CallbackLoadTokens);

	}

	/// <summary>
	/// Refills locals for any newly loaded rows, then server values overwrite local ones with the
	/// same key.
	/// </summary>
	public void CallbackLoadTokens(SortedDictionary<string, string> SD) {
		LoadTokens_local();

		foreach (string k in SD.Keys) {
			hashTokens[k] = SD[k];
		}
	}

    /// <summary>
    /// Same merge for a JSON object reply, using each node's string Value.
    /// </summary>
    public void CallbackLoadTokens(JSONNode T)
    {
        LoadTokens_local();

        foreach (string k in T.Keys)
        {
            hashTokens[k] = T[k].Value;
        }
    }

	/// <summary>
	/// Retourne l'influence de l'histoire actuelle.
	/// </summary>
	/// <returns>Valeur de l'influence de l'histoire où l'on se trouve.</returns>
    public int GetInfluence_local() {
        // Sums stored influence for chapters 0 to chapitre inclusive; chapitre 2 with stored
        // values 0, 3 and -1 gives 2.
        int ret = 0;

        for (int i=0;i<=chapitre;i++){
			ret += MyPlayerPrefs.GetInt("influence_" + histoire + "_chapitre_" +i, 0);            
        }
        return ret;
    }

	/// <summary>
	/// Set from every progress reply; GetInfluence returns this rather than the local sum.
	/// </summary>
	private int influenceServer;
    public int GetInfluence()
    {
        return influenceServer;
    }

	/// <summary>
	/// Joue les effects (animations) des calques (personnages, background, etc.).
	/// </summary>
    private void LaunchEffects(GameObject go, string fade, string translation, float x, float y, bool ch, string img)
    {

        // A slot that was never created passes null and gets no effect.
        if (go == null)
        {

            return;
        }
        float addY = 0;

        // Character layers move down 2.5, or 6 for an image ending _zoom, or 1 for _dezoom; y 0
        // with an image ending _zoom becomes -6. Images starting adam_ also move left 1.5 unless
        // Config.Bundle equals the one fixed identifier.
        if (ch) // bug sur le nom de l'image.
        {
            addY = -2.5f;
			if(img.EndsWith("_zoom")){
				addY = -6f;
			}
			if(img.EndsWith("_dezoom")){
				addY = -1f;
			}
			y+=addY;
            if (img.StartsWith("adam_") && Config.GetInstance().Bundle != "net.example.story.variant")
            {
                x+= -1.5f;
            }
        }

		// The position is appended to a non-empty translation, so "vertical|11|4" at 0, 8 becomes
		// "vertical|11|4|0|8", and the array is sent as the Translation message. A fade is "in|d"
		// or "out|d" with d a float duration; any other value sends no fade.
		if(translation != string.Empty){
			translation+="|"+x+"|"+y;
		}
        string[] Effects = translation.Split("|".ToCharArray());
        if (Effects[0] != null && Effects[0]!=string.Empty){						
			go.SendMessage("Translation", Effects);
		}
		
		Effects = fade.Split("|".ToCharArray());
        if (Effects[0]=="in") {
            go.SendMessage("FadeIn", float.Parse(Effects[1]));
        } else if (Effects[0]=="out") {
            go.SendMessage("FadeOut", float.Parse(Effects[1]));
        }
    }

    /// <summary>
    /// Works from the _BASE fields, so showing a row again never substitutes into already replaced
    /// text.
    /// </summary>
    private HistoireDBRow ReplaceTokens(HistoireDBRow ecran)
    {
        ecran._PNJ = ReplaceTokensInString(ecran._PNJ_BASE);
        ecran._TEXT = ReplaceTokensInString(ecran._TEXT_BASE);
        return ecran;
    }

    /// <summary>
    /// Caches the panels and labels once in Start; PnjTexteText and PnjTexteUILabel resolve to the
    /// same Text.
    /// </summary>
    void GetReferenceGUI()
    {
        PnjChoixGO = InterfaceGUI.transform.Find("PnjChoix").gameObject;
        PnjTexteGO = InterfaceGUI.transform.Find("PnjTexte").gameObject;
        PnjInputGO = InterfaceGUI.transform.Find("PnjInput").gameObject;
        PnjViralGO = InterfaceGUI.transform.Find("PnjViral").gameObject;
        PnjTimeGO = InterfaceGUI.transform.Find("PnjTime").gameObject;

        PnjNameUILabel = InterfaceGUI.transform.Find("PnjName/Text").GetComponent<Text>();
        PnjTexteChoix1UILabel = InterfaceGUI.transform.Find("PnjChoix/PnjTexteChoix1/Text").GetComponent<Text>();
        PnjTexteChoix2UILabel = InterfaceGUI.transform.Find("PnjChoix/PnjTexteChoix2/Text").GetComponent<Text>();
        PnjTexteUILabel = InterfaceGUI.transform.Find("PnjTexte/Text").GetComponent<Text>();
		PnjViralUILabel = InterfaceGUI.transform.Find("PnjViral/Text").GetComponent<Text>();
		PnjTimeUILabel = InterfaceGUI.transform.Find("PnjTime/Text").GetComponent<Text>();

		PnjTexteText = InterfaceGUI.transform.Find("PnjTexte/Text").GetComponent<Text>();
    }

    /// <summary>
    /// Builds a screen from one row: camera effects, then the background, character and foreground
    /// slots, then the panel, cutscene bars and sounds. A slot keeps its object while the image
    /// matches previousEcran and only gets its effects; a changed image is destroyed and recreated,
    /// and an empty slot destroyed. Backgrounds load from BG_flou while a character is on screen.
    /// </summary>
    public void Calques(HistoireDBRow ecran)
    {
        if (ecran._VIBRATIONIMAGE)
        {
            MainCamera.SendMessage("Shake", 1);
        }

        if (ecran._VIBRATIONTEL)
        {
            FX.Vibrate();
        }
        if (ecran._CAMERA_ZOOM != string.Empty)
        {
            // _CAMERA_ZOOM is parsed as a float orthographic size; any non-empty value must be
            // numeric.
            CameraFX.GetInstance().orthographicSize = float.Parse(ecran._CAMERA_ZOOM);
            CameraFX.GetInstance().MustZoom = true;
        }
        if(ecran._CAMERA_TRANSLATE != string.Empty)
        {
            // _CAMERA_TRANSLATE is "x|y"; "2|-1" moves the camera target to (2, -1, 0).
            string[] CFX = ecran._CAMERA_TRANSLATE.Split("|".ToCharArray());
            CameraFX.GetInstance().TranslateFinish = new Vector3(float.Parse(CFX[0]), float.Parse(CFX[1]),0);
            CameraFX.GetInstance().MustTranslate = true;
        }

        // A character leaving with one of the exit translations does not count, so the background
        // can switch back to the sharp folder as it goes.
        bool previousPersonnage = PersonnageSurCetEcran(previousEcran);
        bool personnage = PersonnageSurCetEcran(ecran);

        string SuffixFlou = string.Empty;
        if (personnage)
        {
			SuffixFlou = "_flou";
        }

        // Removes the crossfade copy left by the previous Calques before a new one can be made.
        Destroy(BG_tmp);

        // BG1

        if (ecran._BG1IMG != string.Empty)
        {
            // Rebuilds when there is no previous row, the image changed, the blur state changed,
            // or the last screen crossfaded this slot. A blur change on the same image with no
            // fade or translation of its own makes a crossfade: BG1 is the old-state copy faded
            // out over 2, BG_tmp the new-state copy faded in over 2. When a character enters, BG1
            // loads BG/<img> and BG_tmp BG_flou/<img>.
            if(BG1Transition) { previousEcran._BG1FADE = string.Empty; }
            if (previousEcran == null || (ecran._BG1IMG != previousEcran._BG1IMG || previousPersonnage != personnage) || BG1Transition)
            {
                Destroy(BG1);
                BG1Transition = false;
                if (previousEcran != null && previousPersonnage != personnage && ecran._BG1IMG == previousEcran._BG1IMG && ecran._BG1FADE == string.Empty && ecran._BG1TRANSLATION == string.Empty)
                {
                    BG1Transition = true;
					string SuffixFlou2 = "_flou";
					if (SuffixFlou == SuffixFlou2) {
						SuffixFlou2 = string.Empty;
					}
					BG1 = Calque.AddCalque(Backgrounds, "BG"+SuffixFlou2+"/" + ecran._BG1IMG, "BG", ecran._BG1X, ecran._BG1Y, 0);
                    BG_tmp = Calque.AddCalque(Backgrounds, "BG" + SuffixFlou + "/" + ecran._BG1IMG, "BG", ecran._BG1X, ecran._BG1Y, 0);
                    LaunchEffects(BG_tmp, "in|2", string.Empty, ecran._BG1X, ecran._BG1Y, false, string.Empty);	// in|2 -> dernier paramètre = durée
                    ecran._BG1FADE = "out|2";
                }
                else
                {
                    BG1 = Calque.AddCalque(Backgrounds, "BG" + SuffixFlou + "/" + ecran._BG1IMG, "BG", ecran._BG1X, ecran._BG1Y, 0);
                }

            }
            LaunchEffects(BG1, ecran._BG1FADE, ecran._BG1TRANSLATION, ecran._BG1X, ecran._BG1Y, false, string.Empty);
        }
        else
        {
            Destroy(BG1);
        }

        // FIN de BG1

        if (ecran._BG2IMG != string.Empty && ecran._BG2IMG != ecran._BG1IMG)
        {
            // BG2 to BG4 repeat the BG1 logic; a slot whose image equals a lower slot's is treated
            // as empty and destroyed, so the same picture is never stacked.
            if(BG2Transition) { previousEcran._BG2FADE = string.Empty; }
            if (previousEcran == null || (ecran._BG2IMG != previousEcran._BG2IMG || previousPersonnage != personnage) || BG2Transition)
            {
                Destroy(BG2);
                BG2Transition = false;
                if (previousEcran != null && previousPersonnage != personnage && ecran._BG2IMG == previousEcran._BG2IMG && ecran._BG2FADE == string.Empty && ecran._BG2TRANSLATION == string.Empty)
                {
                    BG2Transition = true;
                    string SuffixFlou2 = "_flou";
					if (SuffixFlou == SuffixFlou2) {
						SuffixFlou2 = string.Empty;
					}
                    BG2 = Calque.AddCalque(Backgrounds, "BG"+SuffixFlou2+"/" + ecran._BG2IMG, "BG", ecran._BG2X, ecran._BG2Y, 0);
                    BG_tmp = Calque.AddCalque(Backgrounds, "BG" + SuffixFlou + "/" + ecran._BG2IMG, "BG", ecran._BG2X, ecran._BG2Y, 0);
                    BG_tmp.name = "BG 2 tmp";
                    LaunchEffects(BG_tmp, "in|2", string.Empty, ecran._BG2X, ecran._BG2Y, false, string.Empty);
                    ecran._BG2FADE = "out|2";
                }
                else
                {
                    BG2 = Calque.AddCalque(Backgrounds, "BG" + SuffixFlou + "/" + ecran._BG2IMG, "BG", ecran._BG2X, ecran._BG2Y, 0);
                }

            }
            LaunchEffects(BG2, ecran._BG2FADE,ecran._BG2TRANSLATION, ecran._BG2X, ecran._BG2Y, false, string.Empty);
        }
        else
        {
            Destroy(BG2);
        }

        if (ecran._BG3IMG != string.Empty && ecran._BG3IMG != ecran._BG1IMG && ecran._BG3IMG != ecran._BG2IMG)
        {
            if(BG3Transition) { previousEcran._BG3FADE = string.Empty; }
            if (previousEcran == null || (ecran._BG3IMG != previousEcran._BG3IMG || previousPersonnage != personnage) || BG3Transition)
            {
                Destroy(BG3);
                BG3Transition = false;
                if (previousEcran != null && previousPersonnage != personnage && ecran._BG3IMG == previousEcran._BG3IMG && ecran._BG3FADE == string.Empty && ecran._BG3TRANSLATION == string.Empty)
                {
                    BG3Transition = true;
                    string SuffixFlou2 = "_flou";
					if (SuffixFlou == SuffixFlou2) {
						SuffixFlou2 = string.Empty;
					}
                    BG3 = Calque.AddCalque(Backgrounds, "BG"+SuffixFlou2+"/" + ecran._BG3IMG, "BG", ecran._BG3X, ecran._BG3Y, 0);
                    BG_tmp = Calque.AddCalque(Backgrounds, "BG" + SuffixFlou + "/" + ecran._BG3IMG, "BG", ecran._BG3X, ecran._BG3Y, 0);
                    BG_tmp.name = "BG 3 tmp";
                    LaunchEffects(BG_tmp, "in|2", string.Empty, ecran._BG3X, ecran._BG3Y, false, string.Empty);
                    ecran._BG3FADE = "out|2";
                }
                else
                {
                    BG3 = Calque.AddCalque(Backgrounds, "BG" + SuffixFlou + "/" + ecran._BG3IMG, "BG", ecran._BG3X, ecran._BG3Y, 0);
                }

            }
            LaunchEffects(BG3, ecran._BG3FADE, ecran._BG3TRANSLATION, ecran._BG3X, ecran._BG3Y, false, string.Empty);
        }
        else
        {
            Destroy(BG3);
        }

        // bg["4"]

        if (ecran._BG4IMG != string.Empty && ecran._BG4IMG != ecran._BG1IMG && ecran._BG4IMG != ecran._BG2IMG && ecran._BG4IMG != ecran._BG3IMG)
        {
            if(BG4Transition) { previousEcran._BG4FADE = string.Empty; }
            if (previousEcran == null || (ecran._BG4IMG != previousEcran._BG4IMG || previousPersonnage != personnage) || BG4Transition)
            {
                Destroy(BG4);
                BG4Transition = false;
                if (previousEcran != null && previousPersonnage != personnage && ecran._BG4IMG == previousEcran._BG4IMG && ecran._BG4FADE == string.Empty && ecran._BG4TRANSLATION == string.Empty)
                {
                    BG4Transition = true;
                    string SuffixFlou2 = "_flou";
					if (SuffixFlou == SuffixFlou2) {
						SuffixFlou2 = string.Empty;
					}
                    BG4 = Calque.AddCalque(Backgrounds, "BG"+SuffixFlou2+"/" + ecran._BG4IMG, "BG", ecran._BG4X, ecran._BG4Y, 0);
                    BG_tmp = Calque.AddCalque(Backgrounds, "BG" + SuffixFlou + "/" + ecran._BG4IMG, "BG", ecran._BG4X, ecran._BG4Y, 0);
                    BG_tmp.name = "BG 4 tmp";
                    LaunchEffects(BG_tmp, "in|2", string.Empty, ecran._BG4X, ecran._BG4Y, false, string.Empty);
                    ecran._BG4FADE = "out|2";
                }
                else
                {
                    BG4 = Calque.AddCalque(Backgrounds, "BG" + SuffixFlou + "/" + ecran._BG4IMG, "BG", ecran._BG4X, ecran._BG4Y, 0);
                }

            }

            LaunchEffects(BG4, ecran._BG4FADE, ecran._BG4TRANSLATION, ecran._BG4X, ecran._BG4Y, false, string.Empty);
        }
        else
        {
            Destroy(BG4);
        }

        // pnj["1"]

        if (ecran._PNJ1IMG != string.Empty) {
            // Characters get no fade and keep their layer while the image is unchanged; only the
            // translation plays, with the offsets added in LaunchEffects. The last AddCalque
            // argument is 0 to 3 across the four slots.
            if (previousEcran == null || ecran._PNJ1IMG != previousEcran._PNJ1IMG) {
                Destroy(CH1);
                CH1 = Calque.AddCalque(Characters, "CH/" + ecran._PNJ1IMG, "CH", ecran._PNJ1X, ecran._PNJ1Y, 0);
            }
            LaunchEffects(CH1, string.Empty, ecran._PNJ1TRANSLATION, ecran._PNJ1X, ecran._PNJ1Y, true, ecran._PNJ1IMG);
        }
        else {
            Destroy(CH1);
        }

        // pnj["2"]

        if (ecran._PNJ2IMG != string.Empty) {
            if (previousEcran == null || ecran._PNJ2IMG != previousEcran._PNJ2IMG) {
                Destroy(CH2);
                CH2 = Calque.AddCalque(Characters, "CH/" + ecran._PNJ2IMG, "CH", ecran._PNJ2X, ecran._PNJ2Y, 1);
            }
            LaunchEffects(CH2, string.Empty, ecran._PNJ2TRANSLATION, ecran._PNJ2X, ecran._PNJ2Y, true, ecran._PNJ2IMG);
        }
        else {
            Destroy(CH2);
        }

        // pnj["3"]

        if (ecran._PNJ3IMG != string.Empty) {
            if (previousEcran == null || ecran._PNJ3IMG != previousEcran._PNJ3IMG) {
                Destroy(CH3);
                CH3 = Calque.AddCalque(Characters, "CH/" + ecran._PNJ3IMG, "CH", ecran._PNJ3X, ecran._PNJ3Y, 2);
            }
            LaunchEffects(CH3, string.Empty, ecran._PNJ3TRANSLATION, ecran._PNJ3X, ecran._PNJ3Y, true, ecran._PNJ3IMG);
        }
        else {
            Destroy(CH3);
        }

        // pnj["4"]

        if (ecran._PNJ4IMG != string.Empty) {
            if (previousEcran == null || ecran._PNJ4IMG != previousEcran._PNJ4IMG) {
                Destroy(CH4);
                CH4 = Calque.AddCalque(Characters, "CH/" + ecran._PNJ4IMG, "CH", ecran._PNJ4X, ecran._PNJ4Y, 3);
            }
            LaunchEffects(CH4, string.Empty, ecran._PNJ4TRANSLATION, ecran._PNJ4X, ecran._PNJ4Y, true, ecran._PNJ4IMG);
        }
        else {
            Destroy(CH4);
        }

        // FG["1"]

        if (ecran._FG1IMG != string.Empty) {
            // Foregrounds follow the same keep-or-recreate rule with their own fade and
            // translation; the last AddCalque argument runs 1 to 4 here.
            if (previousEcran == null || ecran._FG1IMG != previousEcran._FG1IMG) {
                Destroy(FG1);
                FG1 = Calque.AddCalque(Foregrounds, "FG/" + ecran._FG1IMG, "FG", ecran._FG1X, ecran._FG1Y, 1);
            }
            LaunchEffects(FG1, ecran._FG1FADE, ecran._FG1TRANSLATION, ecran._FG1X, ecran._FG1Y, false, string.Empty);
        }
        else {
            Destroy(FG1);
        }

        // FG["2"]

        if (ecran._FG2IMG != string.Empty) {
            if (previousEcran == null || ecran._FG2IMG != previousEcran._FG2IMG) {
                Destroy(FG2);
                FG2 = Calque.AddCalque(Foregrounds, "FG/" + ecran._FG2IMG, "FG", ecran._FG2X, ecran._FG2Y, 2);
            }
            LaunchEffects(FG2, ecran._FG2FADE, ecran._FG2TRANSLATION, ecran._FG2X, ecran._FG2Y, false, string.Empty);
        }
        else {
            Destroy(FG2);
        }

        // FG["3"]

        if (ecran._FG3IMG != string.Empty) {
            if (previousEcran == null || ecran._FG3IMG != previousEcran._FG3IMG) {
                Destroy(FG3);
                FG3 = Calque.AddCalque(Foregrounds, "FG/" + ecran._FG3IMG, "FG", ecran._FG3X, ecran._FG3Y, 3);
            }
            LaunchEffects(FG3, ecran._FG3FADE, ecran._FG3TRANSLATION, ecran._FG3X, ecran._FG3Y, false, string.Empty);
        }
        else {
            Destroy(FG3);
        }

        // FG["4"]

        if (ecran._FG4IMG != string.Empty) {
            if (previousEcran == null || ecran._FG4IMG != previousEcran._FG4IMG) {
                Destroy(FG4);
                FG4 = Calque.AddCalque(Foregrounds, "FG/" + ecran._FG4IMG, "FG", ecran._FG4X, ecran._FG4Y, 4);
            }
            LaunchEffects(FG4, ecran._FG4FADE, ecran._FG4TRANSLATION, ecran._FG4X, ecran._FG4Y, false, string.Empty);
        }
        else {
            Destroy(FG4);
        }


        DisplayInterfaceGUI(ecran);


        // inCutScene was just set by DisplayInterfaceGUI. A cutscene adds two black bars at FG4's
        // coordinates that slide in vertically, and hides cutSceneHideGO until Update ends it.
        if(inCutScene)
        {
            outCutscene = false;

			for (int i = 0; i < cutSceneHideGO.Length; i++)
			{
                cutSceneHideGO[i].SetActive(false);
			}
			
			CUTSCENE_HAUT = Calque.AddCalque(Foregrounds, "FG/noir", "FG", ecran._FG4X, ecran._FG4Y, 4);
            CUTSCENE_BAS = Calque.AddCalque(Foregrounds, "FG/noir", "FG", ecran._FG4X, ecran._FG4Y, 4);
            LaunchEffects(CUTSCENE_HAUT , "in|3", "vertical|11|4", 0,8, false, string.Empty);
			LaunchEffects(CUTSCENE_BAS , "in|3", "vertical|-11|4", 0, -8, false, string.Empty);
		} else {
            Destroy(CUTSCENE_HAUT);
            Destroy(CUTSCENE_BAS);
		}

        // Sons

        if(ecran._SOUND1 != string.Empty)
        {
            // A new track 1 name plays on the source chosen by Sound1b and stops the other, then
            // Sound1b flips; the same name keeps playing. With Sound1b false, track A plays on
            // GOSound1; track B then plays on GOSound1b and stops GOSound1. An empty value stops
            // the source that started last.
            if(ecran._SOUND1!=Sound1){
                if(!Sound1b){
                    SoundManager.PlaySound(GOSound1, ecran._SOUND1, ecran._SOUND1_VOLUME);
                    SoundManager.StopSound(GOSound1b);
                }else{
                    SoundManager.PlaySound(GOSound1b, ecran._SOUND1, ecran._SOUND1_VOLUME);
                    SoundManager.StopSound(GOSound1);
                }
                Sound1 = ecran._SOUND1;
                Sound1b = !Sound1b;
            }
        }else{
            SoundManager.StopSound(Sound1b?GOSound1:GOSound1b);
            Sound1 = string.Empty;
        }

        // Channels 2 to 4 pass the previous name so LaunchSoundIfNeeded can compare; the stored
        // name is updated after each call.
        SoundManager.LaunchSoundIfNeeded(ecran._SOUND2, Sound2, GOSound2, ecran._SOUND2_VOLUME);
        Sound2 = ecran._SOUND2;
        SoundManager.LaunchSoundIfNeeded(ecran._SOUND3, Sound3, GOSound3, ecran._SOUND3_VOLUME);
        Sound3 = ecran._SOUND3;
        SoundManager.LaunchSoundIfNeeded(ecran._SOUND4, Sound4, GOSound4, ecran._SOUND4_VOLUME);
        Sound4 = ecran._SOUND4;

    }

    /// <summary>
    /// Shows the name bar, then the one panel for ecranType; the bar is hidden at the end if the
    /// name is empty, which viral and time screens force.
    /// </summary>
    private void DisplayInterfaceGUI(HistoireDBRow ecran)
    {
        PnjNameUILabel.transform.parent.gameObject.SetActive(true);
        PnjNameUILabel.text = ReplaceTokensInString(ecran._PNJ);

		BtnPopupLongStoryGO.SetActive(false);
        PnjChoixGO.transform.parent.gameObject.SetActive(true);
        inCutScene = false;
        if (ecranType == "cutscene")
        {
            PnjChoixGO.transform.parent.gameObject.SetActive(false);

			PnjChoixGO.SetActive(false);
			PnjTexteGO.SetActive(false);
            PnjInputGO.SetActive(false);
			PnjViralGO.SetActive(false);
			PnjTimeGO.SetActive(false);

			inCutScene = true;
			// A cutscene _TYPE is "cutscene,seconds". _QTE is items separated by |: all but the
			// last build a QTE and the last is the success phrase id, so "a|b|12" gives two QTEs
			// and pid 12.
			CutSceneDuration = float.Parse(ecran._TYPE.Split(",".ToCharArray())[1]);

            QTEList = new List<QTE>();
            QTEPid = 0;
            timeInScreen = 0;
            if (ecran._QTE != string.Empty)
            {
                string[] arrQTE = ecran._QTE.Split("|".ToCharArray());
                for (int i = 0; i < arrQTE.Length-1; i++)
                {
                    QTEList.Add(new QTE(arrQTE[i]));
                }
                QTEPid = int.Parse(arrQTE[arrQTE.Length-1]);
            }


        }
        else if (ecranType == "choix")
        {


            PnjChoixGO.SetActive(true);
            PnjTexteGO.SetActive(false);
            PnjInputGO.SetActive(false);
			PnjViralGO.SetActive(false);
			PnjTimeGO.SetActive(false);

            // Both options are read by position: A from phrase, B from phrase2, the alternative
            // row loaded with the reply.
            PnjTexteChoix1UILabel.text = "A) " + ReplaceTokensInString(H.GetRow("PHRASE_" + chapitre + "_" + scene + "_" + phrase)._TEXT);
            PnjTexteChoix2UILabel.text = "B) " + ReplaceTokensInString(H.GetRow("PHRASE_" + chapitre + "_" + scene + "_" + phrase2)._TEXT);
		}
		else if (ecranType == "input")
		{

			PnjChoixGO.SetActive(false);
			PnjTexteGO.SetActive(false);
			PnjInputGO.SetActive(true);
			PnjViralGO.SetActive(false);
			PnjTimeGO.SetActive(false);

		}
		else if (ecranType == "viral")
		{
			PnjChoixGO.SetActive(false);
			PnjTexteGO.SetActive(false);
			PnjInputGO.SetActive(false);
			PnjViralGO.SetActive(true);
			PnjTimeGO.SetActive(false);
            
            
            PnjNameUILabel.text = string.Empty;
			PnjViralUILabel.text = ReplaceTokensInString(H.GetRow("PHRASE_" + chapitre + "_" + scene + "_" + phrase)._TEXT);
		}
		else if (ecranType == "time")
		{
			PnjChoixGO.SetActive(false);
			PnjTexteGO.SetActive(false);
			PnjInputGO.SetActive(false);
			PnjViralGO.SetActive(false);
			PnjTimeGO.SetActive(true);

            PnjNameUILabel.text = string.Empty;
			PnjTimeUILabel.text = ReplaceTokensInString(H.GetRow("PHRASE_" + chapitre + "_" + scene + "_" + phrase)._TEXT);

			// The end of the wait and the friends' objective are fixed the first time this screen
			// shows, and kept for it across reloads.
			string cleTime = "time_" + histoire + "_" + chapitre + "_" + scene + "_" + phrase;
			// The end time is fixed only once the server time is known (above 0); server time 1000
			// with 20 hours stores 73000. The objective first defaults to the current count plus
			// step, and the referral reply stores count plus step if none was stored.
			TimeConsumingTimeStamp = MyPlayerPrefs.GetInt(cleTime + "_fin", 0);
			if (TimeConsumingTimeStamp <= 0 && GetTimeStamp.GetInstance().GetLastServerTime() > 0)
			{
				TimeConsumingTimeStamp = GetTimeStamp.GetInstance().GetLastServerTime() + TimeConsumingTimeInHours * 3600;
				MyPlayerPrefs.SetInt(cleTime + "_fin", TimeConsumingTimeStamp);
			}
			TimeConsumingNbFilleulObjective = MyPlayerPrefs.GetInt(cleTime + "_filleuls", TimeConsumingNbFilleul + TimeConsumingNbFilleulStep);
			Joueur.GetInstance().GetNbFilleuls((SD2) => {
				TimeConsumingNbFilleul = int.Parse(SD2["nb"]);
				if (MyPlayerPrefs.GetInt(cleTime + "_filleuls", 0) == 0)
				{
					TimeConsumingNbFilleulObjective = TimeConsumingNbFilleul + TimeConsumingNbFilleulStep;
					MyPlayerPrefs.SetInt(cleTime + "_filleuls", TimeConsumingNbFilleulObjective);
				}
			});
		}else{
            if (ecran._TYPE.StartsWith("histoiresecrete"))
            {
                string[] PopupSecret = ecran._TYPE.Split(",".ToCharArray());
                int SecretAlreadyPlayed = MyPlayerPrefs.GetInt("chapitre-" + PopupSecret[1], 0);

                if (SecretAlreadyPlayed == 0)
                {
                    PopupSecretGO.GetComponent<TweenUIPosition>().PlayForward();
                    PopupSecretGO.transform.Find("SecretStoryButton").GetComponent<SecretStoryBtn>().histoireFile = PopupSecret[1];
                }
            }

			if (ecran._TYPE.StartsWith("secret"))
            {
				// Items 1, 3 and 4 of the comma-split _TYPE are passed to LongStory.Init as
				// integer, string and integer.
				string[] longtype = ecran._TYPE.Split(",".ToCharArray());
				PopupLongueGO.GetComponent<LongStoryExpli>().Open();
				PopupLongueConfirmGO.GetComponent<LongStory>().Init(int.Parse(longtype[1]), longtype[3], int.Parse(longtype[4]));
				BtnPopupLongStoryGO.SetActive(true);
            }
			PnjChoixGO.SetActive(false);
			PnjTexteGO.SetActive(true);
			PnjInputGO.SetActive(false);
			PnjViralGO.SetActive(false);
			PnjTimeGO.SetActive(false);
            
			// Shows the typewriter text so far; Update overwrites it on each frame.
			PnjTexteUILabel.text = textOnScreen;
		}
        if(PnjNameUILabel.text == string.Empty)
        {
            PnjNameUILabel.transform.parent.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Priority: viral, then time, then any row with a _VAR as input, then a _TYPE starting with
	/// cutscene, else dialogue. An input row whose type starts with cutscene is therefore still
	/// input.
	/// </summary>
	public string EcranType(int chapitre, int scene, int phrase){
		HistoireDBRow r = H.GetRow("PHRASE_" + chapitre + "_" + scene + "_" + phrase);
		if(r._TYPE=="viral"){
			return "viral";
		}
		if(r._TYPE=="time"){
			return "time";
		}
		if(r._VAR!=string.Empty && r._VAR!=null){
			return "input";
		}
		if(r._TYPE.StartsWith("cutscene")){
			return "cutscene";
		}
		return "dialogue";
	}


    /// <summary>
    /// Scratch value used only by PersonnageSurCetEcran.
    /// </summary>
    bool _PersonnageSurCetEcran;
	/// <summary>
	/// Permet de savoir s'il y a un personnage sur l'écran courant (ça passe en flou s'il y a des perso).
	/// </summary>
    public bool PersonnageSurCetEcran(HistoireDBRow ecran){

        // A null row, i.e. no previous screen yet, has no character. A slot counts when it has an
        // image and its translation is not one of the three exit values; the first slot that
        // counts ends the check.
        if (ecran == null) return false;
        _PersonnageSurCetEcran = false;

        if (ecran._PNJ1IMG != string.Empty && ecran._PNJ1TRANSLATION != "horizontalout|-16|3" && ecran._PNJ1TRANSLATION != "horizontalout|16|3" && ecran._PNJ1TRANSLATION != "verticalout|16|3") _PersonnageSurCetEcran = true;
        else if (ecran._PNJ2IMG != string.Empty && ecran._PNJ2TRANSLATION != "horizontalout|-16|3" && ecran._PNJ2TRANSLATION != "horizontalout|16|3" && ecran._PNJ2TRANSLATION != "verticalout|16|3") _PersonnageSurCetEcran = true;
        else if (ecran._PNJ3IMG != string.Empty && ecran._PNJ3TRANSLATION != "horizontalout|-16|3" && ecran._PNJ3TRANSLATION != "horizontalout|16|3" && ecran._PNJ3TRANSLATION != "verticalout|16|3") _PersonnageSurCetEcran = true;
        else if (ecran._PNJ4IMG != string.Empty && ecran._PNJ4TRANSLATION != "horizontalout|-16|3" && ecran._PNJ4TRANSLATION != "horizontalout|16|3" && ecran._PNJ4TRANSLATION != "verticalout|16|3") _PersonnageSurCetEcran = true;


        return _PersonnageSurCetEcran;
    }
}
