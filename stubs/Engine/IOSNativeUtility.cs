// Stands in for the iOS native utility plugin (preloader spinner); a plain stand-in that keeps whether it shows.
public static class IOSNativeUtility
{
    public static bool PreloaderShown;
    public static int ShowCount;

    public static void ShowPreloader()
    {
        PreloaderShown = true;
        ShowCount++;
    }

    public static void HidePreloader()
    {
        PreloaderShown = false;
    }
}
