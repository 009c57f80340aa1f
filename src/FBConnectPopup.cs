/*
 * Slides the popup in and out with its TweenUIPosition and keeps Close registered on the back
 * button while it is open; the ouvert flag stops repeated Open calls from registering Close twice.
 */
using UnityEngine;

/// <summary>
/// Popup qui propose de lier le compte Facebook.
/// </summary>
public class FBConnectPopup : MonoBehaviour
{
	private static FBConnectPopup Instance;

	private bool ouvert;

	void Awake()
	{
		Instance = this;
	}

	public static FBConnectPopup GetInstance()
	{
		if (Instance == null)
		{
			GameObject go = new GameObject("FBConnectPopup");
			// Added first because Open and Close fetch this component.
			go.AddComponent<TweenUIPosition>();
			Instance = go.AddComponent<FBConnectPopup>();
		}
		return Instance;
	}

	public void Open()
	{
		GetComponent<TweenUIPosition>().PlayForward();
		if (!ouvert)
		{
			BackButton.GetInstance().Register(Close);
		}
		ouvert = true;
	}

	public void Close()
	{
		GetComponent<TweenUIPosition>().PlayReverse();
		BackButton.GetInstance().Unregister(Close);
		ouvert = false;
	}
}
