using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Evenements envoyes a Facebook.
/// </summary>
public class FBCaller
{
	private static FBCaller Instance;

	public static FBCaller GetInstance()
	{
		if (Instance == null)
		{
			Instance = new FBCaller();
		}
		return Instance;
	}

	/// <summary>
	/// null tant que le joueur n'est pas connecte a Facebook.
	/// </summary>
	public static string GetFBUserId()
	{
		if (AccessToken.CurrentAccessToken == null)
		{
			return null;
		}
		return AccessToken.CurrentAccessToken.UserId;
	}

	public void TrackLevel(int level)
	{
		FB.LogAppEvent("fb_mobile_level_achieved", null, new Dictionary<string, object> { { "fb_level", level.ToString() } });
	}

	public void TrackTutorial()
	{
		FB.LogAppEvent("fb_mobile_tutorial_completion", null, new Dictionary<string, object> { { "fb_success", "1" } });
	}

	public void TrackViewRewardedVideo()
	{
		FB.LogAppEvent("rewarded_video_viewed");
	}
}
