/*
 * Slides in a yes/no popup with the given text and keeps one callback; Yes slides it out and runs
 * the callback, No slides it out and drops it. GetInstance creates nothing, so it stays null until
 * a Confirm has awakened.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup de confirmation Oui / Non ; seul Oui appelle le callback.
/// </summary>
public class Confirm : MonoBehaviour
{
	private static Confirm Instance;

	public delegate void CallbackEventHandler();

	private CallbackEventHandler callback;

	void Awake()
	{
		Instance = this;
	}

	public static Confirm GetInstance()
	{
		return Instance;
	}

	public void Display(CallbackEventHandler C, string texte)
	{
		callback = C;
		transform.Find("Text").GetComponent<Text>().text = texte;
		GetComponent<TweenUIPosition>().PlayForward();
	}

	public void OnClickYes()
	{
		GetComponent<TweenUIPosition>().PlayReverse();
		CallbackEventHandler C = callback;
		// Cleared before the call, so a callback that calls Display again keeps its new callback.
		callback = null;
		if (C != null)
		{
			C();
		}
	}

	public void OnClickNo()
	{
		GetComponent<TweenUIPosition>().PlayReverse();
		callback = null;
	}
}
