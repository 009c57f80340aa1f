using UnityEngine;

/// <summary>
/// Simple helper class that cleans up stale listeners in Messenger on scene changes.
/// </summary>
public sealed class MessengerHelper : MonoBehaviour
{
	private void Awake()
	{
		// make this host persistent!
		DontDestroyOnLoad( gameObject );
	}


	/// <summary>
	/// Runs after every scene load, because Awake keeps this object alive.
	/// </summary>
	public void OnLevelWasLoaded( int unused )
	{
		Messenger.Cleanup();
	}

}
