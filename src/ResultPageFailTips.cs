/*
 * One result page for a failed stage: it shows ResultFailedPanel, stores the player's leave choice
 * on the processor, then finishes the page.
 */
using UnityEngine;
using System.Collections;
using SyreVik.UUI;

public class ResultPageFailTips : IResultPage
{
	// Methods
	public IEnumerator Run( BaseGameResultProcessor inProcessor )
	{
		this.ShowResultPanel( inProcessor );
		yield break;
	}
	
	void ShowResultPanel( BaseGameResultProcessor inProcessor )
	{
		// OnFinish is assigned before Refresh so the callback is in place first.
		var panel = CanvasControl.Instance.ShowPanel<ResultFailedPanel>( ResultFailedPanel.Name );
		panel.OnFinish = ( inLeave ) =>
		{
			inProcessor.ResultLeave = inLeave;
			inProcessor.OnPageFinish();
		};
		panel.Refresh( inProcessor );
	}
}
