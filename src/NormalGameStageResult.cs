/*
 * Chooses the result pages for a normal stage: one fail-tips page on defeat, and on victory five
 * pages that run in the order added, ending with leaving the stage.
 */
using UnityEngine;
using SyreVik;
using SyreVik.Framework;

public class NormalGameStageResult : BaseGameResultProcessor {

	protected override void OnFailedInit() {
		AddPage(new ResultPageFailTips());
	}

	protected override void OnVictoryInit() {
        AddPage(new ResultPageVictoryPose());
		AddPage(new ResultPageOpenBox());
        AddPage(new ResultPageClearStage());
		
		AddPage(new ResultPageFinalMenu());
		AddPage(new ResultPageLeaveStage());
	}

}
