using UnityEngine;

public class AndroidVersion
{
	/// <summary>
	/// Le niveau d'API lu dans SystemInfo.operatingSystem ("Android OS 6.0 / API-23" donne 23),
	/// 0 hors Android.
	/// </summary>
	public static int GetSDKLevel()
	{
		string os = SystemInfo.operatingSystem;
		if (os == null || !os.StartsWith("Android"))
		{
			return 0;
		}

		int debut = os.IndexOf("API-");
		if (debut < 0)
		{
			return 0;
		}
		debut += 4;
		int fin = debut;
		while (fin < os.Length && char.IsDigit(os[fin]))
		{
			fin++;
		}

		int niveau;
		if (int.TryParse(os.Substring(debut, fin - debut), out niveau))
		{
			return niveau;
		}
		return 0;
	}
}
