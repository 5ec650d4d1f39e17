using SyreVik.UUI;
using UnityEngine;

// Covers the screen while the game waits for the server; UIControl.EnableWaitingPanel shows and hides it.
public class WaitingPanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/WaitingPanel";

    public GameObject BigLoading;

    public void ShowBigLoading(bool inIsShow)
    {
        BigLoading.SetActive(inIsShow);
    }
}
