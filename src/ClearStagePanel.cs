/*
 * Shows the stage-clear panel after asking the server whether this is the first clear of the stage
 * and of its chapter. Refresh opens the panel only for a first stage clear; otherwise it hides the
 * panel and calls OnFinished at once. When the panel closes, AfterClose reopens it for a first
 * chapter clear, and _isPanelOpen marks that second showing so the next close calls OnFinished
 * instead of opening it again.
 */
using UnityEngine;
using UnityEngine.UI;
using SyreVik.UUI;
using SyreVik.Framework;
using SyreVik;
using SyreVik.Localization;
using System;
using Stage;
using Game;

public class ClearStagePanel : BaseUiPanel {
	public const string Name = "UIPrefabs/ClearStagePanel";

    public Text DetailText;

    public Action OnFinished;

    private bool _isStagePassed = false;
    private bool _isChapterPassed = false;
    private bool _isPanelOpen = false;

    private string _chapterName;


	public void Refresh(string inStageId, string inStageName, string inChapterName) {
        _chapterName = inChapterName;
        // Reset so a new result starts at the stage message rather than the chapter one.
        _isPanelOpen = false;

        Player.PlayerManager aPlayerManager = GameManager.GetFramework<Player.PlayerManager>();
        // int.Parse throws FormatException on a non-numeric stage ID.
        int aStageIDInt = int.Parse(inStageId);
        aPlayerManager.RequestPassedStage(aStageIDInt,(ResponsePassedStage inResponse) =>
            {
                _isStagePassed = inResponse.IsFirstPassedStage;
                _isChapterPassed = inResponse.IsFirstPassedChapter;
                if (_isStagePassed)
                {
                    UISound.Play("rrd_stage_clear");
                    CanvasControl.Instance.ShowPanel<ClearStagePanel>(Name);
                    DetailText.text = string.Format(WelviraLocalization.Localize("STAGE_CLEAR_DETAIL"), inStageName);
                }
                else
                {
                    CanvasControl.Instance.HidePanel<ClearStagePanel>();
                    if (OnFinished != null)
                        OnFinished();
                }
            }
        );
	}

    public void RefreshChapter()
    {
        _isPanelOpen = true;
        UISound.Play("rrd_chapter_clear");
        CanvasControl.Instance.ShowPanel<ClearStagePanel>(Name);
        DetailText.text = string.Format(WelviraLocalization.Localize("STAGE_CLEAR_DETAIL"), _chapterName);
    }

    public void OnCloseButtonClicked() {
        UISound.Button();
        CanvasControl.Instance.HidePanel<ClearStagePanel>();
    }

    public override void AfterClose()
    {
        base.AfterClose();
        ClearStagePanel clearStagePanel = CanvasControl.Instance.FindPanel<ClearStagePanel>();
        // The chapter message needs both first clears, must not already be showing, and the panel
        // must be closed; any other case ends the sequence with OnFinished.
        if (_isStagePassed && _isChapterPassed && !_isPanelOpen && !clearStagePanel.isActiveAndEnabled)
        {
            clearStagePanel.RefreshChapter();
        }
        else
        {
            if (OnFinished != null)
                OnFinished();
        }
    }
}
