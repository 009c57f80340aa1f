/*
 * Fetches, shows and spends the player's energy through a server gateway, and opens a purchase
 * popup when spending is refused. On Start, a translator is taken and LoadNRJ posts to
 * urlGetEnergie through GetWWWCrypt; the reply goes to DisplayNRJ, which updates the button labels
 * and the stored totals. Decrease sends the current story position from HistoireGoogleFU plus the
 * saved influence to urlSpendEnergie. A reply with ok "1" redisplays the energy and runs the
 * caller's callback; any other reply shows the not-enough-energy alert, whose action opens the
 * bank or early-bird popup. A network failure shows an alert that loads the "Main" scene.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;

using UnityEngine.UI;

public class Energie : MonoBehaviour 
{	
    /// <summary>
    /// Set by Awake to the scene's component and handed out by GetInstance.
    /// </summary>
    private static Energie Instance ;
    public GameObject EnergieBtn;
    public GameObject AlertTextPopup;
    public GameObject BanquePopup;
    public GameObject EarlyBirdPopup;
    public GameObject Loader;
    /// <summary>
    /// Daily plus bonus energy from the last DisplayNRJ call.
    /// </summary>
    public int sumEnergieRestante;
    public int energie_quotidienne;

    private i18n Translator;
    public string urlSpendEnergie="gateway.php?action=histoire_spendenergie";
    public string urlGetEnergie="gateway.php?action=energie_get";

    private Energie()
    {

    }
    // Use this for initialization
    void Awake () {
        Instance = this ;
    }

    private void Start()
    {
        Translator = i18n.GetInstance ();
        LoadNRJ ();
    }
    public static Energie GetInstance()
    {
        if (Instance == null)
        {
            Instance = new Energie();

            Instance.Translator = i18n.GetInstance();

        }
        return Instance;
    }
    private void LoadNRJ()
    {
        // Sends no parameters; the failure callback is empty, so on a network error the labels
        // keep their previous values.
        GetWWWCrypt.GetInstance().POST(urlGetEnergie, new SortedDictionary<string, string>(), (SortedDictionary<string, string> SD2) =>
        {
            DisplayNRJ(int.Parse(SD2["energie"]), int.Parse(SD2["energie_bonus"]));
        }, () => { });
    }
    public delegate void CallbackEventHandler(SortedDictionary<string, string> post);
    /// <summary>
    /// The callback runs only after a successful spend and receives the full server reply.
    /// </summary>
    public void Decrease(CallbackEventHandler C)
    {
        GetWWWCrypt W = GetWWWCrypt.GetInstance();
        SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();

        parameters.Add("histoire", HistoireGoogleFU.GetInstance().histoire);
        parameters.Add("chapitre", HistoireGoogleFU.GetInstance().chapitre.ToString());
        parameters.Add("scene", HistoireGoogleFU.GetInstance().scene.ToString());
        parameters.Add("phrase", HistoireGoogleFU.GetInstance().phrase.ToString());
        parameters.Add("next", HistoireGoogleFU.GetInstance().ecran._NEXT);
        parameters.Add("langue", i18n.GetInstance().GetLangue());
        
        // Reads the saved influence for the current story and chapter, for example story "h1",
        // chapter 2 reads "influence_h1_chapitre_2", defaulting to 0 when nothing was saved.
        int influence = MyPlayerPrefs.GetInt("influence_" + HistoireGoogleFU.GetInstance().histoire + "_chapitre_" + HistoireGoogleFU.GetInstance().chapitre, 0);
        parameters.Add("influence", influence.ToString());

        // The loader stays visible until one of the two callbacks hides it.
        Loader.SetActive(true);
        W.POST(urlSpendEnergie, parameters, (SortedDictionary<string, string> SD2) =>
        {
            Loader.SetActive(false);
            // Only the exact string "1" counts as success.
            if (SD2["ok"] == "1")
            {
                // Utiliser les donnees de la reponse pour modifier la nrj
                DisplayNRJ(int.Parse(SD2["energie"]), int.Parse(SD2["energie_bonus"]));
                C.Invoke(SD2);
            }
            else
            {
                PopupPasAssezEnergie();
                // On a refusal, clears the story's nextInProgress flag here; the success path
                // leaves that flag to the callback.
                HistoireGoogleFU.GetInstance().nextInProgress = false;
            }
        }, () => {
            Loader.SetActive(false);
            Alert.GetInstance().Display(() => {
                Application.LoadLevelAsync( "Main" );
            }, i18n.GetInstance().getTranslation("ERROR_CONNEXION_SERVER"));
        });
    }

    public void DisplayNRJ(int energie, int energie_bonus)
    {
        // For example energie 40 and energie_bonus 10 give sumEnergieRestante 50, a label ending
        // in "40/" plus the configured maximum, and a bonus label " +10" plus its translation.
        sumEnergieRestante = energie + energie_bonus;
        energie_quotidienne = energie;
		EnergieBtn.transform.Find ("Text").GetComponent<Text> ().text = Translator.getTranslation ("ENERGIE").ToUpper () + " " + energie + "/" + Config.GetInstance ().MaxNrj;
		EnergieBtn.transform.Find ("TextEnergieBonus").GetComponent<Text> ().text = " +" + energie_bonus + " " + i18n.GetInstance().getTranslation ("ENERGIE_BONUS");

        if (energie <= 0)
        {
            // Only raises the flag from 0 to 1; nothing here sets it back.
            int canSee = MyPlayerPrefs.GetInt("earlybird_can_see", 0);
            if (canSee == 0)
            {
                MyPlayerPrefs.SetInt("earlybird_can_see", 1);
            }
        }
        // Runs on every display at or below 100, including the first load and each spend.
        if (energie <= 100)
        {
            Debug.Log("videoDuJour Energie DisplayNRJ <= 100");
            Joueur.GetInstance().videoDuJour();
        }
    }

    public void BanqueIncrease(int n)
    {

    }
    public void PopupBanque()
    {
        OpenBanque();
    }
    public void PopupPasAssezEnergie()
    {
        DisplayAlert();
    }
    public void DisplayAlert()
    {
        Alert AlertScript = AlertTextPopup.GetComponent<Alert>();
        AlertScript.Display(OpenBanque, Translator.getTranslation("PAS_ASSEZ_ENERGIE"));
    }
    /// <summary>
    /// Re-finds each popup by its scene path when the field is empty or lacks the expected
    /// component. With freeBuy on, the bank always opens; otherwise the early-bird popup opens
    /// while its countdown is above zero, and the bank opens after that.
    /// </summary>
    private void OpenBanque() {
       if (EarlyBirdPopup == null || EarlyBirdPopup.GetComponent<Earlybird>() == null)
        {
            EarlyBirdPopup = GameObject.Find("UI/PanelEarlyBirdPopup");
        }
        if (this.BanquePopup == null || this.BanquePopup.GetComponent<BanquePopup>() == null)
        {
            this.BanquePopup = GameObject.Find("UI/PanelBankPopup");
        }
        if (Config.GetInstance().freeBuy)
        {
            this.BanquePopup.SetActive(true);
            this.BanquePopup.GetComponent<BanquePopup>().Open();
        }
        else
        {
            if (EarlyBirdPopup.GetComponent<Earlybird>().secondesAvantFin > 0)
            {
                EarlyBirdPopup.GetComponent<Earlybird>().Open();
            } else
            {
                this.BanquePopup.SetActive(true);
                this.BanquePopup.GetComponent<BanquePopup>().Open();
            }
        }
    }
}
