/*
 * Makes the handheld device vibrate through Unity's Handheld API.
 */
using UnityEngine;

public class FX
{
	public static void Vibrate()
	{
		Handheld.Vibrate();
	}
}
