/*
 * The final results page: it shows ResultPanel, copies the chosen leave option onto the processor,
 * then finishes the page.
 */
using UnityEngine;
using System.Collections;
using SyreVik.UUI;

// 結算頁面
public class ResultPageFinalMenu : IResultPage
{
	// Methods
	public IEnumerator Run( BaseGameResultProcessor inProcessor )
	{
		this.ShowResultPanel( inProcessor );
		yield break;
	}
	
	void ShowResultPanel( BaseGameResultProcessor inProcessor )
	{
		ResultPanel panel = CanvasControl.Instance.ShowPanel<ResultPanel>( "UIPrefabs/ResultPanel" );
		panel.OnFinish = ( inLeave ) =>
		{
			inProcessor.ResultLeave = inLeave;
			inProcessor.OnPageFinish();
		};
		panel.Refresh( inProcessor );
	}
}
