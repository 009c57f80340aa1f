/*
 * Lets the player restart from a chosen chapter. Open fills a scroll view with one button per
 * chapter: reached chapters ask for confirmation, and later ones up to ChapitreMax show an alert.
 * Confirming posts the chapter to the server and reloads the Main scene on success.
 * ChangeChapitreBtn carries each button's chapter number, and ChapitreTitre builds the labels,
 * splitting chapters into two seasons when ChapitreMax exceeds 12.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.EventSystems;

/// <summary>
/// Holds its chapter (-1 until set) and passes it to callback when clicked; with no callback the
/// click does nothing.
/// </summary>
public class ChangeChapitreBtn : MonoBehaviour
{
	public int chapter = -1;
	public delegate void CallbackEventHandler(int t);
	public CallbackEventHandler callback;
	
	
	public void OnClick()
	{
		if(callback != null)
			callback(chapter);
	}
}

public class ChangeChapitre : MonoBehaviour {
	public string urlRebootChapter = "gateway.php?action=chapter_reboot";
	
	Vector2 scrollPosition;

	HistoireGoogleFU goH;

	int chapitre;

	public GameObject ChapitrePopup;
	public GameObject ConfirmTextPopup;

	public GameObject prefabChoixChapitreBtn;

	i18n Translator;
	
	// Use this for initialization
	void Start () {
		Translator = i18n.GetInstance();
	}

	/// <summary>
	/// Posts the chapter to urlRebootChapter, loads the Main scene on success and ignores errors.
	/// </summary>
	void Teleport(int ch)
	{
		GetWWWCrypt AW = GetWWWCrypt.GetInstance();
		SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();
		parameters.Add ("chapitre", ch.ToString());
		GetWWWCrypt.CallbackEventHandler CallbackSuccess = delegate(SortedDictionary<string, string> SD2) {
			Application.LoadLevel ("Main");
		};
		GetWWWCrypt.CallbackEventErrorHandler CallbackError = delegate() {
			return;
		};
		AW.POST(urlRebootChapter, parameters, CallbackSuccess, CallbackError);
	}
	
	IEnumerator _Teleport(int  ch)
	{
		yield break;
	}

	public void Close()
	{
		TweenUIPosition TPPopup = ChapitrePopup.GetComponent<TweenUIPosition>();
		TPPopup.PlayReverse();
		// Last button focus!
		EventSystem.current.SetSelectedGameObject(ChapitrePopup.transform.parent.Find("MenuBtn").gameObject);
	}

	/// <summary>
	/// Waits half a second, then shows an interstitial ad.
	/// </summary>
	IEnumerator DisplayAds()
	{
		yield return new WaitForSeconds(0.5f);
		AdsManager.GetInstance().showInterstitial();
	}

	public void Open()
	{

		EventSystem.current.SetSelectedGameObject(ChapitrePopup.transform.Find("CloseBtn").gameObject);

		// Back button
		BackButton.GetInstance().Register(Close);

		GameObject item;
		GameObject scrollview = ChapitrePopup.transform.Find("ScrollView/VLG").gameObject;

		// Reads the reached chapter from HistoireGoogleFU on the same GameObject; it sets how many
		// buttons are clickable.
		goH = this.gameObject.GetComponent<HistoireGoogleFU>();
		chapitre = goH.chapitre;

		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in scrollview.transform) children.Add(child.gameObject);
		children.ForEach(child => Destroy(child));

		// Sized chapitre+1 so each index equals its chapter number and index 0 stays unused. The
		// CloseBtn link below reads arrObj[1], so chapitre must be at least 1.
		GameObject[] arrObj = new GameObject[chapitre+1];

		//Chap dispos
		for (int i = 1; i <= chapitre; ++i) {

			item = GameObject.Instantiate( prefabChoixChapitreBtn );

			item.GetComponentInChildren<Text>().text = ChapitreTitre(i);
			item.GetComponent<ChangeChapitreBtn>().chapter = i;
			item.GetComponent<ChangeChapitreBtn>().callback = DisplayConfirm;

			item.transform.parent = scrollview.transform;
 			item.transform.localScale = Vector3.one;

			arrObj[i] = item;
		}

		Navigation nav;
		// Buttons run two per row: up and down step by 2, left and right by 1, and chapters 1 and
		// 2 go up to CloseBtn. With chapitre 5, button 3 goes up to 1, down to 5, left to 2 and
		// right to 4.
		for (int i = 1; i <= chapitre; ++i) {
			nav = arrObj[i].GetComponent<Button>().navigation;
			if(i<=2)
				nav.selectOnUp = ChapitrePopup.transform.Find("CloseBtn").gameObject.GetComponent<Button>();
			else
				nav.selectOnUp = arrObj[i-2].GetComponent<Button>();
			if(i<=chapitre-2)
				nav.selectOnDown = arrObj[i+2].GetComponent<Button>();
			if(i>1)
				nav.selectOnLeft = arrObj[i-1].GetComponent<Button>();
			if(i<chapitre)
				nav.selectOnRight = arrObj[i+1].GetComponent<Button>();

			arrObj[i].GetComponent<Button>().navigation = nav;

			ColorBlock cb2 = arrObj[i].GetComponent<Button>().colors;
			cb2.highlightedColor = Config.GetInstance().HighlightedButtonColor;
			arrObj[i].GetComponent<Button>().colors = cb2;
		}


		nav = ChapitrePopup.transform.Find("CloseBtn").gameObject.GetComponent<Button>().navigation;
		nav.selectOnDown = arrObj[1].GetComponent<Button>();
		ChapitrePopup.transform.Find("CloseBtn").gameObject.GetComponent<Button>().navigation = nav;

		//Chap pas encore dispos
		for (int i = chapitre+1; i <= Config.GetInstance().ChapitreMax; ++i) {
			
			item = GameObject.Instantiate( prefabChoixChapitreBtn );
			
			item.GetComponentInChildren<Text>().text = ChapitreTitre(i);
			item.GetComponent<ChangeChapitreBtn>().chapter = i;
			item.GetComponent<ChangeChapitreBtn>().callback = AlertChapterNotAvailable;
			
			ColorBlock cb = item.GetComponent<Button>().colors;
			cb.normalColor = cb.disabledColor;
			cb.highlightedColor = cb.disabledColor;
			item.GetComponent<Button>().colors = cb;

			item.transform.parent = scrollview.transform;
			item.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Chapter 1 is the tutorial, and any other shows as i-1. With ChapitreMax 14, i 13 is season
	/// 2, chapter 1, and i 12 is season 1, chapter 11.
	/// </summary>
	public static string ChapitreTitre(int i)
	{
		if(i==1) return i18n.GetInstance().getTranslation ( "TUTORIAL" );

		// Si pas de saison
		if(Config.GetInstance().ChapitreMax <= 12) return i18n.GetInstance().getTranslation ( "CHAPITRE" ) + " " + (i - 1);

		// Si saisons
		int saison = 1;
		if(i>12){
			saison = 2;
			i -= 11;
		}

		return i18n.GetInstance().getTranslation ( "SAISON" ) + " "+saison + "\n" + i18n.GetInstance().getTranslation ( "CHAPITRE" )+ " " + (i-1);
	}

	void DisplayConfirm(int i)
	{
		Confirm CT = ConfirmTextPopup.GetComponent<Confirm>();
		CT.Display(()=>CallbackConfirm(i), Translator.getTranslation ( "CHAPITRE_CHANGER" ));
	}


	void CallbackConfirm(int i)
	{
		// Close runs right after the request is posted, without waiting for the server reply.
		Teleport(i);
		Close();
	}

	void AlertChapterNotAvailable(int i)
	{
		Alert.GetInstance().Display (()=>{}, i18n.GetInstance().getTranslation ( "CHAPITRE_ORDRE" ));
	}
}
