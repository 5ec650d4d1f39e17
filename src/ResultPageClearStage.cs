/*
 * One result page for a cleared stage: it opens the clear-stage panel with the stage id and local
 * names, and hands the panel the processor's page-finish callback.
 */
using UnityEngine;
using System.Collections;
using SyreVik.UUI;
using Player;
using Game;
using Role;


// 通關Stage
public class ResultPageClearStage : IResultPage
{
	// Methods
	public IEnumerator Run( BaseGameResultProcessor inProcessor )
	{
		this.ShowClearPanel( inProcessor );
		yield break;
	}
	
	void ShowClearPanel( BaseGameResultProcessor inProcessor )
	{
		var panel = CanvasControl.Instance.GetPanel<ClearStagePanel>( "UIPrefabs/ClearStagePanel", false );
        panel.Refresh(inProcessor.ResultData.StageId, inProcessor.ResultData.LocalStageName, inProcessor.ResultData.LocalChapterName);
		panel.OnFinished = inProcessor.OnPageFinish;
	}
}
