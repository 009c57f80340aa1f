using UnityEngine;

public class Amazon
{
	/// <summary>
	/// Vrai quand le jeu a ete installe par le magasin d'Amazon.
	/// </summary>
	public static bool isItAmazon()
	{
		return Application.installerName == "com.amazon.venezia";
	}
}
