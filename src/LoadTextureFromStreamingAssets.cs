/*
 * Shows an image from StreamingAssets on a SpriteRenderer and keeps a JPG copy in
 * persistentDataPath, so later loads read that local file instead of fetching it again. Refresh
 * starts the GetTexture coroutine. The coroutine either decodes the cached bytes at once, or
 * downloads the image through WWW, shows it and writes the cache. The component owns the one live
 * texture in tex and destroys the previous one whenever it replaces it and when it is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class LoadTextureFromStreamingAssets : MonoBehaviour {
    Texture2D tex;
    public GameObject go;
    public string fileName = string.Empty;

    void Awake()
    {
        // The target defaults to this object, and whichever object is used needs a SpriteRenderer.
        if (go == null) go = this.gameObject;
    }

    void Start () {
        Refresh();
    }

    public void Refresh()
    {
        if (fileName == string.Empty)  return;
        var filePath = Path.Combine(Application.streamingAssetsPath, fileName);
        StartCoroutine(GetTexture(filePath, false));
    }

    public void Refresh(string _filename, bool force)
    {
        // fileName must be set before the coroutine starts, because GetTexture builds the cache
        // name from this field and not from filePath.
        fileName = _filename;
        var filePath = Path.Combine(Application.streamingAssetsPath, fileName);
        StartCoroutine(GetTexture(filePath, force));
    }

    IEnumerator GetTexture (string filePath, bool force) {
        // Slashes are flattened so a nested name maps to one file; for example img/a.png becomes
        // img_a.png.bytes under persistentDataPath.
        string cacheFile = Application.persistentDataPath + "/" + fileName.Replace("/", "_") + ".bytes";
        // test if an image has been cached for this file.
        // use WWW only for the first time
        if (File.Exists(cacheFile) && !force)
        {
            Debug.Log("file exists");
            LoadTextureFromFile(cacheFile);
        }
        // local image doesn't exist, read from jar/apk
        else
        {
            Debug.Log("dont exists");
            Debug.Log(filePath);
            // Paths that already carry a scheme, such as a jar URL inside the apk, are passed to
            // WWW unchanged.
            if (!filePath.Contains("://"))
            {
                filePath = "file://" + filePath;
            }

            Debug.Log(filePath);

            WWW www = new WWW(filePath);
            yield return www;

            Object.Destroy(tex);
            tex = www.texture;
            go.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            go.transform.localScale = new Vector3(2f, 2f, 1f);

            // A failed load shows the error picture but is not cached, so the next load tries again.
            if (string.IsNullOrEmpty(www.error)) SaveTextureToFile(tex, cacheFile);
        }
    }

    void SaveTextureToFile(Texture2D texture, string filename)
    {
        Debug.Log(filename);
        File.WriteAllBytes(filename, texture.EncodeToJPG());
    }

    void LoadTextureFromFile(string filename)
    {
        byte[] bytes = File.ReadAllBytes(filename);
        // The 1x1 size is only a starting point, since LoadImage resizes the texture to the
        // decoded image.
        Texture2D texture = new Texture2D(1, 1);
        texture.LoadImage(bytes);
        Object.Destroy(tex);
        tex = texture;
        go.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        go.transform.localScale = new Vector3(2f, 2f, 1f);
    }

    void OnDestroy()
    {
        // clean up the old texture
        Object.Destroy(tex);
    }
}
