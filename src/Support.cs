/*
 * Shows a FAQ popup fetched from the server. Open posts the current language to urlFAQ. On success
 * it parses the "faq" JSON list into parallel question, answer and action arrays, creates one row
 * per entry tagged with its index, links vertical navigation from CloseBtn down the rows, and
 * slides the popup in. A row click calls OpenReponse with that index, which shows the answer and
 * the buttons chosen by the entry's action code. Close clears the arrays and destroys the rows, so
 * the next Open rebuilds everything from the server.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Support : MonoBehaviour
{
	/// <summary>
	/// Set in Start; GetInstance returns null before that.
	/// </summary>
	private static Support instance = null;

	public GameObject SupportPopup;
	public GameObject SupportPopupGrid;
	public GameObject prefabChoixQuestion;
	public GameObject PanelReponse;
	public GameObject Text_question;
	public GameObject Text_reponse;
	public GameObject BtnContactUs;
	public GameObject BtnBanque;
	public GameObject BtnFBPage;
	public GameObject BtnFBLiaison;
	public GameObject SiCela;

	/// <summary>
	/// These arrays are indexed by the repId given to each row. They are filled only in the POST
	/// success callback, so OpenReponse depends on Populate having completed.
	/// </summary>
	string[] questions;
	string[] reponses;
	string[] actions;
	public string urlFAQ = "gateway.php?action=getfaq";

	public static Support GetInstance()
	{
		return instance;
	}

	void Start()
	{
		instance = this;
	}

    /*
     * Ferme l'onglet support
     */
	public void Close()
	{
		SupportPopup.GetComponent<TweenUIPosition>().PlayReverse();
		BackButton.GetInstance().Unregister(Close);        
		CloseReponse();
        questions = null;
        reponses = null;
        actions = null;
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in SupportPopupGrid.transform) children.Add(child.gameObject);
        children.ForEach(child => Destroy(child));
        // The selection moves to an object found by the name MenuBtn; if none exists, the
        // selection is cleared.
        EventSystem.current.SetSelectedGameObject(GameObject.Find("MenuBtn"));
    }

	public void Open()
	{
		Populate();
	}

    /*
     * Fonction qui genere la liste de question / reponse interactive
     */
	private void Populate()
	{
        GetWWWCrypt W = GetWWWCrypt.GetInstance();

        SortedDictionary<string, string> Dpost = new SortedDictionary<string, string>();

        // The language is the only parameter posted.
        Dpost.Add("langue", i18n.GetInstance().GetLangue());
        Debug.Log("lg "+ i18n.GetInstance().GetLangue());

        W.POST(urlFAQ, Dpost, (
            (SortedDictionary<string, string> SD2) =>
            {
                // Each element must have q, r and act fields; three entries give arrays of length
                // 3 and rows with ids 0, 1 and 2.
                var N = SimpleJSON.JSON.Parse(SD2["faq"]);
                var length = N.Count;
                questions = new string[length];
                reponses = new string[length];
                actions = new string[length];
                GameObject go;
                GameObject[] btnList = new GameObject[length];
                for (int i = 0; i < length; i++)
                {
                    questions[i] = N[i]["q"];
                    reponses[i] = N[i]["r"];
                    actions[i] = N[i]["act"];
                    go = Instantiate(prefabChoixQuestion);
                    go.GetComponent<SupportViewReponse>().repId = i;
                    go.transform.Find("Question").GetComponent<Text>().text = questions[i];
                    // Assigning parent keeps the world scale, so the local scale is reset to 1
                    // afterwards.
                    go.transform.parent = SupportPopupGrid.transform;
                    go.transform.localScale = new Vector3(1f, 1f, 1f);
                    btnList[i] = go.transform.Find("Btn").gameObject;
                }
                //Fabrication d'une navigation verticale
                Navigation nav;
                ColorBlock cb;
                for (int i = 0; i < length; i++)
                {
                    // Navigation and ColorBlock are structs, so each is copied, changed and
                    // assigned back.
                    nav = btnList[i].GetComponent<Button>().navigation;

                    // With three rows: row 0 goes up to CloseBtn and down to row 1, row 1 goes up
                    // to 0 and down to 2, and row 2 goes up to 1 and keeps the prefab's down link.
                    if (i == 0)
                    {
                        nav.selectOnUp = SupportPopup.transform.Find("CloseBtn").gameObject.GetComponent<Button>();
                    }
                    else
                    {
                        nav.selectOnUp = btnList[i - 1].GetComponent<Button>();
                    }
                    if (i < length - 1)
                    {
                        nav.selectOnDown = btnList[i + 1].GetComponent<Button>();
                    }
                    btnList[i].GetComponent<Button>().navigation = nav;
                    cb = btnList[i].GetComponent<Button>().colors;
                    cb.highlightedColor = Config.GetInstance().HighlightedButtonColor;
                    btnList[i].GetComponent<Button>().colors = cb;
                }
                nav = SupportPopup.transform.Find("CloseBtn").gameObject.GetComponent<Button>().navigation;
                // CloseBtn points down to the first row, or to nothing when the FAQ is empty; an
                // empty FAQ also leaves nothing selected.
                nav.selectOnDown = length > 0 ? btnList[0].GetComponent<Button>() : null;
                SupportPopup.transform.Find("CloseBtn").gameObject.GetComponent<Button>().navigation = nav;

                EventSystem.current.SetSelectedGameObject(length > 0 ? btnList[0] : null);

                OpenPopup();
            }
        ),
        (
            () =>
            {
            }
        )
        );
	}

	private void OpenPopup()
	{
		// Registering with BackButton lets the back key close the popup.
		BackButton.GetInstance().Register(Close);
		SupportPopup.GetComponent<TweenUIPosition>().PlayForward();
	}

    /*
     * Fonction de gestion de la reponse (voir le prefab quenstion in support)
     */
	public void OpenReponse(int repId)
	{
		// The back key is registered here as well, so it can close the answer panel.
		BackButton.GetInstance().Register(CloseReponse);
		PanelReponse.SetActive(true);
		Text_question.GetComponent<Text>().text = questions[repId];
		Text_reponse.GetComponent<Text>().text = reponses[repId];
        // All action buttons are hidden first, so "none" and any unknown code leave only the text
        // visible.
        SiCela.SetActive(false);
        BtnBanque.SetActive(false);
        BtnContactUs.SetActive(false);
        BtnFBPage.SetActive(false);
        BtnFBLiaison.SetActive(false);

    if (actions[repId] == "none")
    {

    }
    else if (actions[repId] == "fb")
    {
        // "fb" shows the Facebook link together with the contact button and the SiCela label;
        // "fbonly" shows just the link.
        BtnFBLiaison.SetActive(true);
        BtnContactUs.SetActive(true);
        SiCela.SetActive(true);
    }
    else if (actions[repId] == "fbonly")
    {
        BtnFBLiaison.SetActive(true);
    }
    else if (actions[repId] == "email")
    {
        BtnContactUs.SetActive(true);
        SiCela.SetActive(true);
    }
    else if (actions[repId] == "fbpage")
    {
        BtnFBPage.SetActive(true);
    }
    else if (actions[repId] == "banque")
    {
        BtnBanque.SetActive(true);
    }

  }
    /*
     * Fonction de fermeture de la reponse (voir le prefab quenstion in support)
     */
	public void CloseReponse()
	{
		BackButton.GetInstance().Unregister(CloseReponse);
		PanelReponse.SetActive(false);
	}
}
