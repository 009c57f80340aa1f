// The two scenes of the game, built in code with the objects and fields the scripts expect (Unity's
// part: in the editor these are the Accueil and Main scene files).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder creates its objects through Go, which records the top-level ones in roots, and ends
/// with Activate, which switches those roots on and empties the list; a builder that skipped
/// Activate would leave its scene inactive and its roots mixed into the next build.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Hands each scene name to EngineHost together with the method that builds it; Program loads
	/// Accueil first.
	/// </summary>
	public static void Register()
	{
		EngineHost.RegisterScene("Accueil", BuildAccueil);
		EngineHost.RegisterScene("Main", BuildMain);
	}

	/// <summary>
	/// Top-level objects of the build in progress; Go looks a root up here by its name, so every
	/// path starting with "UI" lands under one UI object, and finds like those for MainCamera or
	/// Backgrounds only work before Activate clears the list.
	/// </summary>
	static readonly List<GameObject> roots = new List<GameObject>();

	// Creates (or finds) the object at a path, its parents included, and adds the components.
	static GameObject Go(string path, params Type[] components)
	{
		// The first name is a root and the rest are children walked one level at a time:
		// "UI/PanelConfirm/Text" gives root UI, then PanelConfirm under it, then Text under that.
		string[] names = path.Split('/');
		GameObject root = roots.Find(r => r.name == names[0]);
		if (root == null)
		{
			root = new GameObject(names[0]);
			// A new root starts inactive; it and everything under it are switched on only in
			// Activate, after the builder has filled every field.
			root.SetActive(false);
			roots.Add(root);
		}
		Transform t = root.transform;
		for (int i = 1; i < names.Length; i++)
		{
			// An existing child is reused, so calling Go again with a path already made returns
			// the same object; this is how Btn, Label and Popup stack components on one object,
			// and how Go with no types fetches one, as for GOSound1 or cutSceneHideGO. Since a
			// child of that name is always found first, Go never makes two siblings with the same
			// name.
			Transform child = t.Find(names[i]);
			if (child == null)
			{
				child = new GameObject(names[i]).transform;
				child.SetParent(t);
			}
			t = child;
		}
		// Components are added on every call, whether the object was just made or found.
		foreach (Type c in components) t.gameObject.AddComponent(c);
		return t.gameObject;
	}

	/// <summary>
	/// Go with the single type T, returning the component instead of the object, for scripts whose
	/// fields are set next.
	/// </summary>
	static T Add<T>(string path) where T : Component
	{
		return Go(path, typeof(T)).GetComponent<T>();
	}

	/// <summary>
	/// Returns the object holding the Text, so callers that want the panel around a label take its
	/// parent, as for PanelLoading, Loader and ViralPic.
	/// </summary>
	static GameObject Label(string path, string text)
	{
		GameObject go = Go(path, typeof(Text));
		go.GetComponent<Text>().text = text;
		return go;
	}

	// A button wired, as in the editor, to a public method of a component.
	static GameObject Btn(string path, UnityEngine.Object target, string method, params object[] args)
	{
		GameObject go = Go(path);
		// A Button already on the object is reused, so repeated Btn calls on one path add
		// listeners to the same onClick: AlbumBtn, ChaptersBtn, ScreenshotBtn and NotifBtn each
		// end up with two.
		Button b = go.GetComponent<Button>() ?? go.AddComponent<Button>();
		// The args go with the listener, e.g. 0 or 1 for ClickOnChoix and the pack index for Buy;
		// a null target gives a button with no listener, as BtnContactUs and BtnFBPage get here.
		if (target != null) b.onClick.AddPersistentListener(target, method, args);
		return go;
	}

	// A popup parked off screen; its TweenUIPosition brings it in.
	static GameObject Popup(string path, params Type[] components)
	{
		GameObject go = Go(path, components);
		TweenUIPosition tw = go.AddComponent<TweenUIPosition>();
		tw.From = new Vector3(0, -2000, 0);
		tw.To = Vector3.zero;
		tw.Duration = 0.3f;
		// Placed at From, 2000 units below To: Program.Seen counts an object as on screen only
		// when a TweenUIPosition on it or an ancestor sits at its To, so the popup and all it
		// holds stay hidden until the tween reaches zero; at 30 frames a second the 0.3 s slide
		// takes about nine frames.
		go.transform.localPosition = tw.From;
		return go;
	}

	// The Yes / No popup, in both scenes: Config's version check runs in each.
	static GameObject ConfirmPopup()
	{
		// Built under UI in each scene; Activate has emptied roots between builds, so Main gets a
		// UI root of its own rather than adding to Accueil's.
		GameObject confirm = Popup("UI/PanelConfirm", typeof(Confirm));
		Label("UI/PanelConfirm/Text", "");
		Btn("UI/PanelConfirm/YesBtn", confirm.GetComponent<Confirm>(), "OnClickYes");
		Label("UI/PanelConfirm/YesBtn/Text", "OUI");
		Btn("UI/PanelConfirm/NoBtn", confirm.GetComponent<Confirm>(), "OnClickNo");
		Label("UI/PanelConfirm/NoBtn/Text", "NON");
		return confirm;
	}

	static void Activate()
	{
		// Prefabs stays inactive: its objects are only referenced by the prefab fields set in
		// BuildMain, and Program.Screen's walk skips inactive objects, so they are never printed.
		foreach (GameObject r in roots) if (r.name != "Prefabs") r.SetActive(true);
		// Emptying the list lets the next build make new roots with the same names instead of
		// adding to these.
		roots.Clear();
	}

	static void BuildAccueil()
	{
		// Made directly rather than through Go, so it is not in roots and Activate never touches
		// it.
		new GameObject("MessengerHelper").AddComponent<MessengerHelper>();
		Add<MyGameCenter>("MyGameCenter");
		Add<Config>("Config").useHost2 = true;
		GameObject acc = Go("Accueil");
		Accueil accueil = acc.AddComponent<Accueil>();
		// Label returns the Text object; its parent is the PanelLoading panel, which starts
		// hidden.
		accueil.PopupLoading = Label("UI/PanelLoading/Text", "CHARGEMENT...").transform.parent.gameObject;
		accueil.PopupLoading.SetActive(false);
		Btn("UI/PlayBtn", accueil, "LaunchGame");
		Label("UI/PlayBtn/Text", "JOUER").AddComponent<MyLocalize>().UpperCase = true;
		LoadTextureFromStreamingAssets pic = Add<LoadTextureFromStreamingAssets>("Picture");
		// The SpriteRenderer makes Picture one of the layers Program.Screen lists once a sprite
		// has been set on it.
		pic.gameObject.AddComponent<SpriteRenderer>();
		pic.fileName = "picture.png";
		GameObject moreApps = Popup("UI/PanelMoreApps");
		// Image, MoreApps and, through Btn on the same path, a Button calling OpenUrl all end up
		// on the one Icon object.
		MoreApps more = Go("UI/PanelMoreApps/Icon", typeof(Image), typeof(MoreApps)).GetComponent<MoreApps>();
		Btn("UI/PanelMoreApps/Icon", more, "OpenUrl");
		// Plays the panel's own tween backwards, sliding it back to From, where Seen no longer
		// counts it.
		Btn("UI/PanelMoreApps/CloseBtn", moreApps.GetComponent<TweenUIPosition>(), "PlayReverse");
		Go("Push", typeof(MyParse_push), typeof(MyOneSignal));
		Go("OBB", typeof(MyOBB));
		ConfirmPopup();
		Activate();
	}

	static void BuildMain()
	{
		// Config first: the other scripts read it from Awake and Start.
		Config config = Add<Config>("Config");
		config.useHost2 = true;
		config.ChapitreMax = 2;
		config.activateABTesting = true;
		// Eight tiers; the bank loop below makes one Pack button per entry, Pack0 to Pack7, so
		// resizing this array resizes the bank.
		config.BanquePalierEnergie = new int[] { 10, 25, 60, 130, 280, 600, 1300, 3000 };
		config.BanquePalierEnergieEarlybird = 50;
		config.HighlightedButtonColor = new Color(1f, 0.8f, 0.2f, 1f);
		// The story, with ChangeChapitre on the same object, and the energy; it starts before the UI.
		GameObject histoireGO = Go("Histoire");
		// Story, chapter changer and energy share the Histoire object, a root created before UI.
		HistoireGoogleFU h = histoireGO.AddComponent<HistoireGoogleFU>();
		ChangeChapitre changeChapitre = histoireGO.AddComponent<ChangeChapitre>();
		Energie energie = histoireGO.AddComponent<Energie>();
		// Btn returns the object, which becomes Config.QTEBtn; the RectTransform is added
		// afterwards and the button starts hidden.
		config.QTEBtn = Btn("UI/QTEBtn", h, "TapOnQTE");
		Label("UI/QTEBtn/Text", "");
		config.QTEBtn.AddComponent<RectTransform>();
		config.QTEBtn.SetActive(false);
		// The timer bar and the red screen each hold a fill child with TweenUIScale and a label,
		// and both start hidden.
		config.timerBar = Go("UI/TimerBar");
		Go("UI/TimerBar/fill", typeof(TweenUIScale));
		Label("UI/TimerBar/Text", "TEMPS");
		config.timerBar.SetActive(false);
		config.timerRedScreen = Go("UI/TimerRedScreen", typeof(Image), typeof(TweenUIRedAlpha));
		Go("UI/TimerRedScreen/fill", typeof(TweenUIScale));
		Label("UI/TimerRedScreen/Text", "VITE !");
		config.timerRedScreen.SetActive(false);
		// ViralPic first receives the label object, then is replaced by its parent, so it ends up
		// as UI/ViralPic, the panel above "#otome", and that panel is what gets hidden.
		config.ViralPic = Label("UI/ViralPic/Text", "#otome");
		config.ViralPic = config.ViralPic.transform.parent.gameObject;
		config.ViralPic.SetActive(false);

		Go("GetTimeStamp", typeof(GetTimeStamp));
		Go("GAv4", typeof(GoogleAnalyticsV4));
		Go("Analytics", typeof(MyGameAnalytics));
		Go("SoundManager", typeof(SoundManager));
		// Every sound loops except Sound_ui; Program.Screen reports the ones playing by object and
		// clip name.
		foreach (string s in new[] { "Sound_ui", "Sound1", "Sound1b", "Sound2", "Sound3", "Sound4" })
			Go("Sounds/" + s, typeof(AudioSource)).GetComponent<AudioSource>().loop = s != "Sound_ui";
		Go("MainCamera", typeof(Camera), typeof(CameraFX));
		Go("Backgrounds");
		Go("Characters");
		Go("Foregrounds");

		// These finds search roots, which still lists this build's objects here; after Activate
		// they would return null.
		h.MainCamera = roots.Find(r => r.name == "MainCamera");
		h.Backgrounds = roots.Find(r => r.name == "Backgrounds");
		h.Characters = roots.Find(r => r.name == "Characters");
		h.Foregrounds = roots.Find(r => r.name == "Foregrounds");
		// Go with only a path fetches the AudioSource objects made by the loop above.
		h.GOSound1 = Go("Sounds/Sound1");
		h.GOSound1b = Go("Sounds/Sound1b");
		h.GOSound2 = Go("Sounds/Sound2");
		h.GOSound3 = Go("Sounds/Sound3");
		h.GOSound4 = Go("Sounds/Sound4");
		h.EnergieScript = energie;

		// Interface of the story
		h.InterfaceGUI = Go("UI/InterfaceGUI");
		Label("UI/InterfaceGUI/PnjName/Text", "");
		Btn("UI/InterfaceGUI/PnjTexte", h, "ClickOnPnjTexte");
		Label("UI/InterfaceGUI/PnjTexte/Text", "");
		Btn("UI/InterfaceGUI/PnjChoix/PnjTexteChoix1", h, "ClickOnChoix", 0);
		Label("UI/InterfaceGUI/PnjChoix/PnjTexteChoix1/Text", "");
		Btn("UI/InterfaceGUI/PnjChoix/PnjTexteChoix2", h, "ClickOnChoix", 1);
		Label("UI/InterfaceGUI/PnjChoix/PnjTexteChoix2/Text", "");
		// The InputField's child must be named Text: Program.Type writes the typed text both to
		// the field and to that child's Text.
		Go("UI/InterfaceGUI/PnjInput/InputField", typeof(InputField));
		Label("UI/InterfaceGUI/PnjInput/InputField/Text", "");
		Btn("UI/InterfaceGUI/PnjInput/SubmitBtn", h, "SubmitInputPnjTexte");
		Label("UI/InterfaceGUI/PnjInput/SubmitBtn/Text", "OK");
		Btn("UI/InterfaceGUI/PnjViral", h, "ClickOnPnjTexte");
		Label("UI/InterfaceGUI/PnjViral/Text", "");
		Label("UI/InterfaceGUI/PnjTime/Text", "");
		// Starts not interactable, so Program.Click refuses it until a script enables it; its Text
		// child carries TimeConsumingChrono.
		Btn("UI/InterfaceGUI/PnjTime/ChronoBtn", h, "ClickOnPnjTexte").GetComponent<Button>().interactable = false;
		Go("UI/InterfaceGUI/PnjTime/ChronoBtn/Text", typeof(Text), typeof(TimeConsumingChrono));
		Btn("UI/InterfaceGUI/PnjTime/FilleulBtn", h, "ClickOnPnjTexte").GetComponent<Button>().interactable = false;
		Go("UI/InterfaceGUI/PnjTime/FilleulBtn/Text", typeof(Text), typeof(TimeConsumingFilleul));
		// All five Pnj panels start hidden.
		foreach (string p in new[] { "PnjChoix", "PnjTexte", "PnjInput", "PnjViral", "PnjTime" })
			Go("UI/InterfaceGUI/" + p).SetActive(false);
		// Go creates MenuBtn and EnergieBtn here, before their own sections; later Btn and Add
		// calls on those paths find these same objects.
		h.cutSceneHideGO = new[] { Go("UI/MenuBtn"), Go("UI/EnergieBtn") };

		// Energy
		Btn("UI/EnergieBtn", energie, "PopupBanque");
		Label("UI/EnergieBtn/Text", "");
		Label("UI/EnergieBtn/TextEnergieBonus", "");
		energie.EnergieBtn = Go("UI/EnergieBtn");
		// Loader is the panel holding the "..." label, hidden at start.
		energie.Loader = Label("UI/Loader/Text", "...").transform.parent.gameObject;
		energie.Loader.SetActive(false);

		// Alert and confirm
		GameObject alert = Popup("UI/PanelAlert", typeof(Alert));
		Label("UI/PanelAlert/Text", "");
		Btn("UI/PanelAlert/OkBtn", alert.GetComponent<Alert>(), "OnClickOk");
		Label("UI/PanelAlert/OkBtn/Text", "OK");
		// One alert panel serves both the story and the energy scripts.
		h.AlertTextPopup = energie.AlertTextPopup = alert;
		changeChapitre.ConfirmTextPopup = ConfirmPopup();

		// Early bird and bank
		GameObject early = Popup("UI/PanelEarlyBirdPopup", typeof(Earlybird));
		Label("UI/PanelEarlyBirdPopup/Text", "");
		Go("UI/PanelEarlyBirdPopup/Timer/Text", typeof(Text), typeof(TimerText));
		Btn("UI/PanelEarlyBirdPopup/BuyBtn", early.GetComponent<Earlybird>(), "Buy");
		Btn("UI/PanelEarlyBirdPopup/CloseBtn", early.GetComponent<Earlybird>(), "Close");
		energie.EarlyBirdPopup = early;
		GameObject bank = Popup("UI/PanelBankPopup", typeof(BanquePopup));
		// i runs 0 to 7 over the eight tiers; Buy gets i, and BanquePopup.Open fills Pack<i>/Text
		// from the same tier.
		for (int i = 0; i < config.BanquePalierEnergie.Length; i++)
		{
			Btn("UI/PanelBankPopup/Pack" + i, bank.GetComponent<BanquePopup>(), "Buy", i);
			Label("UI/PanelBankPopup/Pack" + i + "/Text", "");
		}
		Btn("UI/PanelBankPopup/CloseBtn", bank.GetComponent<BanquePopup>(), "Close");
		energie.BanquePopup = bank;
		GameObject fb = Popup("UI/PanelFBConnect", typeof(FBConnectPopup));
		Label("UI/PanelFBConnect/Text", "FACEBOOK");
		// This panel has only a close button here; it is opened from BtnFBLiaison in the support
		// answer panel.
		Btn("UI/PanelFBConnect/CloseBtn", fb.GetComponent<FBConnectPopup>(), "Close");

		// Picture won, new chapter, secret story, long story
		h.GainImagePopup = Popup("UI/PanelGainImage");
		Go("UI/PanelGainImage/Image", typeof(Image), typeof(ImageFill));
		Label("UI/PanelGainImage/Text", "IMAGE INEDITE !");
		Btn("UI/PanelGainImage/CloseBtn", h.GainImagePopup.GetComponent<TweenUIPosition>(), "PlayReverse");
		// The new-chapter panel is itself the button: a click anywhere on it calls
		// HideNewChapitre; it starts inactive rather than parked off screen.
		h.PopupNewChapitre = Btn("UI/PanelNewChapitre", h, "HideNewChapitre");
		Label("UI/PanelNewChapitre/Text", "");
		h.PopupNewChapitre.SetActive(false);
		h.PopupSecretGO = Popup("UI/PanelSecret");
		Label("UI/PanelSecret/Text", "HISTOIRE SECRETE");
		// The SecretStoryBtn script and the Button calling its OnClick sit on the same object.
		SecretStoryBtn secret = Add<SecretStoryBtn>("UI/PanelSecret/SecretStoryButton");
		secret.productId = "secretstory1";
		Btn("UI/PanelSecret/SecretStoryButton", secret, "OnClick");
		Btn("UI/PanelSecret/CloseBtn", h.PopupSecretGO.GetComponent<TweenUIPosition>(), "PlayReverse");
		h.PopupLongueGO = Popup("UI/PanelLongue", typeof(LongStoryExpli));
		h.PopupLongueConfirmGO = Popup("UI/PanelLongueConfirm", typeof(LongStory));
		// The two long-story popups point at each other: the explanation holds the confirm panel
		// and the confirm panel holds the explanation.
		LongStoryExpli expli = h.PopupLongueGO.GetComponent<LongStoryExpli>();
		expli.expliGO = Label("UI/PanelLongue/Expli", "");
		expli.expliGO.AddComponent<MyLocalize>().key = "HISTOIRE_LONGUE_EXPLI_1";
		expli.expliConfirm = h.PopupLongueConfirmGO;
		Btn("UI/PanelLongue/NextBtn", expli, "OnClick");
		LongStory longStory = h.PopupLongueConfirmGO.GetComponent<LongStory>();
		longStory.ExpliGO = h.PopupLongueGO;
		longStory.productId = "longstory1";
		Label("UI/PanelLongueConfirm/Expli", "");
		Btn("UI/PanelLongueConfirm/SecretStoryButton", longStory, "ClickOnEtapeSecrete");
		Btn("UI/PanelLongueConfirm/NormalBtn", longStory, "LetsGoEtapeNormale");
		h.BtnPopupLongStoryGO = Btn("UI/BtnPopupLongStory", expli, "Open");

		// Menu
		MenuOpen menu = Add<MenuOpen>("UI/MenuBtn");
		// MenuBtn is built over three calls on one path: MenuOpen, a Button calling Toggle, then
		// Image and SwitchBackgroundImage.
		Btn("UI/MenuBtn", menu, "Toggle");
		Go("UI/MenuBtn", typeof(Image), typeof(SwitchBackgroundImage));
		menu.Menu = Popup("UI/Menu");
		menu.NavigationNextOpen = Go("UI/Menu/AlbumBtn");
		menu.NavigationNextClose = Go("UI/EnergieBtn");
		// Album is added first; Popup on the same path then adds the tween and parks the panel off
		// screen.
		Album album = Add<Album>("UI/PanelAlbumPopup");
		Btn("UI/Menu/AlbumBtn", album, "ToggleAlbum");
		// AlbumBtn gets a second listener, sliding the album panel in, next to ToggleAlbum.
		Btn("UI/Menu/AlbumBtn", Popup("UI/PanelAlbumPopup").GetComponent<TweenUIPosition>(), "PlayForward");
		Label("UI/Menu/AlbumBtn/Text", "ALBUM");
		Btn("UI/Menu/ChaptersBtn", changeChapitre, "Open");
		Label("UI/Menu/ChaptersBtn/Text", "CHAPITRES");
		Support support = Add<Support>("Support");
		Btn("UI/Menu/SupportBtn", support, "Open");
		Label("UI/Menu/SupportBtn/Text", "SUPPORT");
		Screenshot screenshot = Add<Screenshot>("Screenshot");
		Btn("UI/PanelGainImage/ShareBtn", screenshot, "Execute", "");
		Label("UI/PanelGainImage/ShareBtn/Text", "PARTAGER");
		Btn("UI/Menu/ScreenshotBtn", screenshot, "Execute", "");
		// ScreenshotBtn also calls ProgressScreenshot on MyGPGS, created here as the GPGS root.
		Btn("UI/Menu/ScreenshotBtn", Add<MyGPGS>("GPGS"), "ProgressScreenshot");
		Label("UI/Menu/ScreenshotBtn/Text", "PARTAGER");
		SoundMute mute = Go("UI/Menu/SoundBtn", typeof(Image), typeof(SoundMute)).GetComponent<SoundMute>();
		// Both sprites are named so Program.Screen prints [sound_on] or [sound_off] for the
		// button; an unnamed one would print its size, 4x4.
		mute.sound_on = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		mute.sound_on.name = "sound_on";
		mute.sound_off = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		mute.sound_off.name = "sound_off";
		Btn("UI/Menu/SoundBtn", mute, "ToggleSound");
		MyGPGSBtn gpgsBtn = Add<MyGPGSBtn>("UI/Menu/GPGSBtn");
		Label("UI/Menu/GPGSBtn/Text", "");
		Btn("UI/Menu/GPGSBtn", gpgsBtn, "Toggle");
		gpgsBtn.listBtn = Btn("UI/Menu/AchievementsBtn", gpgsBtn, "ShowAchievementsList");
		Label("UI/Menu/AchievementsBtn/Text", "SUCCES");
		MyIronSource iron = Add<MyIronSource>("IronSource");
		Btn("UI/Menu/VideoBtn", iron, "Test");
		Label("UI/Menu/VideoBtn/Text", "VIDEO");
		GameObject transfert = Go("UI/PanelTransfert", typeof(TransfertCompte));
		// The transfer panel is shown and hidden by switching the GameObject itself with
		// SetActive(true) and SetActive(false), not by a tween, and it starts inactive.
		Btn("UI/Menu/TransfertBtn", transfert, "SetActive", true);
		Label("UI/Menu/TransfertBtn/Text", "TRANSFERT");
		transfert.GetComponent<TransfertCompte>().MyCode = Label("UI/PanelTransfert/Code", "").GetComponent<Text>();
		Btn("UI/PanelTransfert/EmailBtn", transfert.GetComponent<TransfertCompte>(), "AutoEmail");
		Btn("UI/PanelTransfert/FusionBtn", transfert.GetComponent<TransfertCompte>(), "Fusion");
		Btn("UI/PanelTransfert/CloseBtn", transfert, "SetActive", false);
		transfert.SetActive(false);

		// Album
		Btn("UI/PanelAlbumPopup/CloseBtn", album, "Close");
		album.AlbumPopupGrid = Add<HorizontalLayoutGroup>("UI/PanelAlbumPopup/ScrollView/Grid");
		Go("UI/PanelZoomImage/ZoomImage", typeof(Image));
		// These templates sit under Prefabs, which Activate leaves inactive.
		album.prefabItemAlbum = Go("Prefabs/ItemAlbum");
		Go("Prefabs/ItemAlbum/Image", typeof(Image));
		Go("Prefabs/ItemAlbum/Image/Loupe", typeof(Button));
		Go("Prefabs/ItemAlbum/Title", typeof(Text));
		Go("Prefabs/ItemAlbum/Desc", typeof(Text));
		Go("Prefabs/ItemAlbum/ShareBtn", typeof(Button));
		album.prefabAlbumViral = Go("Prefabs/AlbumViral");
		Label("Prefabs/AlbumViral/Text", "INVITE TES AMIS");
		Go("Prefabs/AlbumViral/InputField", typeof(InputField));
		Go("Prefabs/AlbumViral/Button", typeof(Button));
		Go("Prefabs/AlbumViral/ShareBtn", typeof(Button));

		// Chapters
		changeChapitre.ChapitrePopup = Popup("UI/PanelChapitrePopup");
		// ChaptersBtn now has two listeners: ChangeChapitre.Open from the menu section and this
		// one sliding the chapter popup in.
		Btn("UI/Menu/ChaptersBtn", changeChapitre.ChapitrePopup.GetComponent<TweenUIPosition>(), "PlayForward");
		Btn("UI/PanelChapitrePopup/CloseBtn", changeChapitre, "Close");
		Go("UI/PanelChapitrePopup/ScrollView/VLG");
		// The chapter template is a button calling OnClick on its own ChangeChapitreBtn.
		changeChapitre.prefabChoixChapitreBtn = Go("Prefabs/ChapitreBtn", typeof(ChangeChapitreBtn));
		Btn("Prefabs/ChapitreBtn", changeChapitre.prefabChoixChapitreBtn.GetComponent<ChangeChapitreBtn>(), "OnClick");
		Label("Prefabs/ChapitreBtn/Text", "");

		// News
		Actu actu = Add<Actu>("Actu");
		actu.ActuPanel = Popup("UI/PanelActu");
		Label("UI/PanelActu/container/Text", "");
		Btn("UI/PanelActu/CloseBtn", actu, "Close");

		// Support FAQ
		support.SupportPopup = Popup("UI/PanelSupport");
		Btn("UI/PanelSupport/CloseBtn", support, "Close");
		support.SupportPopupGrid = Go("UI/PanelSupport/Grid");
		support.PanelReponse = Go("UI/PanelSupport/PanelReponse");
		support.Text_question = Label("UI/PanelSupport/PanelReponse/Question", "");
		support.Text_reponse = Label("UI/PanelSupport/PanelReponse/Reponse", "");
		support.SiCela = Label("UI/PanelSupport/PanelReponse/SiCela", "SI CELA NE SUFFIT PAS :");
		// BtnContactUs and BtnFBPage get no listener here.
		support.BtnContactUs = Btn("UI/PanelSupport/PanelReponse/BtnContactUs", null, null);
		Label("UI/PanelSupport/PanelReponse/BtnContactUs/Text", "NOUS CONTACTER");
		// The bank opens from here as well as from EnergieBtn, both through Energie.PopupBanque.
		support.BtnBanque = Btn("UI/PanelSupport/PanelReponse/BtnBanque", energie, "PopupBanque");
		Label("UI/PanelSupport/PanelReponse/BtnBanque/Text", "BANQUE");
		support.BtnFBPage = Btn("UI/PanelSupport/PanelReponse/BtnFBPage", null, null);
		Label("UI/PanelSupport/PanelReponse/BtnFBPage/Text", "PAGE FACEBOOK");
		support.BtnFBLiaison = Btn("UI/PanelSupport/PanelReponse/BtnFBLiaison", fb.GetComponent<FBConnectPopup>(), "Open");
		Label("UI/PanelSupport/PanelReponse/BtnFBLiaison/Text", "LIER FACEBOOK");
		Btn("UI/PanelSupport/PanelReponse/CloseBtn", support, "CloseReponse");
		support.PanelReponse.SetActive(false);
		// The question template's button calls OnClick on its own SupportViewReponse.
		support.prefabChoixQuestion = Go("Prefabs/Question", typeof(SupportViewReponse));
		Label("Prefabs/Question/Question", "");
		Btn("Prefabs/Question/Btn", support.prefabChoixQuestion.GetComponent<SupportViewReponse>(), "OnClick");

		// Four objects for the screenshot script: the two top buttons, the menu and the story
		// interface.
		screenshot.ToHide = new[] { Go("UI/MenuBtn"), Go("UI/EnergieBtn"), Go("UI/Menu"), Go("UI/InterfaceGUI") };
		// Reminders, as the game schedules them when the player leaves.
		LocalNotification notifications = Add<LocalNotification>("Notifications");
		// One click on RAPPEL runs both scheduling calls with the fixed arguments; CancelNotifBtn
		// passes 1, the same last argument they take.
		Btn("UI/Menu/NotifBtn", notifications, "LocalShedule", 3600, "Gabriel t'attend !", true, 1);
		Btn("UI/Menu/NotifBtn", notifications, "LocalSheduleGroup", 3600, "Reviens vite", true, 1);
		Label("UI/Menu/NotifBtn/Text", "RAPPEL");
		Btn("UI/Menu/CancelNotifBtn", notifications, "CancelNotification", 1);
		Label("UI/Menu/CancelNotifBtn/Text", "ANNULER RAPPEL");
		Go("UI/Menu/RotateIcon", typeof(Image), typeof(TweenUIRotate), typeof(ScreenshotHideOnAndroid6));
		// Main's roots, except Prefabs, go live only here, after every field above is set.
		Activate();
	}
}
