using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bouton retour (Android) : pile des fermetures enregistrees, la derniere est appelee sur Echap.
/// </summary>
public class BackButton : MonoBehaviour
{
	private static BackButton Instance;

	public delegate void CallbackEventHandler();

	private List<CallbackEventHandler> Pile = new List<CallbackEventHandler>();

	void Awake()
	{
		Instance = this;
	}

	public static BackButton GetInstance()
	{
		if (Instance == null)
		{
			GameObject go = new GameObject("BackButton");
			DontDestroyOnLoad(go);
			Instance = go.AddComponent<BackButton>();
		}
		return Instance;
	}

	public void Register(CallbackEventHandler C)
	{
		Pile.Add(C);
	}

	/// <summary>
	/// Retire la derniere inscription de ce delegue (meme methode sur le meme objet).
	/// </summary>
	public void Unregister(CallbackEventHandler C)
	{
		int i = Pile.LastIndexOf(C);
		if (i >= 0)
		{
			Pile.RemoveAt(i);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && Pile.Count > 0)
		{
			// Retire avant l'appel : la fermeture appelee peut se desinscrire ou en inscrire une autre.
			CallbackEventHandler C = Pile[Pile.Count - 1];
			Pile.RemoveAt(Pile.Count - 1);
			C();
		}
	}

	/// <summary>
	/// Les fenetres de la scene precedente n'existent plus : leurs fermetures sont oubliees.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		Pile.Clear();
	}
}
