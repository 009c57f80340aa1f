using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LongStoryExpli : MonoBehaviour {

	public GameObject expliGO;
	public GameObject expliConfirm;

	/// <summary>
	/// Text 1 is showing at start. With nbEtape 3, clicks one and two show texts 2 and 3, and the
	/// third opens LongStory.
	/// </summary>
	private int etape = 1;
	private int nbEtape = 3;


	public void Open() {
		gameObject.GetComponent<TweenUIPosition>().PlayForward();

		// BACK BUTTON - go back : le long story est fermable via back button
		BackButton.GetInstance().Register(Close);
	}

	public void Close() {
		gameObject.GetComponent<TweenUIPosition>().PlayReverse();

		// BACK BUTTON - go back : rendre non appelable la fermeture du long story via back button
		BackButton.GetInstance().Unregister(Close);
		EventSystem.current.SetSelectedGameObject(transform.parent.Find("MenuBtn").gameObject);
	}


	public void OnClick() {
		// etape is never reset, so every click after the last text opens the confirmation again.
		etape++;

		// nouvelle expli
		if (etape <= nbEtape) {
			expliGO.GetComponent<Text>().text = i18n.GetInstance().getTranslation("HISTOIRE_LONGUE_EXPLI_" + etape);
		}
		// on est à la fin de l'expli
		// on ferme, et on montre le go de confirmation
		else {
			expliConfirm.GetComponent<LongStory>().Open();

			// Moves UI selection to the unlock button of the confirmation panel.
			EventSystem.current.SetSelectedGameObject(expliConfirm.transform.Find("SecretStoryButton").gameObject);
		}
	}
}
