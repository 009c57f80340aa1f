using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

// GESTION DE L'HISTOIRE LONGUE = L'QUIVALENT DES BONUS AVANT LE LONG STORY
public class LongStory : MonoBehaviour {

	/// <summary>
	/// Also used as the purchase SKU, with or without the Config inAppRoot prefix. ClickOnBanque
	/// may replace its last character.
	/// </summary>
	public string productId;
	public GameObject ExpliGO;
	private int etapeSecrete;
	private string influenceCondition;
	private int influenceValeur;
	public string url = "gateway.php?action=ab_get&ab_key=secret";
	public string urlCheckIfWebPurchase = "gateway.php?action=web_purchase_secret_check";

	// utile quand achat depuis la web
	// mecanisme de check à la position exacte du joueur dans l'histoire
	public static bool checkIfPurshased = false;	// check bonus webpurchase si cet achat vient de la web?
	/// <summary>
	/// These static fields are shared by every LongStory instance. At 10, the server is polled
	/// about every 10 seconds while polling is on.
	/// </summary>
	public static float secondesBetweenCheckServer = 10;
	public static float elapseTime = 0.0f;
	/// <summary>
	/// The story phrase at the moment the purchase began. Polling stops once the player leaves it.
	/// </summary>
	public static string phrase = string.Empty;		// position dans l'histoire

	private void Start () {
		
		// es que l'achat est valide
		Messenger.AddListener<string>(Banque.PURCHASE_COMPLETE, callback);
	}

	// utile quand achat depuis la web
	// mecanisme de check à la position exacte du joueur dans l'histoire
	private void Update () {
		if (checkIfPurshased) {
			// A web purchase counts only at the exact story position. Any other phrase ends
			// polling for good.
			if (phrase != HistoireGoogleFU.GetInstance().phrase.ToString()) {
				checkIfPurshased = false;
				return;
			}

			elapseTime += Time.deltaTime;
			if (elapseTime > secondesBetweenCheckServer) {
				elapseTime = 0f;
				StartCoroutine(CheckIfWebPurchase());
			}
		}
	}

	// utile quand achat depuis la web
	// achat sur le site puis revenir sur le jeu
	private void OnApplicationPause (bool pause) {
		if (pause == false) {
			// On every resume, check once, even when polling is off.
			StartCoroutine (CheckIfWebPurchase ());
		}
	}

	// utile quand achat depuis la web
	public IEnumerator CheckIfWebPurchase() {
		
		GetWWWCrypt W = GetWWWCrypt.GetInstance();
		SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
		SD.Add("histoire", HistoireGoogleFU.GetInstance().histoire.ToString());
		SD.Add("chapitre", HistoireGoogleFU.GetInstance().chapitre.ToString());
		SD.Add("scene", HistoireGoogleFU.GetInstance().scene.ToString());
		SD.Add("phrase", HistoireGoogleFU.GetInstance().phrase.ToString());

		// The failure callback is empty, so a failed request changes nothing and the next interval
		// tries again.
		W.POST(urlCheckIfWebPurchase, SD, CallbackCheckIfWebPurchase, delegate() {
		});

		yield return 1;
	}
	public void CallbackCheckIfWebPurchase(SortedDictionary<string, string> SD) {
		// The response must carry an integer "ok". Only 1 unlocks the story and stops polling.
		int ok = int.Parse(SD["ok"]);
		if (ok == 1) {
			checkIfPurshased = false;
			LetsGoEtapeSecrete();
		}
	}


	void OnDestroy() {
		Messenger.RemoveListener<string>(Banque.PURCHASE_COMPLETE, callback);
	}

	//callback lorsque le joueur a acheté quelque chose
	// debloquer l'histoire secrete
	public void callback (string sku) {
		// Accepts the bare and the prefixed SKU. ClickOnBanque buys with the inAppRoot prefix.
		if (sku == productId || sku == Config.GetInstance().inAppRoot + productId) {		// compatiblite previous apple inapp

			LetsGoEtapeSecrete();
			// The same key is read by ConditionOK. Later opens of this
			// etapeSecrete/influenceValeur pair then pass without influence.
			MyPlayerPrefs.SetInt("histoire_longue_" + etapeSecrete + "_" + influenceValeur, 1);		// memorisation, je me le rappelle!
			
			ExpliGO.GetComponent<LongStoryExpli>().Close();
			this.Close();
		}
	}

	private void LetsGoEtapeSecrete() {
		FadeOut.GetInstance().RestoreFader();
		
		// ClickOnLongStory runs while the screen is faded in, so the scene switch stays hidden.
		// The fader is destroyed after the fade out.
		Fader.Instance.FadeIn(2.0f)
			.Pause(0.5f)
				.StartCoroutine(this, LetsGoEtapeSecrete2())
			.FadeOut(2.0f)
				.StartCoroutine(this, FadeOut.GetInstance().DestroyFader());
		
		ExpliGO.GetComponent<LongStoryExpli>().Close();
		this.Close();
	}
	private IEnumerator LetsGoEtapeSecrete2() {
		HistoireGoogleFU.GetInstance().ClickOnLongStory(etapeSecrete);
		yield break;
	}


	//l'histoire commence!
	public void LetsGoEtapeNormale() {
		Confirm.GetInstance().Display(delegate() {
			this.Close();
			ExpliGO.GetComponent<LongStoryExpli>().Close();
			StartCoroutine(WaitAndGoEtapeNormale());
		}, i18n.GetInstance().getTranslation("HISTOIRE_LONGUE_CONFIRM_NORMALE_EXPLI"));
	}

	// attendre... du jolivetè
	private IEnumerator WaitAndGoEtapeNormale() {
		yield return new WaitForSeconds(0.5f);
		HistoireGoogleFU.GetInstance().ClickOnPnjTexte();
	}
	// fin, lancer le jeu! - fin



	// click sur le bouton debloquer cette histoire
	// si condition bon, on vous le montre : yeah
	// si pas bon, direction la banque : shh
	public void ClickOnEtapeSecrete() {
		// si la condition est respectée
		if (ConditionOK()) {
			LetsGoEtapeSecrete();
		}
		// sinon on appuie sur le bouton d'achat
		else {
			ClickOnBanque(); 		// c'est plus une fenetre dans une fenetre
		}
	}


	/// <summary>
	/// Call before Open, since ConditionOK depends on these values.
	/// </summary>
	public void Init(int _etapeSecrete, string _influenceCondition, int _influenceValeur) {
		etapeSecrete = _etapeSecrete;
		influenceCondition = _influenceCondition;
		influenceValeur = _influenceValeur;
	}

	/// <summary>
	/// An operator other than &lt;, &lt;=, &gt; or &gt;= leaves ok false. Then only the stored
	/// purchase flag can pass.
	/// </summary>
	private bool ConditionOK() {
		bool ok = false;
		int influenceActuel = HistoireGoogleFU.GetInstance().GetInfluence();

		if (influenceCondition == "<") {
			ok = (influenceActuel < influenceValeur);
		}
		else if (influenceCondition == "<=") {
			ok = (influenceActuel <= influenceValeur);
		}
		else if (influenceCondition == ">") {
			ok = (influenceActuel > influenceValeur);
		}
		else if (influenceCondition == ">=") {
			ok = (influenceActuel >= influenceValeur);
		}

		// le joueur a déjà acheté l'histoire longue
		if (MyPlayerPrefs.GetInt("histoire_longue_" + etapeSecrete + "_" + influenceValeur, 0) == 1) {
			ok = true;
		}

		return ok;
	}


	public void Open() {
		// si on a assez les points d'influence
		if (ConditionOK()) {
			transform.Find("Expli").GetComponent<Text>().text = i18n.GetInstance().getTranslation("HISTOIRE_LONGUE_ASSEZ_INFLUENCE");
		}
		else {
			transform.Find("Expli").GetComponent<Text>().text = i18n.GetInstance().getTranslation("HISTOIRE_LONGUE_PAS_ASSEZ_INFLUENCE");
		}
		
		gameObject.GetComponent<TweenUIPosition>().PlayForward();
		
		// BACK BUTTON - go back : le long story est fermable via back button
		BackButton.GetInstance().Register(Close);
		
		// Opening the panel turns on web purchase polling.
		checkIfPurshased = true;
	}
	public void Close() {
		EventSystem.current.SetSelectedGameObject(transform.parent.Find("MenuBtn").gameObject);
		gameObject.GetComponent<TweenUIPosition>().PlayReverse();
		
		
		// BACK BUTTON - go back : rendre non appelable la fermeture du long story via back button
		BackButton.GetInstance().Unregister(Close);
		
		checkIfPurshased = false;
	}


	public void ClickOnBanque() {

		// generation d'un product ID aléatoire depuis un panel préprocessé
		GetWWWCrypt W = GetWWWCrypt.GetInstance();
		SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
		W.POST(url, SD, delegate(SortedDictionary<string, string> SD2) {

			if (SD2.ContainsKey("cohorte")) {
				// Replaces the last character with the cohort value, e.g. "story_a" with cohorte
				// "b" gives "story_b". productId must not be empty.
				productId = productId.Substring(0, productId.Length - 1);
				productId += SD2["cohorte"];
			}
			checkIfPurshased = true;
			phrase = HistoireGoogleFU.GetInstance().phrase.ToString();
			Banque.purchase (Config.GetInstance().inAppRoot + productId);

		}, delegate() {
		});

	}

}
