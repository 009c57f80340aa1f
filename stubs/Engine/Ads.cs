// Stands in for an interstitial ads SDK; a plain stand-in: an ad is always ready, showing it is counted.
namespace Ads
{
    public static class Interstitial
    {
        public static int ShownCount;

        public static bool IsReady() => true;

        public static void Show() { ShownCount++; }
    }
}
