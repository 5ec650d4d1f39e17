/*
 * Detail panel for a block. After the base class sets the level-limit text, it looks up the block
 * table row for the block's level, then the block definition that row names, and fills in the
 * sprite, dig cost and level. If either lookup finds nothing, an error is logged and the method
 * stops before any field changes. The level-up button is enabled only when the object has no
 * limit, and clicking it sends a level-up request for this block through the editor panel.
 */
using System;
using SyreVik;
using SyreVik.Framework;
using Pvp;
using UnityEngine;
using UnityEngine.UI;

public class PvpEditorDetailBlockUI : BasePvpEditorDetailUI
{
    public Image BlockImage;
    public Text BlockHpText;
    public Text BlockLevelText;

    public Text LeftTimeLabel;
    public Text LeftTimeText;

    public Button FinishNowButton;
    public Button LevelUpButton;

    public override void Refresh()
    {
        base.Refresh();
        PvpBlockTableData pvpBlockTableData = PvpBlockTableData.GetTableData(Data.Level);
        if (pvpBlockTableData == null)
        {
            Debug.LogError("PvpEditorDetailBlockUI,Refresh,PvpBlockTableData Level:" + Data.Level + ",not found");
            return;
        }
        BlockTableData tableData = BlockTableData.GetTableDataByBlockID(pvpBlockTableData.BlockId);
        if (tableData == null)
        {
            Debug.LogError("PvpEditorDetailBlockUI,Refresh,BlockTableData Id:" + pvpBlockTableData.BlockId + ",not found.");
            return;
        }
        BlockImage.sprite = Util.SpriteHelper.GetMapSprite(tableData.SpriteName);
        BlockHpText.text = tableData.DigCost.ToString();
        // The maximum shown is the block table's row count; for example, level 3 with 10 rows
        // reads "3/10".
        BlockLevelText.text = string.Format("{0}/{1}", Data.Level, PvpBlockTableData.DataSource.Datas.Count);

        if (Data != null)
        {
            EPvpObjectLevelLimit levelLimit = Data.IsLevelLimit(EditorPanel.PvpEditorManager.PvpLevelTableData, EditorPanel.PvpEditorManager.PvpData.MainCastleLevel);
            // Any limit other than None, such as MaxLevel or LevelUp, disables the button.
            LevelUpButton.interactable = levelLimit == EPvpObjectLevelLimit.None;
        }
    }

    public void OnButtonBlockLevelUpClicked()
    {
        EditorPanel.RequestLevelUpObject(Data);
    }
}
