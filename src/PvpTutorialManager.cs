/*
 * Runs the PvP tutorial as a step machine: StartTutorial sets the first step and registers four
 * event handlers. The panel-show handlers act only in their expected steps; the main panel one
 * only logs a hint, while the editor and match panel ones also move _step forward. The hero step
 * ends through the editor panel's callback, and the match-start event resets the step, unregisters
 * all four handlers and asks the server to mark the tutorial finished.
 */
using Player;
using SyreVik.Framework;
using SyreVik.UUI;
using UnityEngine;

// The PvP tutorial: open the map editor and place a hero, then search an enemy and start a match.
// It follows the "EventTutorialPvp..." messages and tells the server when the first match starts.
public class PvpTutorialManager : GameFramework
{
    private enum EStep
    {
        None,
        OpenEditor,     // 主畫面: 前往防守編輯
        PlaceHero,      // 編輯畫面: 放置英雄
        SearchEnemy,    // 主畫面: 尋找對手
        StartMatch,     // 對戰畫面: 開始戰鬥
    }

    /// <summary>
    /// None means no tutorial is running; it is the state before StartTutorial and after
    /// OnMatchStart.
    /// </summary>
    private EStep _step = EStep.None;

    public bool IsTutorialFinished
    {
        get
        {
            AccountData accountData = GameManager.GetFramework<PlayerManager>().AccountData;
            // With no account data loaded the tutorial counts as unfinished.
            return accountData != null && accountData.Tutorial.PvpTutorialFinished;
        }
    }

    public void StartTutorial()
    {
        // Returning when a step is already set keeps the four handlers from being registered
        // twice.
        if (IsTutorialFinished || _step != EStep.None)
        {
            return;
        }

        _step = EStep.OpenEditor;
        GameManager.Instance.RegisterEvent(GameDefine.EventTutorialPvpMainPanelShow, this, OnMainPanelShow);
        GameManager.Instance.RegisterEvent(GameDefine.EventTutorialPvpEditorPanelShow, this, OnEditorPanelShow);
        GameManager.Instance.RegisterEvent(GameDefine.EventTutorialPvpMatchPanelShow, this, OnMatchPanelShow);
        GameManager.Instance.RegisterEvent(GameDefine.EventTutorialPvpMatchStart, this, OnMatchStart);
        Debug.Log("PvpTutorial start");
    }

    private void OnMainPanelShow(object inData)
    {
        if (_step == EStep.OpenEditor)
        {
            Debug.Log("PvpTutorial: open the map editor (PvpMainPanel.OnMapEditorButtonClicked)");
        }
        else if (_step == EStep.SearchEnemy)
        {
            Debug.Log("PvpTutorial: search an enemy (PvpMainPanel.OnMatchButtonClicked)");
        }
    }

    // 編輯畫面開啟 (或放置前關閉後再開啟) 時引導放置英雄
    private void OnEditorPanelShow(object inData)
    {
        // Accepting PlaceHero as well lets a reopened editor repeat the guidance while the hero is
        // not placed yet; once the step has moved on to SearchEnemy, later openings are ignored.
        if (_step != EStep.OpenEditor && _step != EStep.PlaceHero)
        {
            return;
        }

        PvpEditorPanel panel = CanvasControl.Instance.FindPanel<PvpEditorPanel>();
        // Without an open editor panel the step stays unchanged, so the next show event can try
        // again.
        if (panel == null)
        {
            return;
        }

        _step = EStep.PlaceHero;
        Debug.Log("PvpTutorial: drag a hero onto the map");
        panel.DoTutorialPlaceHero(() =>
        {
            _step = EStep.SearchEnemy;
            Debug.Log("PvpTutorial: hero placed, close the editor");
        });
    }

    private void OnMatchPanelShow(object inData)
    {
        if (_step == EStep.SearchEnemy)
        {
            _step = EStep.StartMatch;
            Debug.Log("PvpTutorial: start the battle (PvpMatchPanel.OnBattleButtonClicked)");
        }
    }

    private void OnMatchStart(object inData)
    {
        // The step is not checked here, so any match start while the handlers are registered
        // finishes the tutorial.
        _step = EStep.None;
        GameManager.Instance.UnRegisterEvent(GameDefine.EventTutorialPvpMainPanelShow, this);
        GameManager.Instance.UnRegisterEvent(GameDefine.EventTutorialPvpEditorPanelShow, this);
        GameManager.Instance.UnRegisterEvent(GameDefine.EventTutorialPvpMatchPanelShow, this);
        GameManager.Instance.UnRegisterEvent(GameDefine.EventTutorialPvpMatchStart, this);

        GameManager.GetFramework<PlayerManager>().RequestFinishedTutorial(ETutorialType.Pvp, inResponse =>
        {
            Debug.Log("PvpTutorial finished: " + (inResponse != null && inResponse.Result));
        });
    }
}
