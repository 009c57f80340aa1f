/*
 * Mirrors the instance, availability and callback shape of the rewarded-video wrapper in
 * MyIronSource. Here Available returns false, and PlayVideo, Test and the lifecycle methods do
 * nothing.
 */
using UnityEngine;

public class MyUnityAds : MonoBehaviour
{
    private static MyUnityAds instance = null;
    public bool VideoViewed;
    void Awake()
    { }
    void Start()
    { }

    public static MyUnityAds GetInstance()
    {
        return instance;
    }
    public bool Available()
    {
        return false;
    }

    public void Test()
    {
     
    }
    public void PlayVideo(CallbackEventHandler C)
    {
       
    }

    private void HandleShowResult()
    { }

    public delegate void CallbackEventHandler();

    public CallbackEventHandler callback;
}
