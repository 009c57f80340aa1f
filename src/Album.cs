/*
 * Builds the unlockable image gallery. It reads the story's image list from a JSON resource, adds
 * two fixed friend-invite images, and fills the shared HistoireGoogleFU tables that hold each
 * image's locked flag, title and description. Unlock flags are stored in MyPlayerPrefs under
 * imagegain_<name>, and two server callbacks can raise them: one for unlocked image names and one
 * for the invited-friend count. ToggleAlbum rebuilds the popup grid from those tables, using the
 * normal or _off sprite for each image. It then links the items, the close button and the appended
 * viral panel for keyboard and gamepad navigation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.EventSystems;

public class Album : MonoBehaviour {
	/// <summary>
	/// Relative gateway action, posted with an empty parameter set; the reply's "image" entry is
	/// handled by CallbackGetImageGain.
	/// </summary>
	public string urlGetUnlockedImg = "gateway.php?action=imagegain_get";
	/// <summary>
	/// Starts as the popup's CloseBtn; clicking a zoom (Loupe) button replaces it with that button.
	/// </summary>
	public Button LastBtnNavigation;
	public HorizontalLayoutGroup AlbumPopupGrid;
	public GameObject prefabItemAlbum;
	
	public GameObject prefabAlbumViral;
	/// <summary>
	/// Viral panel created on each ToggleAlbum and appended after the image items; its input field
	/// and buttons are linked into the navigation.
	/// </summary>
	GameObject InstanceAlbumViralGO;

	HistoireGoogleFU HGFInstance;
	
	/// <summary>
	/// Maps image name to chapter number. Its key order sets the order of album items after the two
	/// viral images.
	/// </summary>
	Dictionary<string,int> ImagesDebloquables;

	/// <summary>
	/// Set in Awake, so GetInstance returns null before any Album has awoken, and a later Album
	/// replaces an earlier one.
	/// </summary>
	private static Album instance ;  
	private i18n Translator;

    private void Awake()
    {
        instance = this;
    }

    public static Album GetInstance()
    {
        return instance;
    }

	// Use this for initialization
	void Start () {
		// CloseBtn is found two parents above the grid, the same place the navigation code in
		// ToggleAlbum looks.
		LastBtnNavigation = AlbumPopupGrid.transform.parent.parent.Find("CloseBtn").gameObject.GetComponent<Button>();
		HGFInstance = HistoireGoogleFU.GetInstance();
		Translator = i18n.GetInstance();

		// Order matters: LoadImageGain_local iterates ImagesDebloquables, so the list must be
		// loaded first.
		LoadImageDebloquable();
		LoadImageGain_local();

	}

	/// <summary>
	/// Reads Resources/HISTOIRE/&lt;histoire&gt;_images as JSON with an "images" array of name and
	/// chapitre entries, and rebuilds the name-to-chapter map from scratch on every call.
	/// </summary>
	public void LoadImageDebloquable(){
		ImagesDebloquables = new Dictionary<string,int>();
		string histoire_file = "HISTOIRE/"+HGFInstance.histoire+"_images";
		TextAsset histoire_asset = Resources.Load(histoire_file) as TextAsset;
		string histoire_json = histoire_asset.ToString();
		var result = JSON.Parse(histoire_json);
		for(int i=0;i<result["images"].Count;i++){
			// Keeps an image when its chapter is within ChapitreMax or at most 12. For example,
			// with ChapitreMax 8 a chapter-10 image is kept, but with ChapitreMax 14 a chapter-16
			// image is dropped.
			if(result["images"][i]["chapitre"].AsInt <= Config.GetInstance().ChapitreMax || result["images"][i]["chapitre"].AsInt <= 12)
				ImagesDebloquables.Add(result["images"][i]["name"].Value, result["images"][i]["chapitre"].AsInt);
		}
		// When the fallback story differs, its whole list is added with no chapter filter.
		// Dictionary.Add throws on a repeated key, so a name must not appear in both files.
		if(HGFInstance.histoire != HGFInstance.histoireFallback){
			histoire_file = "HISTOIRE/"+HGFInstance.histoireFallback+"_images";
			histoire_asset = Resources.Load(histoire_file) as TextAsset;
			histoire_json = histoire_asset.ToString();
			result = JSON.Parse(histoire_json);
			for(int i=0;i<result["images"].Count;i++){
				ImagesDebloquables.Add(result["images"][i]["name"].Value, result["images"][i]["chapitre"].AsInt);
			}
		}
	}

	/// <summary>
	/// Finds the popup by scene name, plays its tween in reverse to slide it away, and returns UI
	/// focus to MenuBtn.
	/// </summary>
	public void Close()
	{
		GameObject PP = GameObject.Find("PanelAlbumPopup");
		TweenUIPosition TPPopup = PP.GetComponent<TweenUIPosition>();
		TPPopup.PlayReverse();
		// Last button focus!
		EventSystem.current.SetSelectedGameObject(GameObject.Find("MenuBtn"));
	}

	/// <summary>
	/// Reloads the lists, registers Close with the back button, destroys the old grid children and
	/// creates one item per entry of arrImagesGains, in that order.
	/// </summary>
	public void ToggleAlbum()
	{

		LoadImageDebloquable();
		LoadImageGain_local();

		// Back button
		BackButton.GetInstance().Register(Close);

		LoadImageGain();

		int cpt = AlbumPopupGrid.transform.childCount;

		for (int i = cpt-1; i >= 0; --i) {
			Destroy(AlbumPopupGrid.transform.GetChild(i).gameObject);
		}

		// Sprites under Resources/GAIN are matched by name; myImagesS mirrors myImages, so
		// Array.IndexOf on a name gives the sprite's index.
		Sprite[] myImages = Resources.LoadAll<Sprite>("GAIN/");
		string[] myImagesS = new string[myImages.Length];
		for(int i=0; i<myImagesS.Length; i++){
			myImagesS[i] = myImages[i].name;
		}

		Sprite S;

		GameObject item;

		string myTitle;
		string myDesc;
		string myImg;

		GameObject[] arrObj = new GameObject[HGFInstance.arrImagesGains.Count];


		for (int i = 0; i < HGFInstance.arrImagesGains.Count; ++i) {
			myImg = HGFInstance.arrImagesGains[i];
			// Flag 1 uses the sprite named exactly like the image, and any other value uses name
			// plus "_off". IndexOf returns -1 for a missing sprite and the array access then
			// throws, so each needed sprite must exist.
			if(HGFInstance.hashImagesGains[myImg] == 1)
			{
				S = myImages[System.Array.IndexOf(myImagesS,myImg)];
				myTitle = HGFInstance.hashImagesGainsCondition[myImg];
				myDesc = HGFInstance.hashImagesGainsConditionDesc[myImg];
			}
			else
			{
				Debug.LogError(myImg+"_off");
				S = myImages[System.Array.IndexOf(myImagesS,myImg+"_off")];
				myTitle = HGFInstance.hashImagesGainsCondition[myImg];
				myDesc = HGFInstance.hashImagesGainsConditionDesc[myImg];
			}

			item = GameObject.Instantiate(prefabItemAlbum);
			GameObject image = item.transform.Find("Image").gameObject;
			image.GetComponent<Image>().sprite = S;
			item.transform.Find("Title").GetComponent<Text>().text = myTitle;
			item.transform.Find("Desc").GetComponent<Text>().text = myDesc;
			// Assigning parent keeps the world transform, so local scale is set back to one
			// afterwards.
			item.transform.parent = AlbumPopupGrid.transform;

			item.transform.localScale = Vector3.one;
			
			arrObj[i] = item;

		}

		InstanceAlbumViralGO = GameObject.Instantiate(prefabAlbumViral);
		InstanceAlbumViralGO.transform.parent = AlbumPopupGrid.transform;
		InstanceAlbumViralGO.transform.localScale = Vector3.one;


		// Navigation and ColorBlock are structs: each is copied, edited and assigned back, or the
		// change is lost.
		Navigation nav;
		for (int i = 0; i < HGFInstance.arrImagesGains.Count; ++i) {
			nav = arrObj[i].transform.Find("Image/Loupe").GetComponent<Button>().navigation;
			// Loupe buttons form a left-right chain, and every one points up to CloseBtn. The
			// first item has no left link and the last gets its right link later.
			if(i > 0)
				nav.selectOnLeft = arrObj[i-1].transform.Find("Image/Loupe").gameObject.GetComponent<Button>();
			if(i<HGFInstance.arrImagesGains.Count-1)
				nav.selectOnRight = arrObj[i+1].transform.Find("Image/Loupe").gameObject.GetComponent<Button>();
			nav.selectOnUp = AlbumPopupGrid.transform.parent.parent.Find("CloseBtn").gameObject.GetComponent<Button>();
			arrObj[i].transform.Find("Image/Loupe").GetComponent<Button>().navigation = nav;
			ColorBlock cb1 = arrObj[i].transform.Find("Image/Loupe").GetComponent<Button>().colors;
			cb1.highlightedColor = Config.GetInstance().HighlightedButtonColor;
			arrObj[i].transform.Find("Image/Loupe").GetComponent<Button>().colors = cb1;

			// boutons de partage
			nav = arrObj[i].transform.Find("ShareBtn").GetComponent<Button>().navigation;
			if(i > 0)
				nav.selectOnLeft = arrObj[i-1].transform.Find("ShareBtn").gameObject.GetComponent<Button>();
			if(i<HGFInstance.arrImagesGains.Count-1)
				nav.selectOnRight = arrObj[i+1].transform.Find("ShareBtn").gameObject.GetComponent<Button>();
			arrObj[i].transform.Find("ShareBtn").GetComponent<Button>().navigation = nav;
			ColorBlock cb2 = arrObj[i].transform.Find("ShareBtn").GetComponent<Button>().colors;
			cb2.highlightedColor = Config.GetInstance().HighlightedButtonColor;
			arrObj[i].transform.Find("ShareBtn").GetComponent<Button>().colors = cb2;

			// _Btn is declared inside the loop, so each listener captures its own button. A click
			// stores it in LastBtnNavigation and moves focus to PanelZoomImage/ZoomImage.
			Button _Btn = arrObj[i].transform.Find("Image/Loupe").GetComponent<Button>();
			arrObj[i].transform.Find("Image/Loupe").GetComponent<Button>().onClick.AddListener(()=>{GetInstance().LastBtnNavigation = _Btn; EventSystem.current.SetSelectedGameObject(GameObject.Find("PanelZoomImage/ZoomImage"));});
		} 



		nav = AlbumPopupGrid.transform.parent.parent.Find("CloseBtn").gameObject.GetComponent<Button>().navigation;
		// Indexing the first and last items works because LoadImageGain_local always adds viral-1
		// and viral-5, so there are at least two items.
		nav.selectOnDown = arrObj[0].transform.Find("Image/Loupe").GetComponent<Button>();
		AlbumPopupGrid.transform.parent.parent.Find("CloseBtn").gameObject.GetComponent<Button>().navigation = nav;

		GameObject InputFAV = InstanceAlbumViralGO.transform.Find("InputField").gameObject;
		GameObject BtnAV = InstanceAlbumViralGO.transform.Find("Button").gameObject;
		GameObject ShareAV = InstanceAlbumViralGO.transform.Find("ShareBtn").gameObject;

		nav = InputFAV.GetComponent<InputField>().navigation;
		nav.selectOnUp = AlbumPopupGrid.transform.parent.parent.Find("CloseBtn").gameObject.GetComponent<Button>();
		// The viral input field sits right of the last Loupe button, and the two are linked both
		// ways.
		nav.selectOnLeft = arrObj[HGFInstance.arrImagesGains.Count-1].transform.Find("Image/Loupe").GetComponent<Button>();
		InputFAV.GetComponent<InputField>().navigation = nav;

		nav = arrObj[HGFInstance.arrImagesGains.Count-1].transform.Find("Image/Loupe").GetComponent<Button>().navigation;
		nav.selectOnRight = InputFAV.GetComponent<InputField>();
		arrObj[HGFInstance.arrImagesGains.Count-1].transform.Find("Image/Loupe").GetComponent<Button>().navigation = nav;
		ColorBlock cb = InputFAV.GetComponent<InputField>().colors;
		cb.highlightedColor = Config.GetInstance().HighlightedButtonColor;
		InputFAV.GetComponent<InputField>().colors = cb;

		nav = BtnAV.GetComponent<Button>().navigation;
		nav.selectOnUp = AlbumPopupGrid.transform.parent.parent.Find("CloseBtn").gameObject.GetComponent<Button>();
		BtnAV.GetComponent<Button>().navigation = nav;
		cb = BtnAV.GetComponent<Button>().colors;
		cb.highlightedColor = Config.GetInstance().HighlightedButtonColor;
		BtnAV.GetComponent<Button>().colors = cb;

		nav = ShareAV.GetComponent<Button>().navigation;
		// The viral share button continues the share-button chain from the last item.
		nav.selectOnLeft = arrObj[HGFInstance.arrImagesGains.Count-1].transform.Find("ShareBtn").GetComponent<Button>();
		ShareAV.GetComponent<Button>().navigation = nav;
		cb = ShareAV.GetComponent<Button>().colors;
		cb.highlightedColor = Config.GetInstance().HighlightedButtonColor;
		ShareAV.GetComponent<Button>().colors = cb;

		nav = arrObj[HGFInstance.arrImagesGains.Count-1].transform.Find("ShareBtn").GetComponent<Button>().navigation;
		nav.selectOnRight = ShareAV.GetComponent<Button>();
		arrObj[HGFInstance.arrImagesGains.Count-1].transform.Find("ShareBtn").GetComponent<Button>().navigation = nav;

		// Runs again after the grid is built; its reply updates only the flag tables and prefs,
		// not items already shown.
		LoadImageGain();
	}

	/// <summary>
	/// Reloads local flags, then posts a request only when server saving is on; success goes to
	/// CallbackGetImageGain, and errors are ignored.
	/// </summary>
	void LoadImageGain()
	{
		LoadImageGain_local();

		if(!Config.GetInstance().saveServer) return;

		GetWWWCrypt AW = GetWWWCrypt.GetInstance();
		SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();
		GetWWWCrypt.CallbackEventHandler CallbackSuccess = CallbackGetImageGain;
		GetWWWCrypt.CallbackEventErrorHandler CallbackError = delegate() {
			return;
		};
		AW.POST(urlGetUnlockedImg, parameters, CallbackSuccess, CallbackError);
	}

	/// <summary>
	/// "image" holds comma-separated names. Each name is flagged unlocked in memory and saved; for
	/// example, "a,b" sets imagegain_a and imagegain_b to 1.
	/// </summary>
	public void CallbackGetImageGain(SortedDictionary<string, string> SD2) {
		string[] ImagesGainsTab = SD2["image"].Split(","[0]);
		for(int i=0; i<ImagesGainsTab.Length; ++i){
			HGFInstance.hashImagesGains[ImagesGainsTab[i]] = 1;
			MyPlayerPrefs.SetInt("imagegain_"+ImagesGainsTab[i],1);	
		}
	}

	/// <summary>
	/// Recreates the flag and order tables, then fills them with viral-1, viral-5 and every usable
	/// name in ImagesDebloquables. The condition tables are not recreated, only overwritten key by
	/// key.
	/// </summary>
	void LoadImageGain_local()
	{
		string myImg = string.Empty;

		HGFInstance.hashImagesGains = new Dictionary<string,int>();
		HGFInstance.arrImagesGains = new List<string>();

		// Viral FB
		myImg = "viral-1";
		// A prefs key that was never set reads as 0, which means locked.
		HGFInstance.hashImagesGains[myImg] = MyPlayerPrefs.GetInt("imagegain_"+myImg,0);
		HGFInstance.hashImagesGainsCondition[myImg] = Translator.getTranslation ( "IMAGE_INEDITE_X_AMIS" ).Replace ( "{X}" , "1" );
		if(HGFInstance.hashImagesGains[myImg] == 1)
			HGFInstance.hashImagesGainsConditionDesc[myImg] = Translator.getTranslation ( "AMIS_INVITE_DESC_OK" );
		else
			HGFInstance.hashImagesGainsConditionDesc[myImg] = Translator.getTranslation ( "AMIS_INVITE_DESC" );
		HGFInstance.arrImagesGains.Add(myImg);

		myImg = "viral-5";
		HGFInstance.hashImagesGains[myImg] = MyPlayerPrefs.GetInt("imagegain_"+myImg,0);
		HGFInstance.hashImagesGainsCondition[myImg] = Translator.getTranslation ( "IMAGE_INEDITE_X_AMIS" ).Replace ( "{X}" , "5" );
		if(HGFInstance.hashImagesGains[myImg] == 1)
			HGFInstance.hashImagesGainsConditionDesc[myImg] = Translator.getTranslation ( "AMIS_INVITE_DESC_OK" );		
		else
			HGFInstance.hashImagesGainsConditionDesc[myImg] = Translator.getTranslation ( "AMIS_INVITE_DESC" );
		HGFInstance.arrImagesGains.Add(myImg);

		// Viral FB (fetch online)
		LoadNbFilleuls();

		int ch = 0;
		foreach (string key in ImagesDebloquables.Keys) {
			myImg = key;
			ch = ImagesDebloquables[myImg];
			int saison = 1;
			// Chapters above 12 are season 2 and are shifted by 11 before ch-1 is shown. Chapter
			// 14 becomes 3 and shows as chapter 2, season 2, while chapter 5 shows as chapter 4.
			if(ch>12){
				saison = 2;
				ch -= 11;
			}
			// Skips empty, null and literal "string" names.
			if(myImg != string.Empty && myImg != null && myImg != "string")
			{
				HGFInstance.hashImagesGains[myImg] = MyPlayerPrefs.GetInt("imagegain_"+myImg,0);
				// A locked image names the chapter that unlocks it in both title and description.
				// An unlocked one gets an "obtained" title and an empty description. Only season 2
				// adds a season suffix.
				if(HGFInstance.hashImagesGains[myImg] == 0)
				{
					HGFInstance.hashImagesGainsCondition[myImg] = Translator.getTranslation ( "CACHEE_CHAPITRE_X" ).Replace ( "{X}" , (ch-1).ToString() );
					HGFInstance.hashImagesGainsConditionDesc[myImg] = Translator.getTranslation ( "CACHEE_CHAPITRE_X_DESC" ).Replace ( "{X}" , (ch-1).ToString() );
					if(saison > 1){
						HGFInstance.hashImagesGainsCondition[myImg] = HGFInstance.hashImagesGainsCondition[myImg] + " (" +i18n.GetInstance().getTranslation ( "SAISON" )+ " "+saison+")";
						HGFInstance.hashImagesGainsConditionDesc[myImg] = HGFInstance.hashImagesGainsConditionDesc[myImg] + " (" +i18n.GetInstance().getTranslation ( "SAISON" )+ " "+saison+")";
					}
				}
				else
				{
					HGFInstance.hashImagesGainsCondition[myImg] = Translator.getTranslation ( "OBTENUE_CHAPITRE_X" ).Replace ( "{X}" , (ch-1).ToString() );
					HGFInstance.hashImagesGainsConditionDesc[myImg] = string.Empty;
					if(saison > 1){
						HGFInstance.hashImagesGainsCondition[myImg] = HGFInstance.hashImagesGainsCondition[myImg] + " (" +i18n.GetInstance().getTranslation ( "SAISON" )+ " "+saison+")";
					}
				}
				HGFInstance.arrImagesGains.Add(myImg);
			}
		}

	}

	void LoadNbFilleuls()
	{
		Joueur CurrentJoueur = Joueur.GetInstance();
		CurrentJoueur.GetNbFilleuls(CallbackLoadNbFilleuls);
	}

	/// <summary>
	/// Parses "nb" with int.Parse, which throws on non-numeric text. Three friends unlock viral-1
	/// only, and five or more unlock both. Flags are only raised here, never cleared.
	/// </summary>
	public void CallbackLoadNbFilleuls(SortedDictionary<string, string> SD) {
		string myImg = string.Empty;
		int NbFilleuls = int.Parse(SD["nb"]);
		if(NbFilleuls >= 1){
			myImg = "viral-1";
			MyPlayerPrefs.SetInt("imagegain_"+myImg,1);
			HGFInstance.hashImagesGains[myImg] = 1;
			HGFInstance.hashImagesGainsConditionDesc[myImg] = Translator.getTranslation ( "AMIS_INVITE_DESC_OK" );
		}
		if(NbFilleuls >= 5){
			myImg = "viral-5";
			MyPlayerPrefs.SetInt("imagegain_"+myImg,1);
			HGFInstance.hashImagesGains[myImg] = 1;
			HGFInstance.hashImagesGainsConditionDesc[myImg] = Translator.getTranslation ( "AMIS_INVITE_DESC_OK" );
		}
	}

}
