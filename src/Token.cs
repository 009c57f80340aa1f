/*
 * Sends named token values to a server gateway and reads them back, using GetWWWCrypt's POST with
 * a sorted map of parameters. Every call returns at once, without touching the network, while
 * Config's saveServer flag is off. Save sends the name and value and discards the reply, while
 * GetAll passes the server's reply to the caller's callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class Token : MonoBehaviour {

	public static string urlSave ="gateway.php?action=token_save";
	public static string urlGet = "gateway.php?action=token_get";
	public static string urlGetAll = "gateway.php?action=token_getall";

	public static void Save(string tokenName, string tokenValue)
	{
		if (Config.GetInstance().saveServer == false)
			return;

		GetWWWCrypt W = GetWWWCrypt.GetInstance();
		SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
		SD.Add("token_name", tokenName);
		SD.Add("token_value", tokenValue);
		// The success handler is empty and the failure handler only holds a comment, so the caller
		// never learns whether the save reached the server.
		W.POST(urlSave, SD,delegate(SortedDictionary<string, string> SD2){
		},
			delegate(){
			// perdu
		});
	}

	public static void Get(string tokenName)
	{
	}

	public static void GetAll(GetWWWCrypt.CallbackEventHandler callback)
	{
		if (Config.GetInstance().saveServer == false)
			return;

		GetWWWCrypt W = GetWWWCrypt.GetInstance();
		SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
		// An empty map is posted, so the request carries no parameters of its own.
		W.POST(urlGetAll, SD,callback,
			delegate(){
			// perdu
		});
	}
}
