/*
 * Shows a loading popup when LaunchGame is called, then polls MyGameCenter every frame until it
 * reports Ended or TimeOut and loads the "Main" scene asynchronously. The needLaunch flag links
 * LaunchGame to Update.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class Accueil : MonoBehaviour
{

    public GameObject PopupLoading;

    /// <summary>
    /// Set by LaunchGame and cleared by Update before the load starts, so the scene load is
    /// requested only once.
    /// </summary>
    private bool needLaunch;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (needLaunch)
        {
            if (MyGameCenter.GetInstance().Ended || MyGameCenter.GetInstance().TimeOut)
            {
                needLaunch = false;

                // The load is only started once MyGameCenter has finished or timed out.
                StartCoroutine(_LaunchGame("Main"));
            }

        }
    }

    public void LaunchGame()
    {
        _DisplayLoading();
        needLaunch = true;
    }

    IEnumerator _LaunchGame(string name)
    {
        AsyncOperation async = Application.LoadLevelAsync(name);

        StartCoroutine(loadLevelAsync(async));

        yield return 1;
    }

    private IEnumerator loadLevelAsync(AsyncOperation async)
    {
        while (!async.isDone)
        {

            yield return 0;
        }
    }


    private void _DisplayLoading()
    {
        PopupLoading.SetActive(true);
    }
}
