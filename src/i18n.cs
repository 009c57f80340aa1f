using UnityEngine;
using SimpleJSON;

/// <summary>
/// Traductions lues dans Resources/Lang/&lt;LANGUE&gt;.json (un objet JSON a plat).
/// </summary>
public class i18n
{
	private static i18n Instance;

	private JSONNode Traductions;
	private string LangueChargee;

	public static i18n GetInstance()
	{
		if (Instance == null)
		{
			Instance = new i18n();
		}
		return Instance;
	}

	/// <summary>
	/// La langue choisie ("lang"), sinon celle de secours de Config.
	/// </summary>
	public string GetLangue()
	{
		string langue = MyPlayerPrefs.GetString("lang", "");
		if (langue == string.Empty)
		{
			langue = Config.LangFallBack;
		}
		return langue;
	}

	/// <summary>
	/// Une cle inconnue rend la cle elle-meme, une cle vide rend "".
	/// </summary>
	public string getTranslation(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}

		Charger(GetLangue());
		if (Traductions == null)
		{
			return key;
		}

		JSONNode N = Traductions[key];
		if (N == null)
		{
			return key;
		}
		return N.Value;
	}

	/// <summary>
	/// Le fichier n'est lu et analyse qu'une fois par langue.
	/// </summary>
	private void Charger(string langue)
	{
		if (langue == LangueChargee)
		{
			return;
		}
		LangueChargee = langue;

		TextAsset fichier = Resources.Load("Lang/" + langue) as TextAsset;
		if (fichier == null && langue != Config.LangFallBack)
		{
			fichier = Resources.Load("Lang/" + Config.LangFallBack) as TextAsset;
		}
		if (fichier == null)
		{
			Debug.LogError("i18n: pas de fichier Lang/" + langue);
			Traductions = null;
			return;
		}
		Traductions = JSON.Parse(fichier.ToString());
	}
}
