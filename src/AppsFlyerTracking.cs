/*
 * Sends AppsFlyer an af_level_achieved event carrying the chapter number.
 */
using System.Collections.Generic;

public class AppsFlyerTracking
{
	public static void TrackProgress(int chapitre)
	{
		AppsFlyer.trackRichEvent("af_level_achieved", new Dictionary<string, string> { { "af_level", chapitre.ToString() } });
	}
}
