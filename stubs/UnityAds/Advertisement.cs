// Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement): ready once initialised; Show completes the view at once.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string appId)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            if (options != null && options.resultCallback != null)
            {
                // Reports Finished at once, where Unity Ads calls back only after the ad has been
                // shown.
                options.resultCallback(ShowResult.Finished);
            }
        }
    }
}
