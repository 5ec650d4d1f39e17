/*
 * Debug menu page that only initializes UnityAdsHelper when constructed and draws nothing.
 */
using SyreVik.Util;
using UnityEngine;

public class DebugGuiMenuAds : BaseGUIMenu
{
    public DebugGuiMenuAds() : base("TestAds")
    {
        UnityAdsHelper.Init();
    }

    public override void OnGUI()
    {
    }
}
