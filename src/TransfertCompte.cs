/*
 * Shows the device's unique id as a transfer code and can open the mail app with a message
 * prefilled with the app name, bundle and that code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TransfertCompte : MonoBehaviour {
	public Text MyCode;

	void Start () {
		MyCode.text = UniqueId.GetUniqueId();
	}

    public void AutoEmail()
	{
		string URL = "mailto:?";
		URL += "subject="+Config.GetInstance().AppName+"&";
		URL += "body=";
		// nom du jeu
		URL += "("+Config.GetInstance().AppName+"%20"+Config.GetInstance().Bundle+")%0a";
		
		// code 
		URL += i18n.GetInstance().getTranslation("VOTRE_CODE").Replace(" ", "%20") +"%20:%20"+UniqueId.GetUniqueId()+"%0a";

		Debug.Log(URL);

		Application.OpenURL(URL);
	}
	public void Fusion()
	{
		// The confirm callback is empty, so confirming changes nothing here.
		Confirm.GetInstance().Display(delegate(){
			// back
		}, i18n.GetInstance().getTranslation("CONFIRM_FUSION_COMPTE"));
	}
}
