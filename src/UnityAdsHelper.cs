/*
 * Wraps Unity Ads: Init starts the SDK only if it is not yet initialized, and Show plays an ad
 * with no placement id, calling back only when the ad was watched to the end.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public static class UnityAdsHelper
{
    private const string GameId = "1000001";

    public static void Init()
    {
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(GameId);
        }
    }

    public static void Show(Action onWatched)
    {
        if (!Advertisement.IsReady())
        {
            Debug.LogWarning("UnityAdsHelper: no ad is ready");
            return;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = delegate (ShowResult inResult)
        {
            Debug.Log("UnityAdsHelper: ad view " + inResult);
            // Skipped or failed views only log their result and never invoke onWatched.
            if (inResult == ShowResult.Finished && onWatched != null)
            {
                onWatched();
            }
        };
        Advertisement.Show(null, options);
    }
}
