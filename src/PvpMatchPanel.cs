/*
 * Screen for finding a PvP opponent and starting the fight. Opening it calls SearchEnemy, which
 * shows the search panel. On a successful response, SearchEnemy fills the map, self and enemy
 * views and starts a 30-second countdown. The battle button, or the countdown reaching zero, stops
 * the countdown and asks the match manager to start the match with the start data's team roles.
 * Only a successful server reply hides all panels and starts the game.
 */
using System.Collections;
using SyreVik;
using SyreVik.Framework;
using SyreVik.UUI;
using Role;
using Pvp;
using UnityEngine;
using UnityEngine.UI;

public class PvpMatchPanel : BaseUiPanel
{
    public static string Name = "UIPrefabs/Pvp/PvpMatchPanel";
    public PvpSearchUI SearchUI;
    public PvpMapAreaUI MapAreaUi;
    public Canvas LeftCanvas;
    public Canvas RightCanvas;
    public Text CountdownText;
    public PvpTeamUI TeamUi;
    public PvpMatchSelfInfoUI SelfInfoUI;
    public PvpMatchEnemyInfoUI EnemyInfoUI;

    private bool _startCountdown = false;
    private int _countdownSeconds = 0;

    #region Common

    /// <summary>
    /// Uses three sort orders: panel canvas, then the right canvas, then the left canvas on top.
    /// The map area's renderers follow the panel canvas. With inLastOrder 10, the canvases get 11,
    /// 12 and 13, and 13 is returned.
    /// </summary>
    public override int AddSortOrder(int inLastOrder)
    {
        inLastOrder++;
        PanelCanvas.sortingOrder = inLastOrder;

        inLastOrder++;
        RightCanvas.overrideSorting = true;
        RightCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
        RightCanvas.sortingOrder = inLastOrder;

        inLastOrder++;
        LeftCanvas.overrideSorting = true;
        LeftCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
        LeftCanvas.sortingOrder = inLastOrder;

        MapAreaUi.OnCanvasResorted(PanelCanvas);
        return inLastOrder;
    }

    public override void OpenPanel()
    {
        gameObject.SetActive(true);
        SearchEnemy();
    }

    public override void OnTop(bool inIsFirstTime)
    {
        TeamUi.Refresh(RoleManager.GetSelectTeamRoleInfos(ERoleSelectMode.Pvp));
        SearchUI.Refresh();
    }

    public void OnCloseButtonClicked()
    {
        ClosePanel();
    }

    public void OnMatchButtonClicked()
    {
        GameManager.GetFramework<PvpMatchManager>().TrySearchEnemy(this);
    }

    public void OnBattleButtonClicked()
    {
        StopCountdown();
        GameStartData gameStartData = GameManager.GetFramework<PvpMatchManager>().GetPvpGameStartData();
        GameManager.GetFramework<PvpMatchManager>().RequestPvpStartMatch(gameStartData.TeamRoles,
           (inResult, inResponse) => 
           {
                if (!inResult)
                {
                    SyreVik.UUI.MessageBox.ShowMessage(
                        string.Empty, 
                        "Server Pvp Start Match Failed.", 
                        null);
                    return;
                }
                UISound.Play("decision22");
                SyreVik.UUI.CanvasControl.Instance.HideAllPanels();
                GameStage.GameStageManager.Instance.StartGame(gameStartData);
           });
    }

    #endregion

    #region Search enemy

    public void SearchEnemy()
    {
        StopCountdown();
        PvpSearchPlayerPanel panel =
            CanvasControl.Instance.ShowPanel<PvpSearchPlayerPanel>("UIPrefabs/Pvp/PvpSearchPlayerPanel");
        panel.SearchResponseCallback = (inResult, inResponse) =>
        {
            if (!inResult)
            {
                // A failed search closes this whole panel.
                ClosePanel();
                return;
            }
            // The static role source for object views is set before the map is refreshed.
            PvpObjectUI.stRoleInfoSource = inResponse.MatchData.DefenderRoles;
            var levelData = inResponse.MatchData.GetLevelData();
            MapAreaUi.Refresh(levelData, inResponse.MatchData.DefenderPvpData);
            SelfInfoUI.Refresh(inResponse.MatchData);
            EnemyInfoUI.Refresh(inResponse.MatchData);

            GameManager.Instance.SendMessage("EventTutorialPvpMatchPanelShow");

            StartCountdown();
        };
        
    }

    void StartCountdown()
    {
        // The seconds are reset even when the countdown does not start, which is the case while
        // the PvP tutorial is unfinished.
        _countdownSeconds = 30;
        if(GameManager.GetFramework<PvpTutorialManager>().IsTutorialFinished)
            StartCoroutine(ProcessCountdown());
    }

    void StopCountdown()
    {
        _startCountdown = false;
        // Stops every coroutine on this panel, not only the countdown.
        StopAllCoroutines();
        CountdownText.gameObject.SetActive(false);
    }

    IEnumerator ProcessCountdown()
    {
        _startCountdown = true;
        CountdownText.gameObject.SetActive(true);
        
        // Each pass shows the current value, waits one second, then decrements. Starting from 30,
        // the battle starts once 0 is shown, about 30 seconds later. StopCountdown clears the flag
        // and stops the coroutine.
        while (_startCountdown)
        {
            CountdownText.text = _countdownSeconds.ToString();
            if (_countdownSeconds <= 0)
            {
                // The automatic start takes the same path as the button, and that path calls
                // StopCountdown first.
                OnBattleButtonClicked();
                yield break;
            }
            yield return new WaitForSeconds(1f);
            _countdownSeconds--;
        }
    }

    #endregion
    #region Start Game

    private void PvpGameStart()
    {
    }

    #endregion
}
