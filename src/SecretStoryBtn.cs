using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class SecretStoryBtn : MonoBehaviour {

	public string productId;
	public string histoireFile = string.Empty;
	public string url = "gateway.php?action=ab_get&ab_key=secret";
	
	
	private void Start () {
		
		// es que l'achat est valide
		Messenger.AddListener<string>(Banque.PURCHASE_COMPLETE, callback);
	}


	public void OnClick() {

		// generation d'un product ID aléatoire depuis un panel préprocessé
		GetWWWCrypt W = GetWWWCrypt.GetInstance();
		SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
		W.POST(url, SD, delegate(SortedDictionary<string, string> SD2) {
			
			if (SD2.ContainsKey("cohorte")) {
				// Swaps the last character for the cohort, as in LongStory. productId must not be
				// empty.
				productId = productId.Substring(0, productId.Length - 1);
				productId += SD2["cohorte"];
			}
			
			// Bought without the inAppRoot prefix, so callback matches only the exact SKU.
			Banque.purchase (productId);
		}, delegate() {
		});
	}

	//callback lorsque le joueur a acheté quelque chose
	// debloquer l'histoire secrete
	public void callback (string sku) {
		
		if (sku == productId) {
			FadeOut.GetInstance().RestoreFader();
			
			// LoadSecretStory runs while the screen is faded in.
			Fader.Instance.FadeIn(2.0f)
				.Pause(0.5f)
					.StartCoroutine(this, LoadSecretStory())
				.FadeOut(2.0f)
			;
			
			transform.parent.GetComponent<TweenUIPosition>().PlayReverse();
		}
	}
	//callback lorsque le joueur a acheté quelque chose - fin

	
	private IEnumerator LoadSecretStory() {
		// Records the chapter as unlocked before loading. histoireFile must hold an integer for
		// the parse below.
		MyPlayerPrefs.SetInt("chapitre-" + histoireFile, 1);
		HistoireGoogleFU.GetInstance().ClickOnLongStory(int.Parse(histoireFile));
		yield break;
	}
	
	
	
}
