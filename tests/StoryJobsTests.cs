/*
 * Drives the story game end to end through scripted commands and checks what each step leaves
 * behind. Each test loads a scene and acts on it with Run commands such as click, type, wait and
 * back. It then checks the rendered Screen text, named UI objects, the server player Me,
 * MyPlayerPrefs and the store's Asked list. LoadAt, Tap and ScreenLater wrap the common steps.
 * Tests change Me before calling Load, so the scene starts from those values, and several reload
 * part-way to start again from a fixed phrase.
 */
using System;
using System.IO;
using GooglePlayGames;
using Xunit;

// Jobs 1-17 of shared/JOBS.md, each through the example's scenes and the server stand-in.
public class StoryJobsTests : GameTest
{
	/// <summary>
	/// The dialogue box: clicking it advances the story, and its /Text child holds the line being
	/// typed.
	/// </summary>
	const string Texte = "UI/InterfaceGUI/PnjTexte";
	/// <summary>
	/// First album item; the suffixes "#2" and "#3" used with it address the later items of the
	/// same name.
	/// </summary>
	const string Grid = "UI/PanelAlbumPopup/ScrollView/Grid/ItemAlbum(Clone)";

	// Puts the server player at chapter/scene/phrase, then loads Main.
	static void LoadAt(int c, int s, int p)
	{
		// Only chapter, scene and phrase are overwritten, so Influence, Images or Tokens set
		// earlier in a test carry into the loaded scene.
		Gateway.Player me = Me;
		me.Chapitre = c;
		me.Scene = s;
		me.Phrase = p;
		Load("Main");
	}

	/// <summary>
	/// Per Job03, a tap while the line is still typing only completes it, and a tap on a finished
	/// line advances and spends energy.
	/// </summary>
	static void Tap()
	{
		Run("click " + Texte);
	}

	// The screen once a popup opened by a server reply has slid in.
	static string ScreenLater()
	{
		// Checking Screen right away would miss a popup that is still sliding in after the reply.
		Run("wait 0.5");
		return Screen();
	}

	[Fact]
	public void Job01_PlayShowsLoadingThenMainAfterTimeout()
	{
		Load("Accueil", 0.5f);
		Run("click UI/PlayBtn");
		Assert.Contains("UI/PanelLoading/Text", Screen());
		// Three seconds is past the loading timeout, so the scene has changed to Main.
		Run("wait 3");
		Assert.Equal("Main", UnityEngine.EngineHost.CurrentScene);
	}

	[Fact]
	public void Job02_StoryShowsNameTypedTextLayersAndSound()
	{
		Load("Main", 1f);
		const string full = "Salut ! Tu dois être ma nouvelle voisine.";
		// One second into typing, the text must be a non-empty proper prefix of the full line,
		// which proves it is typed out gradually.
		string typed = TextAt(Texte + "/Text");
		Assert.True(typed.Length > 0 && typed.Length < full.Length && full.StartsWith(typed), typed);
		Assert.Equal("Gabriel", TextAt("UI/InterfaceGUI/PnjName/Text"));
		Run("wait 2");
		Assert.Equal(full, TextAt(Texte + "/Text"));
		string s = Screen();
		Assert.Contains("layers: Backgrounds/BG_flou/salon Characters/CH/gabriel", s);
		Assert.Contains("sounds: Sound1(theme)", s);
	}

	[Fact]
	public void Job03_FirstTapCompletesTypingSecondSpendsEnergy()
	{
		Load("Main");
		// The line is still typing here, so this click only completes it and the phrase stays put.
		Run("click " + Texte);
		Assert.Equal("Salut ! Tu dois être ma nouvelle voisine.", TextAt(Texte + "/Text"));
		Run("click " + Texte);
		// The second click moves phrase 1 to 2 and spends one energy, leaving 5, which the energy
		// button shows as "5/" followed by the maximum.
		Assert.Equal(2, Me.Phrase);
		Assert.Equal(5, Me.Energie);
		Assert.Contains("5/", TextAt("UI/EnergieBtn/Text"));
	}

	[Fact]
	public void Job04_ChoiceShowsLabelsAndStoresChosenInfluence()
	{
		// Phrase 6 is a choice with two labelled answers.
		LoadAt(1, 1, 6);
		Assert.Equal("A) Le thé, merci.", TextAt("UI/InterfaceGUI/PnjChoix/PnjTexteChoix1/Text"));
		Assert.Equal("B) Le café, bien serré.", TextAt("UI/InterfaceGUI/PnjChoix/PnjTexteChoix2/Text"));
		Run("click UI/InterfaceGUI/PnjChoix/PnjTexteChoix2");
		// Answer B jumps to phrase 8, and its influence is kept locally at once.
		Assert.Equal(8, Me.Phrase);
		// B's influence (-1), not A's (2)
		Assert.Equal(-1, MyPlayerPrefs.GetInt("influence_Otome-histoire1_chapitre_1", 0));
		Tap();
		Assert.Equal("On sort se promener ? Décide vite !", TextAt(Texte + "/Text"));
		Tap();
		// The server's Influence for chapter 1 is checked only after the two further taps, and
		// holds B's value.
		Assert.Equal(-1, Me.Influence[1]);
	}

	[Fact]
	public void Job05_NameSavedLocallyAndOnServerAndShownEmptyAllowed()
	{
		LoadAt(1, 1, 2);
		// Submitting an empty field still advances, to phrase 3, and stores an empty firstname
		// token.
		Run("click UI/InterfaceGUI/PnjInput/SubmitBtn");
		Assert.Equal(3, Me.Phrase);
		Assert.Equal("", Me.Tokens["firstname"]);

		// Reloading at phrase 2 gives a second run of the same input, this time with a name.
		LoadAt(1, 1, 2);
		Run("type UI/InterfaceGUI/PnjInput/InputField Alice");
		Run("click UI/InterfaceGUI/PnjInput/SubmitBtn");
		Assert.Equal("Alice", Me.Tokens["firstname"]);
		Assert.Equal("Alice", MyPlayerPrefs.GetString("firstname", ""));
		Run("wait 2");
		// The following line substitutes the saved name once it is typed out.
		Assert.Equal("Enchanté, Alice ! Entre donc.", TextAt(Texte + "/Text"));
	}

	[Fact]
	public void Job06_TimerShowsBarThenRedWarningThenTimeoutPhrase()
	{
		// Phrase 9 is timed: the bar appears first, with no warning yet.
		LoadAt(1, 1, 9);
		Assert.Contains("UI/TimerBar/Text: TEMPS", Screen());
		Assert.DoesNotContain("VITE", Screen());
		// At 4.5 s the red warning shows while the phrase is still 9. By 8.5 s the timeout has
		// moved it to 11, and 3 s later that line is fully typed.
		Run("wait 4.5");
		Assert.Contains("UI/TimerRedScreen/Text: VITE !", Screen());
		Assert.Equal(9, Me.Phrase);
		Run("wait 4");
		Assert.Equal(11, Me.Phrase);
		Run("wait 3");
		Assert.Equal("Trop tard, je décide pour toi : on sort !", TextAt(Texte + "/Text"));
	}

	[Fact]
	public void Job07_CutsceneHidesUiShowsQteAndBranchesOnTaps()
	{
		// Phrase 12 is a cutscene: the menu and energy buttons hide, and two black foregrounds are
		// layered.
		LoadAt(1, 1, 12);
		Assert.False(At("UI/MenuBtn").activeSelf);
		Assert.False(At("UI/EnergieBtn").activeSelf);
		Assert.Contains("Foregrounds/FG/noir Foregrounds/FG/noir", Screen());
		// about 2 s in: QTE 1 runs from 1 s to 4 s, QTE 2 from 3 s to 5 s
		Assert.InRange(int.Parse(TextAt("UI/QTEBtn/Text")), 1, 3);
		// Two taps half a second apart fall inside both QTE windows, so the cutscene branches to
		// phrase 13 and the buttons come back.
		Run("click UI/QTEBtn");
		Run("wait 0.5");
		Run("click UI/QTEBtn");
		Run("wait 3");
		Assert.Equal(13, Me.Phrase); // all tapped
		Assert.True(At("UI/MenuBtn").activeSelf);

		LoadAt(1, 1, 12);
		// Six seconds lets both QTE windows pass untapped.
		Run("wait 6");
		Assert.Equal(14, Me.Phrase); // none tapped: the normal next
	}

	[Fact]
	public void Job08_NewChapterFadesShowsPopupAndAchievementsThenEndAlert()
	{
		// Cleared so the later Contains sees only progress reported during this test.
		PlayGamesPlatform.ReportedProgress.Clear();
		LoadAt(1, 2, 7);
		Run("wait 2");
		Assert.DoesNotContain("fade:", Screen());
		Tap(); // typed out: spends
		Assert.Contains("fade:", Screen());
		// After the fade the player is in chapter 2, the new-chapter panel shows and the
		// achievement progress has been reported.
		Run("wait 2");
		Assert.Equal(2, Me.Chapitre);
		Assert.True(At("UI/PanelNewChapitre").activeSelf);
		Assert.Equal("Chapitre 1", TextAt("UI/PanelNewChapitre/Text"));
		Assert.Contains("CggIhqOGlykQAhAF=100", PlayGamesPlatform.ReportedProgress);

		// At chapter 2, scene 1, phrase 3 the story stops: two taps bring the end alert and the
		// phrase stays 3.
		LoadAt(2, 1, 3);
		Tap();
		Tap();
		Assert.Contains("UI/PanelAlert/Text: Fin de l'histoire pour le moment", Screen());
		Assert.Equal(3, Me.Phrase);

		// a new chapter past ChapitreMax: the same alert, no spend
		LoadAt(1, 2, 7);
		// The limit is set after loading but before the taps, so it takes effect at the chapter
		// change and the chapter stays 1.
		Config.GetInstance().ChapitreMax = 1;
		Tap();
		Tap();
		Assert.Contains("UI/PanelAlert/Text: Fin de l'histoire pour le moment", Screen());
		Assert.Equal(1, Me.Chapitre);
	}

	[Fact]
	public void Job09_PictureWonShowsPopupUnlocksOnServerAndInAlbum()
	{
		// Two taps from chapter 2, scene 1, phrase 1 reach a picture gain, whose popup slides in.
		LoadAt(2, 1, 1);
		Tap();
		Tap();
		Assert.Contains("UI/PanelGainImage/Image: [baiser]", ScreenLater());
		Assert.Contains("baiser", Me.Images);
		Run("click UI/MenuBtn");
		Run("click UI/Menu/AlbumBtn");
		Assert.Equal("Obtenue au chapitre 1", TextAt(Grid + "#3/Title"));
	}

	[Fact]
	public void Job10_AlbumListsPicturesLockedThenServerUnlocked()
	{
		// The server already lists baiser and one referral, but the first album opening still
		// shows the picture as locked.
		Me.Images.Add("baiser");
		Me.Filleuls = 1;
		Load("Main");
		Run("click UI/MenuBtn");
		Run("click UI/Menu/AlbumBtn");
		Assert.Equal("Image inédite : 1 ami(s) invité(s)", TextAt(Grid + "/Title"));
		Assert.Equal("Image inédite : 5 ami(s) invité(s)", TextAt(Grid + "#2/Title"));
		Assert.Equal("Invite tes amis pour débloquer cette image.", TextAt(Grid + "#2/Desc"));
		Assert.Equal("Cachée dans le chapitre 1", TextAt(Grid + "#3/Title"));
		Assert.Contains("Grid/ItemAlbum(Clone)#3/Image: [baiser_off]", Screen());
		Assert.NotNull(At("UI/PanelAlbumPopup/ScrollView/Grid/AlbumViral(Clone)"));
		// the server's unlocks show on the next opening
		Run("click UI/Menu/AlbumBtn");
		// After the second opening the grid holds four children.
		Assert.Equal(4, At("UI/PanelAlbumPopup/ScrollView/Grid").transform.childCount);
		Assert.Equal("Merci d'avoir invité tes amis !", TextAt(Grid + "/Desc"));
		Assert.Equal("Obtenue au chapitre 1", TextAt(Grid + "#3/Title"));
		Assert.Contains("Grid/ItemAlbum(Clone)#3/Image: [baiser]", Screen());
	}

	[Fact]
	public void Job11_OutOfEnergyAlertsThenEarlyBirdThenBankBuysUnpaid()
	{
		// a player who never ran out is offered the bank with the server's packs
		Load("Main");
		// Cleared so Asked holds only the requests made in this test.
		Billing.Store.Asked.Clear();
		Run("click UI/EnergieBtn");
		string s = Screen();
		Assert.DoesNotContain("UI/PanelEarlyBirdPopup/Text", s);
		Assert.Contains("UI/PanelBankPopup/Pack2/Text: 50 Énergie", s);
		Assert.Contains("UI/PanelBankPopup/Pack7/Text: 1500 Énergie", s);
		Run("click UI/PanelBankPopup/Pack2");
		// Pack 2 asks the store for the product inAppRoot + "energie2".
		Assert.Equal(new[] { Config.GetInstance().inAppRoot + "energie2" }, Billing.Store.Asked);

		// once out of energy, the early-bird offer runs
		Me.Energie = 0;
		// Reloading makes the scene start from zero energy.
		Load("Main");
		// The first tap completes typing; the second tries to spend and raises the out-of-energy
		// alert.
		Tap();
		Tap();
		Assert.Contains("UI/PanelAlert/Text: Tu n'as plus assez d'énergie pour continuer.", ScreenLater());
		Run("click UI/PanelAlert/OkBtn");
		s = Screen();
		Assert.Contains("UI/PanelEarlyBirdPopup/Text: 30 Énergie", s);
		// The early-bird countdown starts just under ten minutes.
		Assert.Matches("UI/PanelEarlyBirdPopup/Timer/Text: 00:09:5[0-9]", s);
		StringWriter log = new StringWriter();
		TextWriter err = Console.Error;
		// The store writes its unpaid message to Console.Error; the finally block restores the
		// writer even if the click throws.
		Console.SetError(log);
		try { Run("click UI/PanelEarlyBirdPopup/BuyBtn"); }
		finally { Console.SetError(err); }
		// Index 1, because the energie2 request is still first in the list.
		Assert.Equal(Config.GetInstance().inAppRoot + "earlybird", Billing.Store.Asked[1]);
		Assert.Contains("Banque: " + Config.GetInstance().inAppRoot + "earlybird n'a pas ete paye", log.ToString());
		// Nothing was paid, so the phrase does not advance.
		Assert.Equal(1, Me.Phrase);

		// its end is kept: a reload goes on counting to it, and past it the bank is back
		MyPlayerPrefs.SetInt("earlybird_fin", MyPlayerPrefs.GetInt("earlybird_fin", 0) - 590);
		Load("Main");
		Run("click UI/EnergieBtn");
		Assert.Matches("UI/PanelEarlyBirdPopup/Timer/Text: 00:00:0[0-9]", Screen());
		Run("click UI/PanelEarlyBirdPopup/CloseBtn");
		Run("wait 10");
		Run("click UI/EnergieBtn");
		s = Screen();
		Assert.DoesNotContain("UI/PanelEarlyBirdPopup/Text", s);
		Assert.Contains("UI/PanelBankPopup/Pack2/Text: 50 Énergie", s);
	}

	[Fact]
	public void Job12_ChaptersReachedConfirmsAndRestartsUnreachedAlerts()
	{
		LoadAt(1, 1, 3);
		Run("click UI/MenuBtn");
		Run("click UI/Menu/ChaptersBtn");
		const string btn = "UI/PanelChapitrePopup/ScrollView/VLG/ChapitreBtn(Clone)";
		// At chapter 1, scene 1 only Tutoriel is reached, so the second button gives the in-order
		// alert.
		Assert.Equal(2, At("UI/PanelChapitrePopup/ScrollView/VLG").transform.childCount);
		Assert.Equal("Tutoriel", TextAt(btn + "/Text"));
		Assert.Equal("Chapitre 1", TextAt(btn + "#2/Text"));
		Run("click " + btn + "#2");
		Assert.Contains("UI/PanelAlert/Text: Les chapitres se débloquent dans l'ordre.", Screen());
		Run("click UI/PanelAlert/OkBtn");
		Run("click " + btn);
		Assert.Contains("UI/PanelConfirm/Text: Recommencer à ce chapitre ?", Screen());
		// The confirm alone changes nothing; only Yes resets the phrase to 1.
		Assert.Equal(3, Me.Phrase);
		Run("click UI/PanelConfirm/YesBtn");
		Assert.Equal(1, Me.Phrase);
		// After 4 s the restarted first line is fully typed.
		Run("wait 4");
		Assert.Equal("Salut ! Tu dois être ma nouvelle voisine.", TextAt(Texte + "/Text"));
	}

	[Fact]
	public void Job13_LongStoryPagesThenSecretPhraseOrStoreOrNormal()
	{
		// An influence of 1 in chapter 1 is enough to open the secret scene without paying.
		Me.Influence[1] = 1;
		LoadAt(1, 2, 6);
		Assert.Contains("UI/PanelLongue/Expli: Une scène secrète t'attend...", ScreenLater());
		// Three Next clicks page through the explanation to the confirm panel.
		Run("click UI/PanelLongue/NextBtn");
		Run("click UI/PanelLongue/NextBtn");
		Assert.Equal("Sinon, tu peux la débloquer dans la banque.", TextAt("UI/PanelLongue/Expli"));
		Run("click UI/PanelLongue/NextBtn");
		Assert.Contains("UI/PanelLongueConfirm/Expli: Ton influence suffit", Screen());
		Run("click UI/PanelLongueConfirm/SecretStoryButton");
		Run("wait 3");
		// The secret path leads to phrase 8.
		Assert.Equal(8, Me.Phrase);

		// influence 0: the store is asked, nothing paid
		Me.Influence.Clear();
		Billing.Store.Asked.Clear();
		LoadAt(1, 2, 6);
		Run("wait 0.5");
		for (int i = 0; i < 3; i++) Run("click UI/PanelLongue/NextBtn");
		Assert.Contains("UI/PanelLongueConfirm/Expli: Ton influence ne suffit pas", Screen());
		Run("click UI/PanelLongueConfirm/SecretStoryButton");
		// The long story asks the store for inAppRoot + "longstory1", and since it is unpaid the
		// phrase stays 6.
		Assert.Equal(new[] { Config.GetInstance().inAppRoot + "longstory1" }, Billing.Store.Asked);
		Assert.Equal(6, Me.Phrase);

		// "normal" goes on to the row's next
		Run("click UI/PanelLongueConfirm/NormalBtn");
		Assert.Contains("UI/PanelConfirm/Text: Continuer sans la scène secrète ?", Screen());
		// Continuing without the secret scene goes to phrase 7.
		Run("click UI/PanelConfirm/YesBtn");
		Assert.Equal(7, Me.Phrase);
	}

	[Fact]
	public void Job14_SecretStoryPopupBuyAsksStoreUnpaid()
	{
		LoadAt(1, 2, 5);
		Assert.Contains("UI/PanelSecret/Text: HISTOIRE SECRETE", ScreenLater());
		Billing.Store.Asked.Clear();
		Run("click UI/PanelSecret/SecretStoryButton");
		// This product id has no inAppRoot prefix.
		Assert.Equal(new[] { "secretstory1" }, Billing.Store.Asked);
		// Unpaid, so chapitre-9 stays 0 and the phrase stays 5.
		Assert.Equal(0, MyPlayerPrefs.GetInt("chapitre-9", 0));
		Assert.Equal(5, Me.Phrase);

		// paid (a test's own call): recorded as played and started
		Billing.Store.SetPaidForTest(true);
		// The finally block resets the paid flag so it cannot carry into later tests.
		try { Run("click UI/PanelSecret/SecretStoryButton"); }
		finally { Billing.Store.SetPaidForTest(false); }
		Run("wait 4");
		// Once paid, chapitre-9 is recorded as 1 and the story moves to phrase 9.
		Assert.Equal(1, MyPlayerPrefs.GetInt("chapitre-9", 0));
		Assert.Equal(9, Me.Phrase);
	}

	[Fact]
	public void Job15_NewsShownOncePerIdAndBackClosesIt()
	{
		const string news = "UI/PanelActu/container/Text: Nouveau : le chapitre 2 est arrivé !";
		Load("Main");
		Assert.Contains(news, ScreenLater());
		// Back closes the news, and because its id has been seen, the next load does not show it
		// again.
		Run("back");
		Assert.DoesNotContain(news, Screen());
		Load("Main");
		Assert.DoesNotContain(news, ScreenLater());
	}

	[Fact]
	public void Job16_OutOfDateConfirmOpensUrlAndBankTiersFromServer()
	{
		// With VersionOk false, loading raises the update confirm, and Yes opens VersionUrl.
		Server.VersionOk = false;
		Load("Main");
		Assert.Contains("UI/PanelConfirm/Text: Une nouvelle version du jeu est disponible. La télécharger ?", ScreenLater());
		Run("click UI/PanelConfirm/YesBtn");
		Assert.Contains(Server.VersionUrl, UnityEngine.Application.OpenedURLs);
		Config c = Config.GetInstance();
		// These values come from the server's config reply, read on load.
		Assert.Equal(new[] { 10, 25, 50, 100, 200, 400, 800, 1500 }, c.BanquePalierEnergie);
		Assert.Equal(30, c.BanquePalierEnergieEarlybird);
		Assert.Equal(Server.StartEnergy, c.MaxNrj);
		Assert.True(c.abBanqueInit);
		Assert.Equal("", c.abBanque); // cohort 1

		Load("Accueil"); // the title screen checks too
		Assert.Contains("UI/PanelConfirm/Text: Une nouvelle version du jeu est disponible. La télécharger ?", ScreenLater());
	}

	[Fact]
	public void Job17_SupportListsQuestionsAndAnswerShowsItsButtons()
	{
		Load("Main");
		Run("click UI/MenuBtn");
		Run("click UI/Menu/SupportBtn");
		Run("wait 0.5");
		const string q = "UI/PanelSupport/Grid/Question(Clone)";
		const string r = "UI/PanelSupport/PanelReponse/";
		// Four questions are listed. The third answer shows the bank button but not contact, and
		// the first shows contact and SiCela but not the bank.
		Assert.Equal(4, At("UI/PanelSupport/Grid").transform.childCount);
		Assert.Equal("Comment contacter le support ?", TextAt(q + "/Question"));
		Run("click " + q + "#3/Btn");
		Assert.Equal("L'énergie revient chaque jour ; tu peux aussi en prendre à la banque.", TextAt(r + "Reponse"));
		Assert.True(At(r + "BtnBanque").activeSelf);
		Assert.False(At(r + "BtnContactUs").activeSelf);
		Run("click " + q + "/Btn");
		Assert.Equal("Comment contacter le support ?", TextAt(r + "Question"));
		Assert.True(At(r + "BtnContactUs").activeSelf && At(r + "SiCela").activeSelf);
		Assert.False(At(r + "BtnBanque").activeSelf);
	}
}
