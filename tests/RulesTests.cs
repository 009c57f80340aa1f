/*
 * Checks the rules under the jobs: how a row's type and var pick the kind of screen, token
 * replacement, season-aware chapter titles, QTE timing, long-story conditions and purchase, server
 * and energy refusals, the next-phrase lock, signed requests, the back-button stack, news,
 * achievements, time formatting, timers and the typed prefs key list. Most tests set the server
 * player's scene and phrase before loading Main, so the story opens on a known row. They then
 * click and wait, and read the outcome back from the server record and prefs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules the jobs rest on, through the Main scene and the server stand-in.
public class RulesTests : GameTest
{
	/// <summary>
	/// The story text; clicking it asks for the next phrase.
	/// </summary>
	const string Texte = "UI/InterfaceGUI/PnjTexte";

	/// <summary>
	/// Builds a chapter 9, scene 1 row with the given type and var, so LoadJSON can be fed made-up
	/// rows.
	/// </summary>
	static string Row(int phrase, string type, string var)
	{
		return "{\"chapitre\":\"9\",\"scene\":\"1\",\"phrase\":\"" + phrase + "\",\"type\":\"" + type + "\",\"var\":\"" + var + "\"}";
	}

	[Fact]
	public void EcranType_ViralTimeInputBeforeCutsceneThenDialogue()
	{
		Load("Main");
		HistoireGoogleFU h = HistoireGoogleFU.GetInstance();
		h.H.LoadJSON("{\"HistoireDB\":[" + string.Join(",", Row(1, "viral", "$v"), Row(2, "time", "$v"),
			Row(3, "cutscene,5", "$v"), Row(4, "cutscene,5", ""), Row(5, "viral,2", ""), Row(6, "", "")) + "]}");
		// Rows 1 and 2 stay viral and time despite their var. Row 3's var turns its cutscene into
		// an input. Row 4, with no var, stays a cutscene. "viral,2" and an empty type both fall
		// back to dialogue.
		string[] types = Enumerable.Range(1, 6).Select(p => h.EcranType(9, 1, p)).ToArray();
		Assert.Equal(new[] { "viral", "time", "input", "cutscene", "dialogue", "dialogue" }, types);
	}

	[Fact]
	public void Tokens_SavedLocallyAndFromServer_EmptyStringKept()
	{
		// firstname is saved only on the device and name only on the server; both tokens are
		// replaced.
		MyPlayerPrefs.SetString("firstname", "Alice");
		Me.Tokens["name"] = "Bob";
		Me.Phrase = 3;
		Load("Main");
		Run("wait 1");
		Assert.Equal("Enchanté, Alice ! Entre donc.", TextAt(Texte + "/Text"));
		HistoireGoogleFU h = HistoireGoogleFU.GetInstance();
		Assert.Equal("Bob et Alice", h.ReplaceTokensInString("$name et $firstname"));
		// Empty text stays empty and null stays null.
		Assert.Equal(string.Empty, h.ReplaceTokensInString(string.Empty));
		Assert.Null(h.ReplaceTokensInString(null));
	}

	static string[] AlbumItem(int i)
	{
		Transform item = At("UI/PanelAlbumPopup/ScrollView/Grid").transform.GetChild(i);
		return new[] { item.Find("Title").GetComponent<Text>().text, item.Find("Desc").GetComponent<Text>().text };
	}

	[Fact]
	public void SeasonLabels_ChapterTitlesAndAlbum()
	{
		Load("Main");
		Config config = Config.GetInstance();
		// With ChapitreMax 12 there are no seasons: chapter 1 is the tutorial and chapter n is
		// titled "Chapitre n-1".
		config.ChapitreMax = 12;
		Assert.Equal("Tutoriel", ChangeChapitre.ChapitreTitre(1));
		Assert.Equal("Chapitre 11", ChangeChapitre.ChapitreTitre(12));
		Album.GetInstance().ToggleAlbum();
		Run("wait 0.5");
		Assert.Equal(new[] { "Cachée dans le chapitre 1", "Joue le chapitre 1 pour la trouver." }, AlbumItem(2));

		// With 14, the chapters after the tutorial are grouped 11 per season. For 15: season
		// (15-2)/11+1 = 2, chapter (15-2)%11+1 = 3.
		config.ChapitreMax = 14;
		Assert.Equal("Tutoriel", ChangeChapitre.ChapitreTitre(1));
		Assert.Equal("Saison 1\nChapitre 1", ChangeChapitre.ChapitreTitre(2));
		Assert.Equal("Saison 1\nChapitre 11", ChangeChapitre.ChapitreTitre(12));
		Assert.Equal("Saison 2\nChapitre 1", ChangeChapitre.ChapitreTitre(13));
		Assert.Equal("Saison 2\nChapitre 3", ChangeChapitre.ChapitreTitre(15));

		// A story whose picture is in chapter 14 (season 2, chapter 2).
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "HISTOIRE", "RulesSaison_images.json");
		// The picture is in chapter 14: (14-2)/11+1 = season 2, (14-2)%11+1 = chapter 2.
		File.WriteAllText(file, "{\"images\":[{\"name\":\"baiser\",\"chapitre\":14}]}");
		try
		{
			HistoireGoogleFU h = HistoireGoogleFU.GetInstance();
			// Both the story and its fallback are set, so the album reads this file.
			h.histoire = h.histoireFallback = "RulesSaison";
			Album.GetInstance().ToggleAlbum();
			Run("wait 0.5");
			Assert.Equal(new[] { "Cachée dans le chapitre 2 (Saison 2)", "Joue le chapitre 2 pour la trouver. (Saison 2)" }, AlbumItem(2));
			// Once the picture has been gained, the item tells where it was obtained and the hint
			// is emptied.
			MyPlayerPrefs.SetInt("imagegain_baiser", 1);
			Album.GetInstance().ToggleAlbum();
			Run("wait 0.5");
			Assert.Equal(new[] { "Obtenue au chapitre 2 (Saison 2)", "" }, AlbumItem(2));
		}
		finally
		{
			File.Delete(file);
		}
	}

	static Vector3 QTEAt()
	{
		return At("UI/QTEBtn").GetComponent<RectTransform>().localPosition;
	}

	// Row 1/1/12: cutscene of 6 s, QTE "1,3,0,0" (live 1-4 s) and "3,2,100,50" (live 3-5 s), all tapped -> 13.
	[Fact]
	public void QTE_OnlyLiveUntappedShownAndTapped_AllTappedJumps_NoneTappedGoesOn()
	{
		Me.Phrase = 12;
		Load("Main", 0.5f);
		Run("wait 0.6"); // about 1.5 s in: QTE 1 alone
		Assert.True(At("UI/QTEBtn").activeSelf);
		// QTE 1 sits at x 0, while QTE 2 is placed at 100,50.
		Assert.Equal(0f, QTEAt().x);
		Run("click UI/QTEBtn"); // about 2.5 s: QTE 1 tapped, QTE 2 not live yet
		Assert.False(At("UI/QTEBtn").activeSelf);
		Run("wait 0.6"); // about 3.5 s: both live, QTE 1 tapped
		Assert.Equal(new Vector3(100, 50, 0), QTEAt());
		Run("click UI/QTEBtn"); // about 4.5 s: QTE 2 tapped
		Assert.False(At("UI/QTEBtn").activeSelf);
		Run("wait 2");
		// Both QTEs tapped, so the cutscene jumps to phrase 13.
		Assert.Equal(13, Me.Phrase);

		// a second cutscene in the same session times its QTEs from its own start
		HistoireGoogleFU.GetInstance().ClickOnQTE(12);
		Run("wait 1.5");
		Assert.True(At("UI/QTEBtn").activeSelf);
		Run("wait 6");
		// Nothing was tapped this time, so the story simply goes on to phrase 14.
		Assert.Equal(14, Me.Phrase);
		Assert.Equal(3, Me.Energie);
	}

	// Row 1/2/6 is "secret,8,x,>=,1".
	[Fact]
	public void LongStory_ConditionOperatorsAndBoughtFlag()
	{
		Me.Scene = 2;
		Me.Phrase = 6;
		// Influence 1 is compared with each case's value through its operator.
		Me.Influence[1] = 1;
		Load("Main");
		LongStory ls = At("UI/PanelLongueConfirm").GetComponent<LongStory>();
		var cases = new (string op, int value, bool met)[]
		{
			("<", 2, true), ("<", 1, false), ("<=", 1, true), ("<=", 0, false),
			(">", 0, true), (">", 1, false), (">=", 1, true), (">=", 2, false), ("=", 1, false),
		};
		foreach (var c in cases)
		{
			// Each case re-inits and reopens the panel. For example, "<" 2 is met with influence 1
			// and "<" 1 is not; "=" 1 shows not met.
			ls.Init(8, c.op, c.value);
			ls.Open();
			Assert.True(c.met == (TextAt("UI/PanelLongueConfirm/Expli") == "Ton influence suffit : la scène secrète est à toi !"), c.op + c.value);
		}
		// The bought flag histoire_longue_8_2 makes value 2 count as met; value 3 has no flag and
		// stays unmet.
		MyPlayerPrefs.SetInt("histoire_longue_8_2", 1);
		ls.Init(8, ">=", 2);
		ls.Open();
		Assert.Equal("Ton influence suffit : la scène secrète est à toi !", TextAt("UI/PanelLongueConfirm/Expli"));
		ls.Init(8, ">=", 3);
		ls.Open();
		Assert.Equal("Ton influence ne suffit pas. Débloquer la scène secrète ?", TextAt("UI/PanelLongueConfirm/Expli"));

		// Not met: the store is asked; once paid the flag is saved and the secret phrase is reached.
		Billing.Store.Asked.Clear();
		Billing.Store.SetPaidForTest(true);
		try
		{
			ls.Init(8, ">=", 5);
			Run("wait 0.5");
			Run("click UI/PanelLongueConfirm/SecretStoryButton");
			Run("wait 4");
		}
		finally
		{
			Billing.Store.SetPaidForTest(false);
		}
		// The product asked for is the config's in-app root followed by longstory1.
		Assert.Equal(new[] { Config.GetInstance().inAppRoot + "longstory1" }, Billing.Store.Asked);
		Assert.Equal(1, PlayerPrefs.GetInt("histoire_longue_8_5"));
		Assert.Equal(8, Me.Phrase);
	}

	[Fact]
	public void Decrease_NetworkErrorReloadsMain_RefusedSpendAlertsAndKeepsPlace()
	{
		Load("Main");
		HistoireGoogleFU first = HistoireGoogleFU.GetInstance();
		Run("click " + Texte);
		// With the server stopped the step fails: the loader is hidden, the alert is shown, and
		// the phrase stays 1.
		Server.Stop();
		try
		{
			Run("click " + Texte);
			Run("wait 0.5");
			Assert.False(At("UI/Loader").activeSelf);
			Assert.Contains("UI/PanelAlert/Text: Impossible de joindre le serveur. Réessaie plus tard.", Screen());
		}
		finally
		{
			Server.Start();
		}
		Assert.Equal(1, Me.Phrase);
		// OK on the network alert reloads Main, which creates a new HistoireGoogleFU.
		Run("click UI/PanelAlert/OkBtn");
		Run("wait 1.5");
		Assert.Equal("Main", EngineHost.CurrentScene);
		Assert.NotSame(first, HistoireGoogleFU.GetInstance());

		// With no energy the server refuses the spend. The alert shows, nextInProgress is released
		// and the phrase stays put, so the next click with 1 energy goes through.
		Me.Energie = 0;
		Run("click " + Texte);
		Run("click " + Texte);
		Run("wait 0.5");
		Assert.Contains("UI/PanelAlert/Text: Tu n'as plus assez d'énergie pour continuer.", Screen());
		Assert.False(HistoireGoogleFU.GetInstance().nextInProgress);
		Assert.Equal(1, Me.Phrase);
		Me.Energie = 1;
		Run("click " + Texte);
		Assert.Equal(2, Me.Phrase);
	}

	// Row 1/1/15 ends the scene ("-1"): a 2 s fade before the next scene shows.
	[Fact]
	public void Next_LockedUntilTheNewScreenIsLoaded_FreedWhenThereIsNoScreen()
	{
		Me.Phrase = 15;
		Load("Main");
		Run("click " + Texte);
		Run("click " + Texte);
		Run("click " + Texte); // during the fade
		Run("wait 3");
		// Only one energy was spent and the player is at scene 2 phrase 1, so the click made
		// during the fade was ignored.
		Assert.Equal(Server.StartEnergy - 1, Me.Energie);
		Assert.Equal(new[] { 2, 1 }, new[] { Me.Scene, Me.Phrase });

		HistoireGoogleFU h = HistoireGoogleFU.GetInstance();
		HistoireDBRow row = h.ecran;
		// With no current screen, ClickOnPnjTexte must release the lock; otherwise the following
		// click would do nothing.
		h.ecran = null;
		h.ClickOnPnjTexte();
		h.ecran = row;
		Run("click " + Texte);
		Assert.Equal(2, Me.Phrase);
	}

	[Fact]
	public void GetWWWCrypt_RightKeyAnswers_WrongKeyErrorsAndDisconnects()
	{
		Load("Main");
		var answers = new List<string>();
		int errors = 0;
		// A forged hash entry in the form does not stop the signed request from being answered.
		var form = new SortedDictionary<string, string> { { "hash", "forged" } };
		GetWWWCrypt.GetInstance().POST("gateway.php?action=energie_get", form, r => answers.Add(r["energie"]), () => errors++);
		Run("wait 0.1");
		Assert.Equal(new[] { "6" }, answers);
		Assert.Equal(0, errors);
		Assert.True(Config.GetInstance().Connected);

		// With a wrong key the answer is refused: only the error callback runs and Connected
		// becomes false. A null form is accepted.
		Config.GetInstance().CryptoKey = "WRONG_KEY";
		GetWWWCrypt.GetInstance().POST("gateway.php?action=energie_get", null, r => answers.Add(r["energie"]), () => errors++);
		Run("wait 0.1");
		Assert.Single(answers);
		Assert.Equal(1, errors);
		Assert.False(Config.GetInstance().Connected);
	}

	[Fact]
	public void BackButton_LastRegisteredClosesFirst_UnregisteredSkipped()
	{
		Load("Main");
		Run("wait 0.5");
		const string actu = "UI/PanelActu/container/Text";
		Assert.Contains(actu, Screen());
		var log = new List<string>();
		BackButton bb = BackButton.GetInstance();
		bb.Register(() => log.Add("first"));
		bb.Register(() => log.Add("second"));
		BackButton.CallbackEventHandler third = () => log.Add("third");
		bb.Register(third);
		// The removed handler is skipped; back calls the last remaining handler first.
		bb.Unregister(third);
		Run("back");
		Assert.Equal(new[] { "second" }, log);
		Run("back");
		Assert.Equal(new[] { "second", "first" }, log);
		Assert.Contains(actu, Screen());
		// Once no handlers remain, back closes the news panel.
		Run("back");
		Assert.DoesNotContain(actu, Screen());
		Assert.Equal(2, log.Count);
	}

	[Fact]
	public void Actu_ShownOncePerId_HigherIdShowsAgain()
	{
		const string actu = "UI/PanelActu/container/Text: ";
		Load("Main");
		Run("wait 0.5");
		Assert.Contains(actu + "Nouveau : le chapitre 2 est arrivé !", Screen());
		// last_actu keeps the shown id, so the same news is not shown again on reload; id 2 is
		// higher and shows.
		Assert.Equal(1, PlayerPrefs.GetInt("last_actu"));
		Load("Main");
		Assert.DoesNotContain(actu, Screen());
		Actu.GetInstance().CallbackGetActu(new SortedDictionary<string, string> { { "actu_id", "2" }, { "actu_text", "Saison 2 !" } });
		Run("wait 0.5");
		Assert.Contains(actu + "Saison 2 !", Screen());
		Assert.Equal(2, PlayerPrefs.GetInt("last_actu"));
	}

	[Fact]
	public void UnlockChapter_ReportsChapterMinusOneAchievementsWhenSignedIn()
	{
		Load("Main");
		Assert.True(PlayGamesPlatform.Instance.localUser.authenticated);
		List<string> reported = PlayGamesPlatform.ReportedProgress;
		reported.Clear();
		MyGPGS gpgs = MyGPGS.GetInstance();
		// Chapter n reports the achievements of chapters up to n-1: none for 1, three for 4,
		// eleven distinct for 12, and none after sign-out.
		gpgs.UnlockChapter(1);
		Assert.Empty(reported);
		gpgs.UnlockChapter(4);
		Assert.Equal(new[] { "CggIhqOGlykQAhAF=100", "CggIhqOGlykQAhAG=100", "CggIhqOGlykQAhAH=100" }, reported);
		reported.Clear();
		gpgs.UnlockChapter(12);
		Assert.Equal(11, reported.Distinct().Count());
		reported.Clear();
		PlayGamesPlatform.Instance.SignOut();
		gpgs.UnlockChapter(4);
		Assert.Empty(reported);
	}

	[Fact]
	public void ReadableTime_HoursMinutesSeconds()
	{
		Assert.Equal("00:00:00", ReadableTime.SecondesToReadableTime(0));
		// Fractions are dropped, hours go past 24 (90061 = 25*3600 + 61), and a negative time
		// gives zero.
		Assert.Equal("00:00:59", ReadableTime.SecondesToReadableTime(59.9f));
		Assert.Equal("01:01:01", ReadableTime.SecondesToReadableTime(3661));
		Assert.Equal("25:01:01", ReadableTime.SecondesToReadableTime(90061));
		Assert.Equal("00:00:00", ReadableTime.SecondesToReadableTime(-5));
	}

	// Row 1/1/9 is "timer,8,x,11": red warning after 4 s, phrase 11 at 8 s, reached once.
	[Fact]
	public void Timer_RedWarningFourSecondsBefore_TimeoutPhraseOnce()
	{
		Me.Phrase = 9;
		Load("Main", 0.5f);
		GameObject red = At("UI/TimerRedScreen");
		Assert.True(At("UI/TimerBar").activeSelf);
		// About 3 s into the 8 s timer, with no warning yet.
		Run("wait 2.5");
		Assert.False(red.activeSelf);
		Run("wait 1.5");
		// At about 4.5 s, past the 4 s mark, the red screen pulses.
		Assert.True(red.activeSelf);
		Assert.True(red.GetComponent<TweenUIRedAlpha>().pingPong);
		Assert.Equal(9, Me.Phrase);
		Run("wait 4.5");
		// At about 9 s the timeout sends the player to phrase 11, and the warning and bar are
		// hidden.
		Assert.Equal(11, Me.Phrase);
		Assert.False(red.activeSelf);
		Assert.False(At("UI/TimerBar").activeSelf);
		Run("wait 3");
		// Three more seconds with no second jump: the timeout phrase is reached only once.
		Assert.Equal(11, Me.Phrase);
		Assert.Equal(5, Me.Energie);
	}

	static string[] KeyListPref()
	{
		// The saved keylist is a comma-separated list of "name|type" entries.
		return PlayerPrefs.GetString("keylist").Split(',');
	}

	[Fact]
	public void PlayerPrefsKeyList_SavedLoadedAndDeletedByType()
	{
		// A keylist saved before launch is read into KeyList when Main loads.
		PlayerPrefs.SetString("keylist", "chapitre|int,lang|string");
		Load("Main");
		Assert.Contains("chapitre|int", MyPlayerPrefs.KeyList);
		Assert.Contains("lang|string", MyPlayerPrefs.KeyList);
		MyPlayerPrefs.SetString("firstname", "Alice");
		Assert.Contains("firstname|string", KeyListPref());
		Assert.Contains("chapitre|int", KeyListPref());

		MyPlayerPrefs.SetInt("chapitre", 3);
		// Deleting with the wrong type keeps the entry. The right type removes the entry, the list
		// item and the value, and leaves other keys alone.
		MyPlayerPrefs.DeleteKey("chapitre", "string");
		Assert.Contains("chapitre|int", KeyListPref());
		MyPlayerPrefs.DeleteKey("chapitre", "int");
		Assert.DoesNotContain("chapitre|int", KeyListPref());
		Assert.DoesNotContain("chapitre|int", MyPlayerPrefs.KeyList);
		Assert.False(PlayerPrefs.HasKey("chapitre"));
		Assert.Contains("firstname|string", KeyListPref());
	}
}
