using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup d'information avec un seul bouton OK.
/// </summary>
public class Alert : MonoBehaviour
{
	private static Alert Instance;

	public delegate void CallbackEventHandler();

	private CallbackEventHandler callback;

	void Awake()
	{
		Instance = this;
	}

	public static Alert GetInstance()
	{
		return Instance;
	}

	public void Display(CallbackEventHandler C, string texte)
	{
		callback = C;
		transform.Find("Text").GetComponent<Text>().text = texte;
		GetComponent<TweenUIPosition>().PlayForward();
	}

	/// <summary>
	/// Cache la popup puis appelle le callback (qui peut en rouvrir une).
	/// </summary>
	public void OnClickOk()
	{
		GetComponent<TweenUIPosition>().PlayReverse();
		CallbackEventHandler C = callback;
		callback = null;
		if (C != null)
		{
			C();
		}
	}
}
