/*
 * Fetches a news item for the current language and shows it once. The response id is compared with
 * the last id stored in MyPlayerPrefs. Open and Close slide the panel, register Close with
 * BackButton and move the UI selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Actu : MonoBehaviour
{

    public GameObject ActuPanel;

    /// <summary>
    /// Set in Awake, so GetInstance returns null before any Awake and the latest instance after.
    /// </summary>
    static Actu instance = null;

    public string urlActu = "gateway.php?action=actu";

    void Awake()
    {
        instance = this;
    }

    public static Actu GetInstance()
    {
        return instance;
    }

    // Use this for initialization
    void Start()
    {
        GetActu();
    }


    void GetActu()
    {
        GetWWWCrypt Cryptage = GetWWWCrypt.GetInstance();

        SortedDictionary<string, string> SD = new SortedDictionary<string, string>();

        SD.Add("lang", i18n.GetInstance().GetLangue().ToLower());

        // The error callback does nothing, so a failed request shows no panel.
        Cryptage.POST(urlActu, SD, CallbackGetActu, () => { return; });
    }

    static GetWWWCrypt.CallbackEventErrorHandler kk;

    public void CallbackGetActu(SortedDictionary<string, string> SD2)
    {
        if (SD2.ContainsKey("actu_id"))
        {
            int lastActu = MyPlayerPrefs.GetInt("last_actu", 0);

            // Example: stored 3 and received "5" opens the text and stores 5. Received "3" does
            // nothing. A non-numeric id makes int.Parse throw.
            if (lastActu < int.Parse(SD2["actu_id"]))
            {
                Open(SD2["actu_text"]);

                MyPlayerPrefs.SetInt("last_actu", int.Parse(SD2["actu_id"]));
            }
        }
    }

    void Open(string s)
    {
        ActuPanel.transform.Find("container/Text").GetComponent<UnityEngine.UI.Text>().text = s;
        ActuPanel.GetComponent<TweenUIPosition>().PlayForward();

        BackButton.GetInstance().Register(Close);

        EventSystem.current.SetSelectedGameObject(ActuPanel.transform.Find("CloseBtn").gameObject);
    }

    public void Close()
    {
        ActuPanel.GetComponent<TweenUIPosition>().PlayReverse();
        BackButton.GetInstance().Unregister(Close);

        // Selection moves to the MenuBtn sibling under the panel's parent.
        EventSystem.current.SetSelectedGameObject(ActuPanel.transform.parent.Find("MenuBtn").gameObject);
    }
}
