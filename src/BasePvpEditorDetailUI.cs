/*
 * Shows the detail panel for the object in one selected map slot, along with a line of text saying
 * why it can or cannot be raised a level. Each subclass sets Type. Refresh(slot) hides the panel
 * unless the slot's object has that type. Otherwise it stores the slot and its data, fills the
 * level-limit text from the editor manager's level table and main castle level, then calls the
 * virtual Refresh so the subclass draws its own fields. Data is only set by Refresh(slot), so that
 * call has to come before the parameterless Refresh.
 */
using System;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;
using Pvp;
using UnityEngine;
using UnityEngine.UI;

public abstract class BasePvpEditorDetailUI : MonoBehaviour
{
    public PvpEditorPanel EditorPanel;
    public PvpObjectData Data;
    public PvpMapSlotUI Slot;
    //實際的type
    public EPvpObjectType Type;

    /// <summary>
    /// Optional: when it is not assigned, the whole level-limit step is skipped.
    /// </summary>
    public Text LevelLimitText;

    public void Refresh(PvpMapSlotUI inSlot)
    {
        // A null slot, a slot without data, or data of another type all hide the panel and leave
        // the previous Slot and Data in place.
        if (inSlot == null || inSlot.Data == null || Type != inSlot.Data.Type)
        {
            gameObject.SetActive(false); //不是對應的type就隱藏
            return;
        }
        gameObject.SetActive(true); //否則重新顯示自己

        Slot = inSlot;
        Data = Slot.Data;

        RefreshLevelLimit(EditorPanel.PvpEditorManager.PvpLevelTableData, EditorPanel.PvpEditorManager.PvpData.MainCastleLevel);
        // In the base class this computes the limit text a second time; subclasses add their own
        // fields on top.
        Refresh();
    }

    private void RefreshLevelLimit(PvpLevelTableData inLevelData, int inMainCastleLevel)
    {
        if (LevelLimitText == null)
        {
            return;
        }
        EPvpObjectLevelLimit levelLimit = Data.IsLevelLimit(inLevelData, inMainCastleLevel);
        string text = string.Empty;
        // The text is shown by default and only the None case hides it, so WaitForHarvest stays
        // visible with an empty string.
        LevelLimitText.gameObject.SetActive(true);
        switch (levelLimit)
        {
            case EPvpObjectLevelLimit.None:
                LevelLimitText.gameObject.SetActive(false);
                break;
            case EPvpObjectLevelLimit.NeedMainCastleLevel:
                // The placeholder receives the main castle level that first allows a higher level
                // for this object, or 0 when no table row does.
                text = string.Format(MilloLocalization.Localize("PVP_MAINCASTLE_LEVLE_REQUIRE"), FindNextAllowMainCastleLevel(Data));
                break;
            case EPvpObjectLevelLimit.NeedPlayerLevel:
                text = string.Format(MilloLocalization.Localize("PVP_PLAYER_LEVEL_REQUIRE"), FindNextAllowPlayerLevel(Data));
                break;
            case EPvpObjectLevelLimit.MaxLevel:
                text = MilloLocalization.Localize("PVP_MAX_LEVEL");
                break;
            case EPvpObjectLevelLimit.LevelUp:
                text = MilloLocalization.Localize("PVP_LEVEL_UP");
                break;
            case EPvpObjectLevelLimit.InProduction:
                text = MilloLocalization.Localize("PVP_IN_PRODUCTION");
                break;
            case EPvpObjectLevelLimit.WaitForHarvest:
                text = string.Empty;
                break;
        }
        LevelLimitText.text = text;
    }

    /// <summary>
    /// Returns the Level of the first main castle row, in list order, whose cap for this object
    /// kind is above the object's level. For example, a block at level 3 matches the first row with
    /// MaxBlockLevel of 4 or more. Other types, or no match, give 0.
    /// </summary>
    private int FindNextAllowMainCastleLevel(PvpObjectData inData)
    {
        switch (inData.Type)
        {
            case EPvpObjectType.Block:
                PvpMainCastleTableData tableData = PvpMainCastleTableData.DataSource.Datas.Find(x => x.MaxBlockLevel > inData.Level);
                return tableData == null ? 0 : tableData.Level;
            case EPvpObjectType.ElementContainer:
            case EPvpObjectType.SeedContainer:
                tableData = PvpMainCastleTableData.DataSource.Datas.Find(x => x.MaxContainerLevel > inData.Level);
                return tableData == null ? 0 : tableData.Level;
        }
        return 0;
    }

    /// <summary>
    /// Only the main castle is gated by player level. The first level-table row whose
    /// MainCastleLevelMax exceeds the castle level gives the required player level, with 0 for
    /// other types or when no row matches.
    /// </summary>
    private int FindNextAllowPlayerLevel(PvpObjectData inData)
    {
        if (inData.Type != EPvpObjectType.MainCastle)
        {
            return 0;
        }
        PvpLevelTableData tableData = PvpLevelTableData.DataSource.Datas.Find(x => x.MainCastleLevelMax > inData.Level);
        return tableData == null ? 0 : tableData.Level;
    }

    /// <summary>
    /// An override that skips base.Refresh leaves the limit text as Refresh(slot) last set it.
    /// </summary>
    public virtual void Refresh()
    {
        RefreshLevelLimit(EditorPanel.PvpEditorManager.PvpLevelTableData, EditorPanel.PvpEditorManager.PvpData.MainCastleLevel);
    }

    public void CheckLevelUp()
    {
        if (Data.IsWaitForLevelUp)
        {
        }
    }
}
