/*
 * Holds the local copy of the player's PvP map data and sends the map editor's server requests,
 * all through the private Request helper. Request serializes the request and calls the route
 * through WWWManager. On success it deserializes the answer and runs a per-request apply step
 * before the caller's callback. The apply steps write the answer back into shared state: PvpData,
 * the map objects through ApplyUpdateDatas, currency, rank data, item data and quest progress.
 * RequesstQueryPlayerPvpData replaces PvpData entirely, so it has to run before the map getters
 * and role counts match the server.
 */
using System;
using System.Collections.Generic;
using Player;
using Pvp;
using Quest;
using SyreVik.Framework;
using SyreVik.Util;
using UnityEngine;

// Keeps the player's PvP map and sends the map editor's requests ("PvpEditorHandler.*").
public class PvpEditorManager : GameFramework
{
    private PlayerManager _playerManager;

    /// <summary>
    /// Replaced wholesale by each query answer; the getters below read through this field on every
    /// call, so they see the latest assignment.
    /// </summary>
    public PlayerPvpData PvpData = new PlayerPvpData();

    public PlayerManager PlayerManager
    {
        // Looks the framework up only while the field is null; later reads reuse the cached
        // instance.
        get { return _playerManager ?? (_playerManager = GameManager.GetFramework<PlayerManager>()); }
    }

    public PvpMapData MapData
    {
        get { return PvpData.MapData; }
    }

    public PvpObjects PlacedObjects
    {
        get { return PvpData.MapData.AllObjects; }
    }

    // 依玩家等級的PVP表格
    public PvpLevelTableData PvpLevelTableData
    {
        // Looked up on every read from the player's current level, so a level change alters the
        // limits without any reset; see GetTableData for how the row is chosen.
        get { return PvpLevelTableData.GetTableData(PlayerManager.PlayerInfo.Level); }
    }

    public int RolePlacedCount
    {
        get { return PlacedObjects.GetPlacedRolesCount(PvpLevelTableData); }
    }

    public int RolePlaceAllowCount
    {
        // The allowance is the purchased place count kept in PvpData and updated by
        // RequestBuyObject, not the level table's RolePlaceMax.
        get { return PvpData.ExtendRolePlaceCount; }
    }

    public bool IsRolePlacedFull
    {
        // Full once the placed count reaches the allowance: with 3 allowed, 3 placed counts as
        // full, hence >= rather than >.
        get { return RolePlacedCount >= RolePlaceAllowCount; }
    }

    #region request functions

    public void RequesstQueryPlayerPvpData(Action<bool, ResponseQueryPlayerPvpData> inCallback)
    {
        var requestData = new RequestQueryPlayerPvpData()
        {
            PlayerId = PlayerManager.PlayerInfo._id
        };

        Request<ResponseQueryPlayerPvpData>("PvpEditorHandler.RequestQueryPlayerPvpData", requestData, response =>
        {
            // The whole object is swapped, so any reference to the old PvpData or its MapData held
            // elsewhere goes stale; the player id is then stamped from the request onto the new
            // object.
            PvpData = response.Data;
            PvpData.PlayerId = requestData.PlayerId;
            PlayerManager.AccountData.PvpRankData.SetValue(response.RankData);
            UpdateQuestProgress(response.UpdateQuestProgress);
        }, inCallback);
    }

    public void RequestPlaceObject(List<PvpObjectData> inObjects, Action<bool, ResponsePlaceObject> inCallback)
    {
        var requestData = new RequestPlaceObject()
        {
            PlayerId = PlayerManager.PlayerInfo._id,
            UpdateDatas = inObjects
        };

        Request<ResponsePlaceObject>("PvpEditorHandler.RequestPlaceObject", requestData, response =>
        {
            // Server copies are merged into the local map; afterwards response.UpdateDatas holds
            // the local instances, and that is what the caller's callback receives.
            ApplyUpdateDatas(response.UpdateDatas);
        }, inCallback);
    }

    public void RequestBuyObject(string inProductId, Action<bool, ResponseBuyObject> inCallback)
    {
        var requestData = new RequestBuyObject()
        {
            PlayerId = PlayerManager.PlayerInfo._id,
            PvpProductId = inProductId
        };

        Request<ResponseBuyObject>("PvpEditorHandler.RequestBuyObject", requestData, response =>
        {
            // Set from every successful purchase answer, before any new object is applied.
            PvpData.ExtendRolePlaceCount = response.RolePalceCount;
            // An absent object, or one of type None, leaves the map untouched.
            if (response.NewObject != null && response.NewObject.Type != EPvpObjectType.None)
            {
                List<PvpObjectData> newObjects = new List<PvpObjectData>() { response.NewObject };
                ApplyUpdateDatas(newObjects);
                // ApplyUpdateDatas may swap the list entry for the existing local object; copying
                // it back hands that local instance to the callback.
                response.NewObject = newObjects[0];
            }
            PlayerManager.CurrencyUpdate(response.UpdateCurrency);
            PlayerManager.AccountData.PvpRankData.SetValue(response.RankData);
            UpdateQuestProgress(response.UpdateQuestProgress);
        }, inCallback);
    }

    public void RequestLevelUpObject(PvpObjectData inObject, Action<bool, ResponseLevelUpObject> inCallback)
    {
        var requestData = new RequestLevelUpObject()
        {
            PlayerId = PlayerManager.PlayerInfo._id,
            ObjectIndex = inObject.Index
        };

        Request<ResponseLevelUpObject>("PvpEditorHandler.RequestLevelUpObject", requestData, response =>
        {
            ApplyUpdateDatas(response.UpdateDatas);
            PlayerManager.CurrencyUpdate(response.UpdateCurrency);
            UpdateQuestProgress(response.UpdateQuestProgress);
        }, inCallback);
    }

    public void RequestFinishNowObject(PvpObjectData inObject, Action<bool, ResponseFinishNowObject> inCallback)
    {
        var requestData = new RequestFinishNowObject()
        {
            PlayerId = PlayerManager.PlayerInfo._id,
            ObjectIndex = inObject.Index
        };

        Request<ResponseFinishNowObject>("PvpEditorHandler.RequestFinishNowObject", requestData, response =>
        {
            ApplyUpdateDatas(response.UpdateDatas);
            PlayerManager.CurrencyUpdate(response.UpdateCurrency);
            UpdateQuestProgress(response.UpdateQuestProgress);
        }, inCallback);
    }

    public void RequestSeedObject(PvpObjectData inObject, PvpSeedTableData inSeedTableData, Action<bool, ResponseSeedObject> inCallback)
    {
        var requestData = new RequestSeedObject()
        {
            PlayerId = PlayerManager.PlayerInfo._id,
            ObjectIndex = inObject.Index,
            SeedId = inSeedTableData.Id
        };

        Request<ResponseSeedObject>("PvpEditorHandler.RequestSeedObject", requestData, response =>
        {
            ApplyUpdateDatas(response.UpdateDatas);
            GameManager.GetFramework<Item.ItemManager>().UpdateItemDatas(response.UpdateItemDatas);
        }, inCallback);
    }

    // inObject 為 null 時收成全部可收成的容器
    public void RequestCollectObject(PvpObjectData inObject, Action<bool, ResponseCollectObject> inCallback)
    {
        var requestData = new RequestCollectObject()
        {
            PlayerId = PlayerManager.PlayerInfo._id
        };

        // With an object given, only its index is sent, whatever its status.
        if (inObject != null)
        {
            requestData.ObjectIndexs.Add(inObject.Index);
        }
        else
        {
            // Runs before the status filter, so the loop reads statuses after this refresh; if no
            // container is waiting, the request still goes out with an empty index list.
            PvpData.CheckFinishedTime();
            foreach (var data in MapData.GetAllContainers())
            {
                if (data.Status == EPvpObjectStatus.WaitForHarvest)
                {
                    requestData.ObjectIndexs.Add(data.Index);
                }
            }
        }

        Request<ResponseCollectObject>("PvpEditorHandler.RequestCollectObject", requestData, response =>
        {
            ApplyUpdateDatas(response.UpdateDatas);
            PlayerManager.CurrencyUpdate(response.UpdateCurrency);
            GameManager.GetFramework<Item.ItemManager>().UpdateItemDatas(response.UpdateItemDatas);
            UpdateQuestProgress(response.UpdateQuestProgress);
        }, inCallback);
    }

    /// <summary>
    /// Shared path of every request. On error the message is logged, inApply is skipped so local
    /// state stays unchanged, and the caller gets (false, default). On success inApply runs before
    /// inCallback, so callers read updated state inside their callback. A null inCallback is
    /// allowed.
    /// </summary>
    private void Request<TResponse>(string inRoute, object inRequest, Action<TResponse> inApply, Action<bool, TResponse> inCallback)
    {
        var requestJsonObject = JsonSerializer.s_JsonSerializer.SerializeToJson(inRequest);

        Debug.Log(inRoute);
        GameManager.GetFramework<WWWManager>().Request(inRoute, requestJsonObject, (error, doc) =>
        {
            if (error != null)
            {
                Debug.Log(error.Message);
                if (inCallback != null)
                {
                    inCallback(false, default(TResponse));
                }
                return;
            }

            var response = JsonSerializer.s_JsonSerializer.Deserialize<TResponse>(doc);
            inApply(response);

            if (inCallback != null)
            {
                inCallback(true, response);
            }
        });
    }

    #endregion

    // 將伺服器回傳的物件寫入本地地圖, 並把清單換成本地物件
    private void ApplyUpdateDatas(List<PvpObjectData> inDatas)
    {
        for (int i = 0; i < inDatas.Count; i++)
        {
            PvpObjectData data = inDatas[i];
            // Roles are matched by Id through GetOrCreateRoleData, other objects by Index through
            // GetExistObject.
            PvpObjectData local = data.Type == EPvpObjectType.Role
                ? PlacedObjects.GetOrCreateRoleData(data.Id)
                : PvpData.GetExistObject(data.Index);

            // With no local match, the server object itself joins the placed objects and its list
            // entry stays as is; otherwise the local object takes the server values and replaces
            // the entry, so the map keeps its own instances.
            if (local == null)
            {
                PlacedObjects.Datas.Add(data);
                continue;
            }

            local.SetValue(data);
            inDatas[i] = local;
        }
    }

    private void UpdateQuestProgress(List<QuestProgress> inProgress)
    {
        // Answers without quest progress leave quests alone.
        if (inProgress != null)
        {
            GameManager.GetFramework<QuestManager>().UpdateQuestProgress(inProgress);
        }
    }

    #region notification

    // 升級或生產完成時的本機通知 (no notification service here: the schedule is logged)
    public void SendNotification(PvpObjectData inObject, EPvpObjectStatus inStatus)
    {
        // Logs only when the object is currently in the given status; a mismatch returns silently.
        if (inObject.Status != inStatus)
        {
            return;
        }

        Debug.Log("PvpEditorManager notification " + inObject.Index + " " + inStatus + " at " + inObject.FinishedTime);
    }

    public void CancelNotification(PvpObjectData inObject)
    {
        Debug.Log("PvpEditorManager notification " + inObject.Index + " cancelled");
    }

    #endregion
}
