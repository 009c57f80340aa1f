using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Donnees du joueur cote serveur : nombre de filleuls, bonus video du jour.
/// </summary>
public class Joueur : MonoBehaviour
{
	private static Joueur Instance;

	public string urlFilleuls = "gateway.php?action=filleuls_get";
	public string urlVideoJour = "gateway.php?action=video_jour";

	void Awake()
	{
		Instance = this;
	}

	public static Joueur GetInstance()
	{
		if (Instance == null)
		{
			Instance = new GameObject("Joueur").AddComponent<Joueur>();
		}
		return Instance;
	}

	/// <summary>
	/// Le callback recoit la reponse du serveur, qui porte "nb" ; rien n'est appele sans elle.
	/// </summary>
	public void GetNbFilleuls(GetWWWCrypt.CallbackEventHandler callback)
	{
		SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
		GetWWWCrypt.GetInstance().POST(urlFilleuls, SD, (SortedDictionary<string, string> SD2) =>
		{
			if (SD2.ContainsKey("nb") && callback != null)
			{
				callback(SD2);
			}
		}, () => { Debug.LogWarning("Joueur: nombre de filleuls indisponible"); });
	}

	public void videoDuJour()
	{
		SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
		GetWWWCrypt.GetInstance().POST(urlVideoJour, SD, (SortedDictionary<string, string> SD2) =>
		{
			Config.GetInstance().video_jour = SD2.ContainsKey("video_jour") && SD2["video_jour"] == "1";
		}, () => { Debug.LogWarning("Joueur: video du jour indisponible"); });
	}
}
