/*
 * Returns Unity's device identifier, which GetWWWCrypt sends as user_id.
 */
using UnityEngine;

public class UniqueId
{
	public static string GetUniqueId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
