/*
 * Holds one stage result: stage and player IDs, localized names, currency, items and team, with
 * the outcome and entry stored as ints behind enum properties. StageData lazily loads the stage
 * table row, and CostEnergy and Exp derive their values from that row and the outcome.
 */
using System.Collections.Generic;
using Item;
using System;
using Stage;

namespace Game {
public class GameResultData {
    // 失敗消耗能量
    public const float FailedEnergyCostRate = 1f / 6;
    // 能量/經驗值 轉換
    public const float EnergyExpConvertRate = 1f;

    public string PlayerId;

    public string StageId;

    #region Currency

    [NonSerialized]
    private Stage.StageTableData _stageTableData = null;
    public Stage.StageTableData StageData {
        get {
            // The cached row is reused only while its ID still equals StageId, so changing StageId
            // makes the next read load the new row; a lookup that finds nothing stays null and is
            // retried on each read.
            if (_stageTableData != null && _stageTableData.ID == Convert.ToInt32(StageId)) return _stageTableData;

            _stageTableData = Stage.StageTableData.GetTableData(StageId);
            return _stageTableData;
        }
    }

    public string LocalStageName = string.Empty;

    public string LocalChapterName = string.Empty;

    public Currency Currency;

    /// <summary>
    /// Quit and Finish cost the row's FinishEnergy; Dead, any other state and a missing row cost
    /// nothing.
    /// </summary>
    public int CostEnergy {
        get {
            if (StageData == null) return 0;
            switch (ResultState) {
                case EResultState.Quit:
                case EResultState.Finish:
                    return StageData.FinishEnergy;
                case EResultState.Dead:
                    return 0;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Exp is the row's Energy times EnergyExpConvertRate, floored: Energy 12 at rate 1 gives 12.
    /// Dead, other states and a missing row give 0.
    /// </summary>
    public int Exp {
        get {
            if (StageData == null) return 0;
            switch (ResultState) {
                case EResultState.Dead:
                    return 0;
                case EResultState.Quit:
                case EResultState.Finish:
                    return (int) Math.Floor(StageData.Energy * EnergyExpConvertRate);
                default:
                    return 0;
            }
        }
    }

    #endregion

    public List<ItemData> Items = new List<ItemData>();

    public List<string> TeamRoleList = new List<string>();

    public int ResultId;

    public int GameEntryId;

    /// <summary>
    /// The property only casts, so any int stored in ResultId round-trips, even one with no enum
    /// member.
    /// </summary>
    public EResultState ResultState {
        get {
            return (EResultState) ResultId;
        }
        set {
            ResultId = (int) value;
        }
    }

    public EGameEntry Entry
    {
        get
        {
            return (EGameEntry)GameEntryId;
        }
        set
        {
            GameEntryId = (int)value;
        }
    }

    public EGameStartType StartType;

    public override string ToString() {
        string aString = "GameResultData:\nPlayerId:" + PlayerId
        + "\nStageId:" + StageId
        + "\nCurrency:" + Currency
        + "\nReuslt:" + ResultState;
        // Appends one line per item with its localized name, ID and count.
        foreach (var aItem in Items) {
            aString += "\nItem[" + aItem.ItemTableData.LocalName + "][" + aItem.Id  + "][" + aItem.Count + "]";
        }
        return aString;
    }
}

}
