using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using UnityEngine.UI;
using Xunit;

// Jobs 18-34 of shared/JOBS.md: menu, SDK and helper jobs, through the example's scenes.
public class MenuJobsTests : GameTest
{
	/// <summary>
	/// Android 6 OS string; Job26 and Job34 set SystemInfo.operatingSystem to it and restore the
	/// old value afterwards.
	/// </summary>
	const string Android6 = "Android OS 6.0 / API-23";

	[Fact]
	public void Job18_TransferShowsCodeMailsItAndConfirmsMerge()
	{
		Load("Main");
		Run("click UI/MenuBtn");
		Run("click UI/Menu/TransfertBtn");
		// The transfer code on the panel is the device's unique id, so the text must match it
		// exactly.
		string code = UniqueId.GetUniqueId();
		Assert.Equal(code, TextAt("UI/PanelTransfert/Code"));
		Run("click UI/PanelTransfert/EmailBtn");
		// The mail link has an empty recipient and carries the code in a URL-encoded body, with
		// spaces as %20 and line breaks as %0a.
		Assert.Contains("mailto:?subject=Otome1&body=(Otome1%20com.example.app2)%0aVotre%20code%20:%20" + code + "%0a", Application.OpenedURLs);
		Run("click UI/PanelTransfert/FusionBtn");
		// Merging first asks for confirmation; the panel text is checked through the screen dump.
		Assert.Contains("UI/PanelConfirm/Text: Fusionner ce compte avec celui de l'autre appareil ?", Screen());
	}

	[Fact]
	public void Job19_ScreenshotHidesUiWritesPngAndShares()
	{
		string png = Path.Combine(Application.persistentDataPath, "myImage.png");
		// The old PNG is deleted so the bytes read later can only come from this capture.
		File.Delete(png);
		// Emptied so the share list holds only this test's share.
		Prime31.EtceteraAndroid.Shared.Clear();
		Load("Main");
		Run("click UI/MenuBtn");
		// The button is invoked directly and just one frame is run, so the UI can be checked while
		// the capture is still under way.
		At("UI/Menu/ScreenshotBtn").GetComponent<Button>().onClick.Invoke();
		EngineHost.Frame(Program.FrameTime);
		// During the capture the listed UI is hidden and the viral picture shown.
		Assert.False(At("UI/MenuBtn").activeSelf);
		Assert.False(At("UI/InterfaceGUI").activeSelf);
		Assert.True(At("UI/ViralPic").activeSelf);
		Run("wait 0.5");
		// Only the first four bytes of the PNG signature are checked: 0x89 followed by "PNG".
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
		string text = "Regarde où j'en suis dans mon histoire !";
		// One share is recorded, its four values joined with '|': a title, the message twice, then
		// the PNG path.
		Assert.Equal(new[] { "Check this out!|" + text + "|" + text + "|" + png }, Prime31.EtceteraAndroid.Shared);
		Assert.True(At("UI/MenuBtn").activeSelf);
		// A capture without the viral picture does not take it from the next one.
		Run("wait 2");
		At("Screenshot").GetComponent<Screenshot>().ExecuteNoViralPic();
		Run("wait 2.5");
		// The capture started from the button after the no-picture one must show ViralPic again.
		At("UI/Menu/ScreenshotBtn").GetComponent<Button>().onClick.Invoke();
		EngineHost.Frame(Program.FrameTime);
		Assert.True(At("UI/ViralPic").activeSelf);
	}

	[Fact]
	public void Job20_SoundMutePausesSwapsIconAndIsKept()
	{
		try
		{
			Load("Main");
			Run("click UI/MenuBtn");
			Run("click UI/Menu/SoundBtn");
			Assert.True(AudioListener.pause);
			Assert.Equal("sound_off", At("UI/Menu/SoundBtn").GetComponent<Image>().sprite.name);
			// Clearing pause by hand before the reload shows that the muted state comes back from
			// what was saved, not from the listener left paused.
			AudioListener.pause = false;
			Load("Main"); // next run
			Assert.True(AudioListener.pause);
			Assert.Equal("sound_off", At("UI/Menu/SoundBtn").GetComponent<Image>().sprite.name);
			Run("click UI/MenuBtn");
			Run("click UI/Menu/SoundBtn");
			Assert.False(AudioListener.pause);
			Assert.Equal("sound_on", At("UI/Menu/SoundBtn").GetComponent<Image>().sprite.name);
			// Leaving the app pauses audio; resuming unpauses it because sound was turned back on
			// just before.
			Run("pause"); // the player leaves the app
			Assert.True(AudioListener.pause);
			Run("resume");
			Assert.False(AudioListener.pause);
		}
		finally { AudioListener.pause = false; }
	}

	[Fact]
	public void Job21_MenuSlidesInAndClosesAfter4sOrBack()
	{
		Load("Main");
		// The menu button's alpha tracks the menu: 1 while it is open, 0.5 once it has closed.
		Image bg = At("UI/MenuBtn").GetComponent<Image>();
		Run("click UI/MenuBtn");
		Assert.Contains("UI/Menu/AlbumBtn/Text", Screen());
		Assert.Equal(1f, bg.color.a);
		Run("wait 4");
		Assert.DoesNotContain("UI/Menu/AlbumBtn/Text", Screen());
		Assert.Equal(0.5f, bg.color.a);
		Run("click UI/MenuBtn");
		// The back command closes an open menu as well.
		Run("back");
		Assert.DoesNotContain("UI/Menu/AlbumBtn/Text", Screen());
	}

	[Fact]
	public void Job22_LabelsTranslatedAndUpperCased()
	{
		Load("Accueil", 0.5f);
		Assert.Equal("JOUER", TextAt("UI/PlayBtn/Text"));
		// This MyLocalize has no key set, so it translates the text already in the Text: SUPPORT
		// becomes Aide.
		GameObject plain = new GameObject("Plain");
		plain.AddComponent<Text>().text = "SUPPORT";
		plain.AddComponent<MyLocalize>();
		GameObject upper = new GameObject("Upper");
		upper.AddComponent<Text>();
		MyLocalize l = upper.AddComponent<MyLocalize>();
		l.key = "ENERGIE";
		// UpperCase upper-cases the translation, accents included, giving ÉNERGIE.
		l.UpperCase = true;
		// Components added after the scene has loaded are still translated once a frame has run.
		Run("wait 0.1");
		Assert.Equal("Aide", plain.GetComponent<Text>().text);
		Assert.Equal("ÉNERGIE", upper.GetComponent<Text>().text);
	}

	[Fact]
	public void Job23_MoreAppsIconScaledPanelShownClickOpensUrl()
	{
		Load("Accueil");
		// The fetched icon is scaled to 200 by 200 before it is shown.
		Texture2D icon = At("UI/PanelMoreApps/Icon").GetComponent<Image>().sprite.texture;
		Assert.Equal(200, icon.width);
		Assert.Equal(200, icon.height);
		Assert.True(At("UI/PanelMoreApps").transform.localPosition == Vector3.zero);
		Run("click UI/PanelMoreApps/Icon");
		Assert.Contains("https://play.example/store/apps/details?id=com.example.app3", Application.OpenedURLs);
	}

	[Fact]
	public void Job24_PlayGamesSignInAchievementsStatsAndSignOut()
	{
		// Chapter 3 is saved before launch. Signing in reports the achievements for the chapters
		// below it, two here, and not the one for chapter 3.
		MyPlayerPrefs.SetInt("chapitre", 3);
		PlayGamesPlatform.ReportedProgress.Clear();
		// The count is read first, since earlier tests may already have opened the achievements
		// UI.
		int shown = PlayGamesPlatform.AchievementsUIShown;
		Load("Main"); // first launch signs in once unasked
		Assert.Equal("Déconnexion", TextAt("UI/Menu/GPGSBtn/Text"));
		Assert.Contains("CggIhqOGlykQAhAF=100", PlayGamesPlatform.ReportedProgress);
		Assert.Contains("CggIhqOGlykQAhAG=100", PlayGamesPlatform.ReportedProgress);
		Assert.DoesNotContain("CggIhqOGlykQAhAH=100", PlayGamesPlatform.ReportedProgress);
		Assert.Equal("0", Me.Churn);
		Run("click UI/MenuBtn");
		Run("click UI/Menu/AchievementsBtn");
		Assert.Equal(shown + 1, PlayGamesPlatform.AchievementsUIShown);
		// The screenshot button reports progress 10 on its own achievement, the last one recorded.
		Run("click UI/Menu/ScreenshotBtn");
		Assert.Equal("CggIhqOGlykQAhAQ=10", PlayGamesPlatform.ReportedProgress.Last());
		// Clicking while signed in signs out: the label goes back to Connexion and the
		// achievements button hides.
		Run("click UI/Menu/GPGSBtn");
		Assert.Equal("Connexion", TextAt("UI/Menu/GPGSBtn/Text"));
		Assert.False(At("UI/Menu/AchievementsBtn").activeSelf);
	}

	[Fact]
	public void Job25_RewardRunsCallbackElseAddsThreeTurns()
	{
		Supersonic.ResetForTest();
		Load("Main");
		bool rewarded = false;
		MyIronSource.GetInstance().PlayVideo(() => rewarded = true);
		Assert.True(rewarded);
		Assert.Equal(new[] { "DefaultRewardedVideo" }, Supersonic.ShownPlacements);
		// A reward with no callback waiting goes to the mini game.
		int turns = MiniGame.GetInstance().turnNumber;
		// Once the callback is cleared, a reward adds three mini-game turns and saves the new
		// count under minigame_turns.
		MyIronSource.GetInstance().callback = null;
		Supersonic.Agent.showRewardedVideo("DefaultRewardedVideo");
		Assert.Equal(turns + 3, MiniGame.GetInstance().turnNumber);
		Assert.Equal(turns + 3, PlayerPrefs.GetInt("minigame_turns"));
		// On iOS the ads start with the iOS key.
		try
		{
			// The platform is switched before the load, and the key is set after LoadScene but
			// before settling, so ad setup starts with it.
			Application.platform = RuntimePlatform.IPhonePlayer;
			EngineHost.LoadScene("Main");
			At("IronSource").GetComponent<MyIronSource>().iOSKey = "ios-key";
			Program.Settle(0.5f);
			Assert.StartsWith("initRewardedVideo ios-key ", Supersonic.Calls.Last());
		}
		finally { Application.platform = RuntimePlatform.Android; }
	}

	[Fact]
	public void Job26_PushRegisteredOnceTagsSentOffAndroid()
	{
		string os = SystemInfo.operatingSystem;
		try
		{
			// On Android the device is registered with the server under the "android" platform,
			// and no OneSignal tags are sent.
			SystemInfo.operatingSystem = Android6;
			OneSignal.Tags.Clear();
			Load("Accueil", 0.5f);
			Assert.Equal("android", Me.PushPlatform);
			Assert.Equal("gcm-YOUR_GOOGLE_PROJECT_NUMBER", Me.PushToken);
			Assert.Empty(OneSignal.Tags);
			// The token is cleared so that any new registration on the next load would show.
			Me.PushToken = null;
			// Off Android no push token is registered; the language and chapter go to OneSignal as
			// tags instead.
			SystemInfo.operatingSystem = "iPhone OS 10.3";
			Load("Accueil", 0.5f);
			Assert.Null(Me.PushToken);
			Assert.Equal("FR", OneSignal.Tags["lang"]);
			Assert.Equal("1", OneSignal.Tags["chapter"]);
		}
		finally { SystemInfo.operatingSystem = os; }
	}

	[Fact]
	public void Job27_ReminderScheduledSummaryTwoSecondsLaterCancel()
	{
		Load("Main", 0.5f);
		var scheduled = Prime31.EtceteraAndroid.Scheduled;
		scheduled.Clear();
		Run("click UI/MenuBtn");
		Run("click UI/Menu/NotifBtn");
		// The reminder is the only notification that is not a group summary; its id is kept for
		// the cancel.
		int id = scheduled.Single(n => !n.Value.isGroupSummary).Key;
		Assert.Equal(3600, scheduled[id].secondsFromNow);
		Assert.Equal("Gabriel t'attend !", scheduled[id].subtitle);
		Assert.Equal("comeback", scheduled[id].groupKey);
		var summary = scheduled.Values.Single(n => n.isGroupSummary);
		// The summary is due 2 s after the reminder (3600 + 2 = 3602) and belongs to the same
		// comeback group.
		Assert.Equal(3602, summary.secondsFromNow);
		Assert.Equal("comeback", summary.groupKey);
		// Cancelling by id removes only the reminder, so the summary is the single entry left.
		LocalNotification.CancelNotification(id);
		Assert.False(scheduled.ContainsKey(id));
		Assert.Single(scheduled);
	}

	[Fact]
	public void Job28_FetchObbThenMainObbShown()
	{
		string obb = Path.Combine(Application.persistentDataPath, "obb", "main.1.obb");
		// The OBB is removed first so the screen starts with the main OBB missing.
		if (File.Exists(obb)) File.Delete(obb);
		Load("Accueil", 0.5f);
		Assert.Contains("Main = ... NOT AVAILABLE", EngineHost.GuiLabels);
		// The fetch button is a GUI label clicked by its text. Once the file exists, the main path
		// is shown and the button is gone.
		Run("click Fetch OBBs");
		Run("wait 1");
		Assert.True(File.Exists(obb));
		Assert.Contains("Main = .../main.1.obb", EngineHost.GuiLabels);
		Assert.DoesNotContain("Fetch OBBs", EngineHost.GuiLabels);
	}

	[Fact]
	public void Job29_PictureShownCachedReadFromCacheForceReloads()
	{
		string cache = Path.Combine(Application.persistentDataPath, "picture.png.bytes");
		// Without a cache the first load reads the source picture (8 px wide) and writes it to the
		// cache.
		File.Delete(cache);
		Load("Accueil", 0.5f);
		Assert.Equal(8, At("Picture").GetComponent<SpriteRenderer>().sprite.texture.width);
		Assert.True(File.Exists(cache));
		// Another picture in the cache: the next run shows it.
		File.WriteAllBytes(cache, new Texture2D(3, 5).EncodeToJPG());
		Load("Accueil", 0.5f);
		Assert.Equal(3, At("Picture").GetComponent<SpriteRenderer>().sprite.texture.width);
		Assert.Equal(2f, At("Picture").transform.localScale.x); // same size as a first load
		// Refresh with true bypasses the cache: the 8 px source is shown again and written back
		// over the cached bytes.
		At("Picture").GetComponent<LoadTextureFromStreamingAssets>().Refresh("picture.png", true);
		Run("wait 0.1");
		Assert.Equal(8, At("Picture").GetComponent<SpriteRenderer>().sprite.texture.width);
		Texture2D cached = new Texture2D(1, 1);
		cached.LoadImage(File.ReadAllBytes(cache));
		Assert.Equal(8, cached.width);
		// A missing picture shows the error picture but leaves nothing in the cache.
		string missing = Path.Combine(Application.persistentDataPath, "missing.png.bytes");
		File.Delete(missing);
		// Refresh with false on a picture that does not exist.
		At("Picture").GetComponent<LoadTextureFromStreamingAssets>().Refresh("missing.png", false);
		Run("wait 0.1");
		Assert.False(File.Exists(missing));
	}

	// Row 1/2/4 is the "time" screen: 20 hours to wait, or 5 more friends.
	[Fact]
	public void Job30_CountdownsShowTimeLeftAndEnableButtons()
	{
		const string time = "UI/InterfaceGUI/PnjTime/";
		// The server starts the player with 2 invited friends out of the 7 required.
		Server.StartFriends = 2;
		Me.Scene = 2;
		Me.Phrase = 4;
		Load("Main");
		// 20 hours less the seconds the load took, so 19:59:5x; both buttons stay disabled.
		Assert.Matches("^19:59:5[0-9]$", TextAt(time + "ChronoBtn/Text"));
		Assert.False(At(time + "ChronoBtn").GetComponent<Button>().interactable);
		Assert.Equal("2/7 amis invités", TextAt(time + "FilleulBtn/Text"));
		Assert.False(At(time + "FilleulBtn").GetComponent<Button>().interactable);

		// the end and the objective are kept for this screen in the next session
		string key = "time_" + HistoireGoogleFU.GetInstance().histoire + "_1_2_4";
		// The saved end is 5 s after the last server time, so the countdown shows 1 to 4 s left
		// after the reload. Raising friends to 7 enables the friend button.
		MyPlayerPrefs.SetInt(key + "_fin", GetTimeStamp.GetInstance().GetLastServerTime() + 5);
		Me.Filleuls = 7;
		Load("Main");
		Assert.Matches("^00:00:0[1-4]$", TextAt(time + "ChronoBtn/Text"));
		Assert.Equal("7/7 amis invités", TextAt(time + "FilleulBtn/Text"));
		Assert.True(At(time + "FilleulBtn").GetComponent<Button>().interactable);
		Run("wait 5");
		// Once the time is up the countdown text is cleared, and the chrono button moves the
		// player on to phrase 5.
		Assert.Equal(string.Empty, TextAt(time + "ChronoBtn/Text"));
		Run("click " + time + "ChronoBtn");
		Assert.Equal(5, Me.Phrase);
	}

	[Fact]
	public void Job31_AnalyticsScreenProgressAndPurchaseAmounts()
	{
		Load("Main", 0.5f);
		Screen();
		Run("click UI/InterfaceGUI/PnjTexte");
		Run("click UI/InterfaceGUI/PnjTexte");
		string s = Screen();
		Assert.Contains("analytics: screen Story", s);
		Assert.Contains("analytics: Progress Cat=Progress, SubCat=Otome-histoire1", s);
		MyGameAnalytics.TrackPurchase("pack1", "EUR", 4.99f);
		MyGameAnalytics.TrackPurchase("pack2", "EUR", 499f); // whole amounts are cents
		s = Screen();
		Assert.Contains("analytics: purchase pack1 4.99 EUR", s);
		Assert.Contains("analytics: purchase pack2 4.99 EUR", s);
		Assert.Contains(GoogleAnalyticsV4.Transactions, t => t.Contains("|pack1|"));
	}

	[Fact]
	public void Job32_StoryRowsKeyedDefaultsMd5UnknownKeyBackToMain()
	{
		Load("Main");
		HistoireGoogleFU h = HistoireGoogleFU.GetInstance();
		HistoireDBRow row = h.H.GetRow("PHRASE_1_1_1");
		Assert.Equal("Salut ! Tu dois être ma nouvelle voisine.", row._TEXT);
		// The sound 1 volume comes from the row (0.6); the sound 2 volume is unset and defaults to
		// 1.
		Assert.Equal(0.6f, row._SOUND1_VOLUME);
		Assert.Equal(1f, row._SOUND2_VOLUME);
		HistoireDB db = new HistoireDB();
		// LoadResources returns true and sets md5 for an existing resource, and returns false for
		// an absent one.
		Assert.True(db.LoadResources("HISTOIRE/Otome-histoire1_images"));
		Assert.Equal("04517d09940339256304cd6d76e904eb", db.md5);
		Assert.False(db.LoadResources("HISTOIRE/absent"));
		// An unknown key returns null and reloads Main, so after a short wait the singleton is a
		// new instance.
		Assert.Null(h.H.GetRow("PHRASE_9_9_9"));
		Run("wait 0.1");
		Assert.NotSame(h, HistoireGoogleFU.GetInstance()); // Main loaded again
	}

	[Fact]
	public void Job33_PrefsValuesAndKeyListKept()
	{
		Load("Accueil", 0.5f);
		MyPlayerPrefs.SetInt("score", 7);
		MyPlayerPrefs.SetString("nom", "Alice");
		// Clearing KeyList and loading it back from prefs mimics a new run; each key returns with
		// its type after '|'.
		MyPlayerPrefs.KeyList.Clear(); // next run
		MyPlayerPrefs.LoadKeys();
		Assert.Contains("score|int", MyPlayerPrefs.KeyList);
		Assert.Contains("nom|string", MyPlayerPrefs.KeyList);
		Assert.Equal(7, MyPlayerPrefs.GetInt("score", 0));
		Assert.Equal("Alice", MyPlayerPrefs.GetString("nom", ""));
		// DeleteKey needs the type: it removes the "score|int" entry from the saved keylist along
		// with the value.
		MyPlayerPrefs.DeleteKey("score", "int");
		Assert.DoesNotContain("score|int", PlayerPrefs.GetString("keylist"));
		Assert.Equal(0, MyPlayerPrefs.GetInt("score", 0));
	}

	[Fact]
	public void Job34_CleanupRotateAndroid6HideStoryButton()
	{
		string os = SystemInfo.operatingSystem;
		try
		{
			SystemInfo.operatingSystem = Android6;
			Load("Accueil", 0.5f);
			int heard = 0;
			// A listener added while Accueil is loaded must be gone after Main loads, so the
			// broadcast reaches nobody.
			Messenger.AddListener<int>("test", n => heard++);
			Load("Main", 0.5f);
			Messenger.Broadcast("test", 1);
			Assert.Equal(0, heard);
			// On Android 6 the rotate icon is hidden; on 5.1 it is shown and turned.
			Assert.False(At("UI/Menu/RotateIcon").activeSelf);
			SystemInfo.operatingSystem = "Android OS 5.1 / API-22";
			Load("Main", 0.5f);
			Assert.True(At("UI/Menu/RotateIcon").activeSelf);
			Assert.NotEqual(0f, At("UI/Menu/RotateIcon").transform.localEulerAngles.z);
		}
		finally { SystemInfo.operatingSystem = os; }
		// On click, ChangeHistoireBtn passes its histoireFile to its callback.
		ChangeHistoireBtn btn = new GameObject("HistoireBtn").AddComponent<ChangeHistoireBtn>();
		btn.histoireFile = "Otome-histoire2";
		string file = null;
		btn.callback = f => file = f;
		btn.OnClick();
		Assert.Equal("Otome-histoire2", file);
	}
}
