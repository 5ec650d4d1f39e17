/*
 * Main PVP hub panel. Each time the panel comes to the top it redraws the main castle image and
 * level, the search view, the PVP team and the player's rank. After opening, it syncs the record
 * box, starts the PVP tutorial and announces itself to the tutorial 0.2 seconds later. Buttons
 * open the map editor, rank, record and team panels, or start matchmaking.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Pvp;

public class PvpMainPanel : SyreVik.UUI.BaseUiPanel
{
    public static string Name = "UIPrefabs/Pvp/PvpMainPanel";

    public Image MainCastleImage;

    public Text MainCastleLevelText;

    public PvpSearchUI SearchUi;

    public PvpTeamUI TeamUi;

    public PvpPlayerInfoUI RankInfoUi;

    private PvpEditorManager _pvpEditorManager;

    public PvpEditorManager PvpEditorManager
    {
        get
        {
            return _pvpEditorManager ?? (_pvpEditorManager = SyreVik.Framework.GameManager.GetFramework<PvpEditorManager>());
        }
    }

    public override void OnTop(bool inIsFirstTime)
    {
        Refresh();
    }

    /// <summary>
    /// Placeholder rank values shown until Refresh fills in the real data.
    /// </summary>
    void OnEnable()
    {
        RankInfoUi.NameText.text = string.Empty;
        RankInfoUi.LevelText.text = "1";
        RankInfoUi.RankingScroe.text = "0";
        RankInfoUi.Ranking.text = "-";
    }

    /// <summary>
    /// The callback ignores the sync result flag, so the tutorial starts whenever the callback
    /// runs.
    /// </summary>
    public override void AfterOpen()
    {
        SyreVik.Framework.GameManager.GetFramework<PvpRecordManager>().RequestRecordBoxSync((bool a, ResponseRecordBoxSync b) =>
        {
            SyreVik.Framework.GameManager.GetFramework<PvpTutorialManager>().StartTutorial();
            StartCoroutine(ProcessDealySendPanelOpen());
        });
    }

    /// <summary>
    /// The event is sent 0.2 seconds after the tutorial starts instead of straight away.
    /// </summary>
    private IEnumerator ProcessDealySendPanelOpen()
    {
        yield return new UnityEngine.WaitForSeconds(0.2f);
        SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialPvpMainPanelShow");
        UnityEngine.Debug.Log("Send EventTutorialPvpMainPanelShow");
    }

    public void Refresh()
    {
        var mainCastleTable = this.PvpEditorManager.PvpData.GetMainCastleTableData();
        MainCastleImage.sprite = Util.SpriteHelper.GetMapSprite(mainCastleTable.SpriteName);
        MainCastleLevelText.text = this.PvpEditorManager.PvpData.MainCastleLevel.ToString();

        SearchUi.Refresh();
        TeamUi.Refresh(Role.RoleManager.GetSelectTeamRoleInfos(ERoleSelectMode.Pvp));

        var playerManager = SyreVik.Framework.GameManager.GetFramework<Player.PlayerManager>();
        var playerAccountData = playerManager.AccountData;
        var rankData = playerAccountData.PvpRankData;
        RankInfoUi.Refresh(rankData);
    }

    /// <summary>
    /// Replaces this panel with the main panel and the player info HUD.
    /// </summary>
    public void OnCloseButtonClicked()
    {
        UISound.Button();
        SyreVik.UUI.CanvasControl.Instance.HidePanel<PvpMainPanel>();
        SyreVik.UUI.CanvasControl.Instance.ShowPanel<MainPanel>("UIPrefabs/main/MainPanel");
        SyreVik.UUI.CanvasControl.Instance.ShowPanel<PlayerInfoHUD>("UIPrefabs/PlayerInfo");
    }

    public void OnMapEditorButtonClicked()
    {
        UISound.Button();
        SyreVik.UUI.CanvasControl.Instance.ShowPanel<PvpEditorPanel>(PvpEditorPanel.Name);
    }

    /// <summary>
    /// The rank panel opens once the sync callback runs, without checking its flag; the record
    /// button works the same way.
    /// </summary>
    public void OnRankButtonClicked()
    {
        UISound.Button();
        SyreVik.Framework.GameManager.GetFramework<PvpRankManager>().RequestRankDataSync
        (
            (bool a, ResponseRankDataSync b) => 
            {
                var panel = SyreVik.UUI.CanvasControl.Instance.ShowPanel<PvpRankPanel>(PvpRankPanel.Name);
                panel.Refresh();
            }
        );
    }

    public void OnTeamEditorButtonClicked()
    {
        UISound.Button();
        var editPanel = SyreVik.UUI.CanvasControl.Instance.ShowPanel<EditorialTeamPanel>(EditorialTeamPanel.Name);
        editPanel.Refresh(ERoleSelectMode.Pvp, false);
    }

    public void OnRecordButtonClicked()
    {
        UISound.Button();
        SyreVik.Framework.GameManager.GetFramework<PvpRecordManager>().RequestRecordBoxSync
        (
            (bool inSuccess, ResponseRecordBoxSync inResponse) =>
            {
                var panel = SyreVik.UUI.CanvasControl.Instance.ShowPanel<PvpRecordPanel>(PvpRecordPanel.Name);
                panel.Refresh();
            }
        );
    }

    /// <summary>
    /// An empty PVP team redirects to the team editor only once the tutorial is finished. During
    /// the tutorial, matchmaking starts even with no team.
    /// </summary>
    public void OnMatchButtonClicked()
    {
        UISound.Button();
        if (!CheckTeam() && SyreVik.Framework.GameManager.GetFramework<PvpTutorialManager>().IsTutorialFinished)
        {
            OnTeamEditorButtonClicked();
            return;
        }

        SyreVik.Framework.GameManager.GetFramework<PvpMatchManager>().TrySearchEnemy(this);
    }

    public void OnTutorialButtonClicked()
    {
        UISound.Button();
    }

    /// <summary>
    /// True when at least one role is selected for the PVP team.
    /// </summary>
    private bool CheckTeam()
    {
        return Role.RoleManager.GetSelectTeamRoles(ERoleSelectMode.Pvp).Count > 0;
    }
}
