using System;
using SyreVik.Framework;
using SyreVik.UUI;

// Shown while the server looks for an enemy; hands the answer to SearchResponseCallback.
public class PvpSearchPlayerPanel : BaseUiPanel
{
    public Action<bool, ResponsePvpSearchEnemy> SearchResponseCallback;

    public override void AfterOpen()
    {
        GameManager.GetFramework<PvpMatchManager>().RequestPvpSearchEnemy(OnSearchResponse);
    }

    private void OnSearchResponse(bool inResult, ResponsePvpSearchEnemy inResponse)
    {
        ClosePanel();
        if (SearchResponseCallback != null)
        {
            SearchResponseCallback(inResult, inResponse);
        }
    }
}
