/*
 * Fetches a promoted-app link and icon from the gateway and shows them on this Image. Get posts
 * the bundle and language through GetWWWCrypt and is skipped on Amazon builds. A reply holding url
 * stores it for OpenUrl and downloads img, which GetIcon scales to 200x200 before revealing the
 * parent by playing its tween forward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

public class MoreApps : MonoBehaviour {

    public string urlPromoteApps = "gateway.php?action=moreApps";
    /// <summary>
    /// Stays empty until a reply with url arrives, so OpenUrl called before then opens an empty
    /// address.
    /// </summary>
    public string urlApps = "";

	void Start () {
       Get();
	}

    void Get()
    {
        if(Amazon.isItAmazon()) return;
        var G = GetWWWCrypt.GetInstance();

        var SD = new SortedDictionary<string, string>();
        SD.Add("apps", Config.GetInstance().Bundle);
        SD.Add("lang", i18n.GetInstance().GetLangue());
        G.POST(urlPromoteApps, SD, CallbackGetPromoteApps, delegate {});
    }

    void CallbackGetPromoteApps(SortedDictionary<string, string> SD2)
    {
        if(SD2.ContainsKey("url"))
        {
            urlApps = SD2["url"];
            WWW www = new WWW(SD2["img"]);
            StartCoroutine(GetIcon(www));
        }
    }

    IEnumerator GetIcon(WWW www)
    {
        yield return www;
        Texture2D tex = www.texture;
        TextureScale.Bilinear(tex, 200,200);
        GetComponent<Image>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        gameObject.transform.parent.gameObject.GetComponent<TweenUIPosition>().PlayForward();
    }

    public void OpenUrl()
    {
        Application.OpenURL(urlApps);
    }
}
