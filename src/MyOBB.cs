using UnityEngine;
using System.Collections;

public class MyOBB : MonoBehaviour
{
    bool downloadStarted;

    string expPath = string.Empty;
    string mainPath = string.Empty;

    void Start()
    {
        expPath = GooglePlayDownloader.GetExpansionFilePath();
        mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
    }

    protected IEnumerator WaitAndDisplayPlayBtn()
    {
        do
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        } while (mainPath == null);

        // Several coroutines can be started while the path is missing, and this flag lets only the
        // first one load the file.
        if (!downloadStarted)
        {
            downloadStarted = true;
            string uri = "file://" + mainPath;
            WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError("wwww error " + www.error);
            }
        }
    }

    void OnGUI()
    {
        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "Use GooglePlayDownloader only on Android device!");
            return;
        }

        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null)
        {
            GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
        }
        else
        {
            // Substring relies on mainPath beginning with expPath.
            GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "Main = ..." + (mainPath == null ? " NOT AVAILABLE" : mainPath.Substring(expPath.Length)));

            if (mainPath == null)
            {
                if (GUI.Button(new Rect(10, 100, 100, 100), "Fetch OBBs"))
                {
                    GooglePlayDownloader.FetchOBB();
                    StartCoroutine(WaitAndDisplayPlayBtn());
                }
            }
        }
    }
}
