using SyreVik.Framework;
using SyreVik.UUI;

// The result pages after a PvP match (from the end-match answer), then back to the PvP main panel,
// with the rank-up panel on top when the rank changed.
public class PvpGameResultProcessor : BaseGameResultProcessor
{
    protected override bool IsVictory()
    {
        return PvpResponse != null && PvpResponse.ResultData.AttackerWin;
    }

    protected override void OnVictoryInit()
    {
        AddPage(new ResultPageFinalMenu());
    }

    protected override void OnFailedInit()
    {
        AddPage(new ResultPageFailTips());
    }

    protected override void Leave()
    {
        GameManager.GetFramework<GameStage.GameStageManager>().IsGameStarted = false;
        GameManager.GetFramework<AudioPlayer>().FadeOutMusic(() =>
        {
            UIControl.s_UIControl.ShowMainUI();
            CanvasControl.Instance.ShowPanel<PvpMainPanel>(PvpMainPanel.Name);
            if (PvpResponse.IsRankChanged)
            {
                PvpRankUpgradPanel panel = CanvasControl.Instance.ShowPanel<PvpRankUpgradPanel>(PvpRankUpgradPanel.Name);
                panel.Refresh(PvpResponse);
            }
        }, 0.2f);
    }
}
