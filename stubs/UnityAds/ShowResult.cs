// Stand-in for Unity Ads (UnityEngine.Advertisements.ShowResult): how an ad view ended.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
