/*
 * Runs the client side of a PvP match. It checks whether the player may search for an opponent,
 * and it sends the search, start, end, shield-break and challenge-recharge requests to the server.
 * It also turns the defender's base from the search result into a stage layout.
 * RequestPvpSearchEnemy stores the result in MatchData, which GetPvpGameStartData later reads, so
 * a successful search has to come before building start data. Each request serializes a small
 * message and posts it by handler name through WWWManager; on success it writes the returned rank,
 * profile, currency, item or quest data into the player's account. TrySearchEnemy chains the
 * checks and then routes to the match panel.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Pvp;
using Player;
using Quest;

public class PvpMatchManager : SyreVik.Framework.GameFramework
{
    /// <summary>
    /// Both manager references are filled lazily by the PlayerManager and PvpEditorManager
    /// properties below.
    /// </summary>
    PlayerManager _playerManager;
    PvpEditorManager _pvpEditorManager;
    public PvpMatchData MatchData;

    /// <summary>
    /// Extra columns added left of the defender's area and right of the main-castle column;
    /// PvpDataTranslate builds MaxCols from them.
    /// </summary>
    public const int MapHeaderCols = 6;
    public const int MapTailCols = 2;

    public PlayerManager PlayerManager
    {
        get
        {
            // Looks the framework up on first access and caches it; later reads return the cached
            // instance.
            return _playerManager ?? (_playerManager = SyreVik.Framework.GameManager.GetFramework<PlayerManager>());
        }
    }

    public PvpEditorManager PvpEditorManager
    {
        get { return _pvpEditorManager ?? (_pvpEditorManager = SyreVik.Framework.GameManager.GetFramework<PvpEditorManager>()); }
    }

    public GameStartData GetPvpGameStartData()
    {
        // Translates MatchData, which a successful RequestPvpSearchEnemy fills, so a search has to
        // come first.
        GameStartData startData = GameStartData.CreatePvpData();
        startData.StageBlockData = new StageBlockData();

        PvpDataTranslate(ref startData.StageBlockData, MatchData);

        //pvp 轉出StageTable data
        startData.StageTableData.Underground = PvpBackgroundTableData.GetTableData("0").BgSpriteName;
        startData.StageTableData.Scrolling = true;
        startData.StageTableData.ScrollSpeed = -100f;
        startData.StageTableData.DigCostRate = 1f;
        startData.StageTableData.StageType = "Pvp";

        return startData;
    }

    public const string RockBlockId = "4";

    /// <summary>
    /// Lays out the defender's base as a grid stored column by column: the cell at column c, row r
    /// sits at index c * MaxRows + r and gets Locate "c-r". Steps run in order and later ones
    /// overwrite earlier ones on the same cell: base block "1" everywhere, then placed objects,
    /// then the castle column, then rock to its right. Example with a level table Col of 4: MaxCols
    /// = 6 + 4 + 1 + 2 = 13, giving 65 cells; objects start at index 30, the castle column is 10
    /// and the castle sits at index 52.
    /// </summary>
    void PvpDataTranslate(ref StageBlockData outStageBlockData, PvpMatchData inMatchData)
    {
        int level = inMatchData.DefenderInfo.Level;
        var pvpLevelTable = PvpLevelTableData.GetTableData(level);
        outStageBlockData.MaxCols = MapHeaderCols + pvpLevelTable.Col + 1 + MapTailCols; //開頭背包6格 中間主堡1格(中間幹道) 結尾2格
        outStageBlockData.MaxRows = 5; //總行數(直的)
        int count = outStageBlockData.MaxCols * outStageBlockData.MaxRows;

        List<BlockInfoData> blockInfoSection = new List<BlockInfoData>();
        outStageBlockData.AllBlockInfoData.Add("Pvp", blockInfoSection);
        outStageBlockData.NowSection = "Pvp";
        outStageBlockData.StageFirstSection = "Pvp";

        // 全部鋪泥土
        for (int index = 0; index < count; index++)
        {
            blockInfoSection.Add(new BlockInfoData()
            {
                BlockID = "1",
                Locate = string.Format("{0}-{1}", index / outStageBlockData.MaxRows, index % outStageBlockData.MaxRows),
            });
        }

        // 左側背包不鋪格
        int indexOffset = outStageBlockData.MaxRows * MapHeaderCols;
        // Objects for which IsPlaced(pvpLevelTable) is false are skipped and get no cell.
        foreach (var data in inMatchData.DefenderPvpData.MapData.AllObjects.Datas)
        {
            if (!data.IsPlaced(pvpLevelTable))
                continue;

            // The object's own map index is shifted by MaxRows * MapHeaderCols (30 with five
            // rows), so objects land after the header columns.
            int dataIndex = indexOffset + data.Place.ToMapIndex(outStageBlockData.MaxRows);
            BlockInfoData infoData = blockInfoSection[dataIndex];
            infoData.Category = data.BlockCategory;
            // Roles use their Id, blocks use GetBlockId() and every other type uses its serial id
            // as a string, so BlockID holds a different kind of id per object type.
            switch (data.Type)
            {
                case EPvpObjectType.Role:
                    infoData.BlockID = data.Id;
                    break;
                case EPvpObjectType.Block:
                    infoData.BlockID = data.GetBlockId();
                    break;
                default:
                    infoData.BlockID = data.SerialId.ToString();
                    break;
            }
        }

        // put main block
        var mainRow = (outStageBlockData.MaxRows / 2);
        // With five rows the middle row is 5 / 2 = 2. That row of column MapHeaderCols + Col holds
        // the castle, and the other four rows become rock, overwriting any object placed there.
        var mainIndex = MapHeaderCols + pvpLevelTable.Col;
        for (int row = 0; row < outStageBlockData.MaxRows; row++)
        {
            var index = mainIndex * outStageBlockData.MaxRows + row;
            var infoData = blockInfoSection[index];
            if (row == mainRow)
            {
                infoData.Category = inMatchData.DefenderPvpData.MapData.MainCastleData.BlockCategory;
                infoData.BlockID = inMatchData.DefenderPvpData.MapData.MainCastleData.SerialId.ToString();
            }
            else
            {
                infoData.Category = EBlockCategory.OBSTACLE;
                infoData.BlockID = RockBlockId;
            }
        }

        // 主堡右側鋪石頭
        int col = mainIndex + 1;
        // Every column after the castle column is filled with rock; with MaxCols 13 and castle
        // column 10 that is columns 11 and 12, indices 55 to 64.
        for (int index = col; index < outStageBlockData.MaxCols; index++)
        {
            for (int row = 0; row < outStageBlockData.MaxRows; row++)
            {
                var blockIndex = index * outStageBlockData.MaxRows + row;
                var infoData = blockInfoSection[blockIndex];
                infoData.Category = EBlockCategory.OBSTACLE;
                infoData.BlockID = RockBlockId;
            }
        }
    }

    #region request functions

    /// <summary>
    /// On success it keeps the returned match in MatchData for GetPvpGameStartData and applies the
    /// currency change before calling back. On a request error the callback receives false and
    /// null.
    /// </summary>
    public void RequestPvpSearchEnemy(Action<bool, ResponsePvpSearchEnemy> inCallback)
    {
        PlayerManager playerManager = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();
        RequestPvpSearchEnemy requestData = new RequestPvpSearchEnemy()
        {
            PlayerId = playerManager.PlayerInfo._id
        };

        var requestJsonObject = SyreVik.Util.JsonSerializer.s_JsonSerializer.SerializeToJson(requestData);

        Debug.Log("PvpMatchHandler.RequestPvpSearchEnemy");
        SyreVik.Framework.GameManager.GetFramework<WWWManager>().Request("PvpMatchHandler.RequestPvpSearchEnemy", requestJsonObject, (error, doc) =>
        {
            if (error != null)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }

            var response = SyreVik.Util.JsonSerializer.s_JsonSerializer.Deserialize<ResponsePvpSearchEnemy>(doc);
            MatchData = response.MatchData;

            playerManager.CurrencyUpdate(response.UpdateCurrency);

            inCallback(true, response);
        });
    }

    public void RequestPvpStartMatch(List<string> inAttackTeams, Action<bool, ResponsePvpStartMatch> inCallback)
    {
        PlayerManager playerManager = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();
        RequestPvpStartMatch requestData = new RequestPvpStartMatch()
        {
            PlayerId = playerManager.PlayerInfo._id,
            AttackTeamRoles = inAttackTeams
        };

        var requestJsonObject = SyreVik.Util.JsonSerializer.s_JsonSerializer.SerializeToJson(requestData);

        Debug.Log("PvpMatchHandler.ReqeustPvpStartMatch");
        SyreVik.Framework.GameManager.GetFramework<WWWManager>().Request("PvpMatchHandler.ReqeustPvpStartMatch", requestJsonObject, (error, doc) =>
        {
            if (error != null)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                    return;
                }
                return;
            }

            var response = SyreVik.Util.JsonSerializer.s_JsonSerializer.Deserialize<ResponsePvpStartMatch>(doc);

            playerManager.AccountData.PvpRankData.SetValue(response.RankData);
            playerManager.AccountData.PvpProfileData.SetValue(response.Profile);

            // Rank and profile are already copied into the account with SetValue; the tutorial
            // event and quest progress update run only after the callback returns.
            inCallback(true, response);

            SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialPvpMatchStart");
            SyreVik.Framework.GameManager.GetFramework<QuestManager>().UpdateQuestProgress(response.UpdateQuestProgress);
        });
    }

    public void RequestPvpEndMatch(PvpMatchResultData inResultData, Action<bool, ResponsePvpEndMatch> inCallback)
    {
        PlayerManager playerManager = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();
        RequestPvpEndMatch requestData = new RequestPvpEndMatch()
        {
            PlayerId = playerManager.PlayerInfo._id,
            ResultData = inResultData
        };

        var requestJsonObject = SyreVik.Util.JsonSerializer.s_JsonSerializer.SerializeToJson(requestData);

        Debug.Log("PvpMatchHandler.RequestPvpEndMatch");
        SyreVik.Framework.GameManager.GetFramework<WWWManager>().Request("PvpMatchHandler.RequestPvpEndMatch", requestJsonObject, (error, doc) =>
        {
            if (error != null)
            {
                if (inCallback != null)
                {
                    // On failure the callback still gets a response carrying the caller's own
                    // result data. Rank, currency and items stay unchanged.
                    inCallback(false, new ResponsePvpEndMatch() { ResultData = inResultData });
                    return;
                }
                return;
            }

            var response = SyreVik.Util.JsonSerializer.s_JsonSerializer.Deserialize<ResponsePvpEndMatch>(doc);
            // The attacker rank data from the result is assigned as the account's PvpRankData
            // object, whereas the other handlers copy into it with SetValue.
            PlayerManager.AccountData.PvpRankData = response.ResultData.AttackerRankData;

            playerManager.CurrencyUpdate(response.UpdateCurrency);
            SyreVik.Framework.GameManager.GetFramework<Item.ItemManager>().UpdateItemDatas(response.UpdateItemDatas);
            inCallback(true, response);
        });
    }

    public void RequestPvpShieldBreak(Action<bool, ResponsePvpShieldBreak> inCallback)
    {
        PlayerManager playerManager = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();
        var requestData = new RequestPvpShieldBreak()
        {
            PlayerId = playerManager.PlayerInfo._id
        };

        var requestJsonObject = SyreVik.Util.JsonSerializer.s_JsonSerializer.SerializeToJson(requestData);

        Debug.Log("PvpMatchHandler.RequestPvpShieldBreak");
        SyreVik.Framework.GameManager.GetFramework<WWWManager>().Request("PvpMatchHandler.RequestPvpShieldBreak", requestJsonObject, (error, doc) =>
        {
            if (error != null)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }

            var response = SyreVik.Util.JsonSerializer.s_JsonSerializer.Deserialize<ResponsePvpShieldBreak>(doc);
            playerManager.AccountData.PvpRankData.SetValue(response.RankData);

            // The callback is null-checked because CheckShieldProtect calls this with null.
            if (inCallback != null)
            {
                inCallback(true, response);
            }
        });
    }

    public void RequestPvpRechargeChallengeNum(Action<bool, ResponsePvpRechargeChallengeNum> inCallback)
    {
        PlayerManager playerManager = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();
        var requestData = new RequestPvpRechargeChallengeNum()
        {
            PlayerId = playerManager.PlayerInfo._id
        };

        var requestJsonObject = SyreVik.Util.JsonSerializer.s_JsonSerializer.SerializeToJson(requestData);

        Debug.Log("PvpMatchHandler.RequestPvpRechargeChallengeNum");
        SyreVik.Framework.GameManager.GetFramework<WWWManager>().Request("PvpMatchHandler.RequestPvpRechargeChallengeNum", requestJsonObject, (error, doc) =>
        {
            if (error != null)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }

            var response = SyreVik.Util.JsonSerializer.s_JsonSerializer.Deserialize<ResponsePvpRechargeChallengeNum>(doc);

            playerManager.AccountData.PvpProfileData.SetValue(response.Profile);
            playerManager.CurrencyUpdate(response.UpdateCurrency);

            // The callback is null-checked because CheckPvpChallengeNum calls this with null.
            if (inCallback != null)
            {
                inCallback(true, response);
            }
        });
    }

    #endregion

    #region checker

    /// <summary>
    /// Returns true only when the profile allows a challenge once CheckRecharge has run. Otherwise
    /// it returns false at once and, if a recharge row exists for RechargedTimes, asks the player
    /// to pay its cost. A confirmed, affordable recharge is sent with no callback, so the player
    /// has to start the search again after it succeeds.
    /// </summary>
    public bool CheckPvpChallengeNum()
    {
        PvpProfile pvpProfile = PlayerManager.AccountData.PvpProfileData;
        pvpProfile.CheckRecharge();

        if (pvpProfile.IsAllowChallenge)
            return true;

        PvpRechargeTableData rechargeTable = PvpRechargeTableData.GetTableData(pvpProfile.RechargedTimes);
        // No recharge row for the current RechargedTimes means no further recharge is offered;
        // only the run-out message is shown.
        if (rechargeTable == null)
        {
            SyreVik.UUI.MessageBox.ShowMessage(string.Empty, SyreVik.Localization.MilloLocalization.Localize("SHOP_BUY_RUN_OUT"));
            return false;
        }

        SyreVik.UUI.MessageBox mb = SyreVik.UUI.MessageBox.Cache.Generator();
        mb.ShowConfirmMessage(string.Empty, SyreVik.Localization.MilloLocalization.Localize("PVP_OUT_OF_CHALLENGE_NUM_CONFIRM"), rechargeTable.Cost, inConfirm =>
        {
            if (inConfirm == false)
                return;

            // Currency is checked when the player confirms, not when the dialog opens.
            if (PlayerManager.PlayerInfo.Currency < rechargeTable.Cost)
            {
                SyreVik.UUI.MessageBox.ShowMessage(string.Empty, SyreVik.Localization.MilloLocalization.Localize("SHOP_CURRENCY_NOT_ENOUGH"));
                return;
            }

            RequestPvpRechargeChallengeNum(null);
        });
        return false;
    }

    /// <summary>
    /// Returns true when no shield is active. Otherwise it asks whether to break the shield and
    /// returns false right away, so the search stops until the player retries.
    /// </summary>
    public bool CheckShieldProtect()
    {
        PvpRankData rankData = PlayerManager.AccountData.PvpRankData;
        if (rankData.IsShieldProtected == false)
            return true;

        SyreVik.UUI.MessageBox.ShowConfirmMessage(string.Empty, SyreVik.Localization.MilloLocalization.Localize("PVP_SHIELD_BREAK_CONFIRM"), inConfirm =>
        {
            if (inConfirm == false)
                return;

            RequestPvpShieldBreak(null);
        });
        return false;
    }

    #endregion

    /// <summary>
    /// During the tutorial none of the checks run. After it, the checks run in this order and the
    /// first failing one ends the search: challenge count, shield, main-castle table lookup, then
    /// search cost against the player's currency.
    /// </summary>
    public void TrySearchEnemy(SyreVik.UUI.BaseUiPanel inCallPanel)
    {
        // 教學流程中 不檢查search enemy條件
        bool isTutorialFinished = SyreVik.Framework.GameManager.GetFramework<PvpTutorialManager>().IsTutorialFinished;
        if (isTutorialFinished)
        {
            // 挑戰次數不足
            if (CheckPvpChallengeNum() == false)
                return;

            // 盾擊保護中
            if (CheckShieldProtect() == false)
                return;

            var mainCastlePvpTableData = PvpEditorManager.PvpData.GetMainCastleTableData();
            // A missing main-castle table row only logs an error and ends the search; SearchCost
            // is read after this check.
            if (mainCastlePvpTableData == null && isTutorialFinished == true)
            {
                Debug.LogError("MainCastleTableData not found.");
                return;
            }

            //尋找花費檢查
            var searchCost = mainCastlePvpTableData.SearchCost;
            if (PlayerManager.PlayerInfo.Currency < searchCost)
            {
                var message = string.Format(SyreVik.Localization.MilloLocalization.Localize("PVP_SEARCH_COST_NOT_ENOUGH"),
                    searchCost.ToLocalString());
                SyreVik.UUI.MessageBox.ShowMessage(string.Empty,
                    message);
                return;
            }
        }

        // begin search...goto PvpMatchPanel
        if (inCallPanel is PvpMainPanel)
        {
            // From PvpMainPanel the search opens PvpMatchPanel; from PvpMatchPanel it calls
            // SearchEnemy on that panel. Any other panel type gets nothing.
            SyreVik.UUI.CanvasControl.Instance.ShowPanel<PvpMatchPanel>(PvpMatchPanel.Name);
        }
        else if (inCallPanel is PvpMatchPanel)
        {
            ((PvpMatchPanel)inCallPanel).SearchEnemy();
        }
    }
}
