using UnityEngine;

/// <summary>
/// Publicites interstitielles, sauf quand le joueur n'en veut pas (Config.NoAds).
/// </summary>
public class AdsManager
{
	private static AdsManager Instance;

	public static AdsManager GetInstance()
	{
		if (Instance == null)
		{
			Instance = new AdsManager();
		}
		return Instance;
	}

	public void showInterstitial()
	{
		if (Config.GetInstance() != null && Config.GetInstance().NoAds)
		{
			return;
		}
		if (Ads.Interstitial.IsReady())
		{
			Ads.Interstitial.Show();
		}
		else
		{
			Debug.Log("AdsManager: pas d'interstitiel pret");
		}
	}
}
