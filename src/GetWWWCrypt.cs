using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Envoie les requetes signees au serveur du jeu (gateway.php) et rend la reponse JSON a plat.
/// </summary>
public class GetWWWCrypt : MonoBehaviour
{
	private static GetWWWCrypt Instance;

	public delegate void CallbackEventHandler(SortedDictionary<string, string> post);
	public delegate void CallbackEventErrorHandler();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Cree l'objet hote (garde entre les scenes) au premier appel s'il n'y en a pas.
	/// </summary>
	public static GetWWWCrypt GetInstance()
	{
		if (Instance == null)
		{
			GameObject go = new GameObject("GetWWWCrypt");
			DontDestroyOnLoad(go);
			Instance = go.AddComponent<GetWWWCrypt>();
		}
		return Instance;
	}

	/// <summary>
	/// Ajoute user_id et apps (si l'appelant ne les a pas mis) puis le hash MD5 des valeurs dans
	/// l'ordre des cles suivi de la CryptoKey, et poste le tout sur l'hote choisi par Config.
	/// </summary>
	public void POST(string url, SortedDictionary<string, string> parameters, CallbackEventHandler success, CallbackEventErrorHandler error)
	{
		Config C = Config.GetInstance();
		if (C == null)
		{
			Debug.LogError("GetWWWCrypt: pas de Config dans la scene, requete " + url + " abandonnee");
			if (error != null) error();
			return;
		}

		string baseUrl = C.host;
		if (C.useHost2)
		{
			baseUrl = C.host2;
		}
		else if (C.useHost3)
		{
			baseUrl = C.host3;
		}

		SortedDictionary<string, string> champs = new SortedDictionary<string, string>();
		if (parameters != null)
		{
			foreach (KeyValuePair<string, string> kv in parameters)
			{
				champs[kv.Key] = kv.Value;
			}
		}
		if (!champs.ContainsKey("user_id"))
		{
			champs.Add("user_id", UniqueId.GetUniqueId());
		}
		if (!champs.ContainsKey("apps"))
		{
			champs.Add("apps", C.apps);
		}
		champs.Remove("hash");

		string aSigner = string.Empty;
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string, string> kv in champs)
		{
			string valeur = kv.Value == null ? string.Empty : kv.Value;
			aSigner += valeur;
			form.AddField(kv.Key, valeur);
		}
		form.AddField("hash", MD5.Md5Sum(aSigner + C.CryptoKey));

		StartCoroutine(_POST(baseUrl + url, form, success, error));
	}

	IEnumerator _POST(string fullUrl, WWWForm form, CallbackEventHandler success, CallbackEventErrorHandler error)
	{
		WWW www = new WWW(fullUrl, form);
		yield return www;

		SortedDictionary<string, string> reponse = null;
		if (www.error == null)
		{
			try
			{
				reponse = new SortedDictionary<string, string>();
				JSONNode N = JSON.Parse(www.text);
				if (N != null)
				{
					foreach (string k in N.Keys)
					{
						// Un objet ou une liste (normalement deja en texte) est rendu en JSON.
						JSONNode valeur = N[k];
						reponse[k] = valeur.Count > 0 ? valeur.ToString() : valeur.Value;
					}
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("GetWWWCrypt: reponse illisible de " + fullUrl + " : " + e.Message);
				reponse = null;
			}
		}
		else
		{
			Debug.LogWarning("GetWWWCrypt: " + fullUrl + " -> " + www.error);
		}

		if (reponse == null)
		{
			if (Config.GetInstance() != null) Config.GetInstance().Connected = false;
			if (error != null) error();
		}
		else
		{
			if (Config.GetInstance() != null) Config.GetInstance().Connected = true;
			if (success != null) success(reponse);
		}
	}
}
