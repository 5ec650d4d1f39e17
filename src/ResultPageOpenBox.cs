/*
 * Result page that opens OpenBoxPanel for the stage's dropped boxes and finishes the page when the
 * panel reports done; the result state passed back is not used.
 */
using UnityEngine;
using System.Collections;
using SyreVik.UUI;
using Player;
using Drop;
using Game;
using GameStage;
using System.Collections.Generic;
using Role;
using SyreVik.Util;
using SyreVik.Localization;

/// <summary>
/// 開寶箱
/// </summary>
public class ResultPageOpenBox : IResultPage
{
    // Methods
    public IEnumerator Run( BaseGameResultProcessor inProcessor )
    {
        this.ShowBoxPanel( inProcessor );
        yield break;
    }

    void ShowBoxPanel( BaseGameResultProcessor inProcessor )
    {
        var panel = CanvasControl.Instance.ShowPanel<OpenBoxPanel>(OpenBoxPanel.Name);
        panel.OnFinsihed = (EResultState inState)=>
        {
            inProcessor.OnPageFinish();
        };
        // The callback is set before Refresh, because Refresh raises it right away when there are
        // no boxes.
        panel.Refresh( inProcessor );
    }
}
