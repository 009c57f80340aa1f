/*
 * On Start, posts one signed request for the server time and stores its "timestamp" field as an
 * int. A failed request only logs a warning, and a missing or non-integer field leaves the stored
 * value as it was.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Heure du serveur (secondes unix), demandee une fois au demarrage.
/// </summary>
public class GetTimeStamp : MonoBehaviour
{
	private static GetTimeStamp Instance;

	public string urlTimeStamp = "gateway.php?action=timestamp";

	private int lastServerTime;

	void Awake()
	{
		Instance = this;
	}

	public static GetTimeStamp GetInstance()
	{
		if (Instance == null)
		{
			Instance = new GameObject("GetTimeStamp").AddComponent<GetTimeStamp>();
		}
		return Instance;
	}

	void Start()
	{
		// The dictionary is left empty because GetWWWCrypt.POST adds user_id, apps and the hash
		// itself.
		SortedDictionary<string, string> SD = new SortedDictionary<string, string>();
		GetWWWCrypt.GetInstance().POST(urlTimeStamp, SD, (SortedDictionary<string, string> SD2) =>
		{
			int ts;
			if (SD2.ContainsKey("timestamp") && int.TryParse(SD2["timestamp"], out ts))
			{
				lastServerTime = ts;
			}
		}, () => { Debug.LogWarning("GetTimeStamp: heure du serveur indisponible"); });
	}

	/// <summary>
	/// 0 tant qu'aucune heure n'est arrivee.
	/// </summary>
	public int GetLastServerTime()
	{
		return lastServerTime;
	}
}
