/*
 * Holds one player's PVP map state: the main castle, every placed or unplaced object, and the
 * extra role-place count. Lookups send main castle indexes to the separate MainCastleData field
 * and every other index to the object collection. Reset rebuilds the starting map, drawing serial
 * ids from the new MapData in creation order. MakeLootableInfo updates each container's finish
 * state at one given time before collecting what can be looted from the castle, the element
 * containers and the seed containers.
 */
using System;
using System.Collections.Generic;
using Item;
using Pvp;

//----------------------------------------------------------
// = Map =
//----------------------------------------------------------

//玩家所擁有PVP資訊
public class PlayerPvpData
{
    /// <summary>
    /// Marked NonSerialized, so serializers that honor the attribute leave it out; it has to be
    /// assigned separately after loading.
    /// </summary>
    [NonSerialized]
    public string PlayerId;
    public int ExtendRolePlaceCount; //擴充角色位置數量

    //所有介面資訊
    public PvpMapData MapData = new PvpMapData();

    public PvpObjectData GetExistObject(PvpObjectDataIndex inIndex)
    {
        // The main castle is not stored in AllObjects, so its index is answered from
        // MainCastleData.
        if (inIndex.Type == EPvpObjectType.MainCastle)
        {
            return MapData.MainCastleData;
        }
        else
        {
            return MapData.AllObjects.GetExistObject(inIndex);
        }
    }

    //檢查是否完成
    public bool CheckFinishedTime()
    {
        return MapData.CheckFinishedTime();
    }

    //計算可以撿到的東西
    public PvpLootableInfo MakeLootableInfo( DateTime inNow)
    {
        PvpLootableInfo info = new PvpLootableInfo();

        //防禦主堡
        info.MainCastleCurrency = MapData.MainCastleData.LootableCurrency(inNow, 1f);

        //元素容器
        List<PvpObjectData> elements = MapData.GetElementContainers();
        foreach (var container in elements)
        {
            // The status is updated at inNow before the loot is read, so both steps use the same
            // moment.
            container.CheckFinishedTime(inNow);
            // A rate of 1f is passed for every source, and each element container adds one entry
            // whatever amount it returns.
            info.ElementCurrencys.Add( container.LootableCurrency(inNow, 1f));
        }

        //種子容器
        List<PvpObjectData> seeds = MapData.GetSeedContainers();
        foreach (var container in seeds)
        {
            container.CheckFinishedTime(inNow);
            ItemData item = container.LootableItem(inNow, 1f);
            // Seed containers that return null are left out, so ItemDatas can be shorter than the
            // container list.
            if (item != null)
            {
                info.ItemDatas.Add(item);
            }
        }
        return info;
    }

    public PvpObjectData GetMainCastleObject()
    {
        return MapData.MainCastleData;
    }

    //取得主堡等級
    public int MainCastleLevel
    {
        get
        {
            // Reads through MapData.MainCastleData, so Reset or loaded data must have set the
            // castle first.
            return GetMainCastleObject().Level;
        }
    }

    //根據主堡等級取得主堡表格資料
    public PvpMainCastleTableData GetMainCastleTableData()
    {
        return PvpMainCastleTableData.GetTableData(MainCastleLevel);
    }

    //重置初始狀態
    public void Reset()
    {
        // Replacing MapData drops every existing object; ids from here on come from the new map's
        // GenerateNewId.
        MapData = new PvpMapData();
        ExtendRolePlaceCount = 5;

        //主堡
        MapData.MainCastleData = new PvpObjectData()
        {
            SerialId = MapData.GenerateNewId(),
            Type = EPvpObjectType.MainCastle,
            Level = 1,
        };

        //初始狀態為5個已放置方塊及5個未放置方塊
        for (int i = 0; i < 5; i++)
        {
            // Ten blocks in all: five at places (0, 0) to (0, 4) and five with the default place.
            AddNewObject(EPvpObjectType.Block, string.Empty, new PvpObjectPlace(0, i));
            AddNewObject(EPvpObjectType.Block, string.Empty, new PvpObjectPlace());
        }

        //依序建立元素容器
        int rowIndex = 0;
        // i runs from 1 to 5, so the element containers get ids "1" to "5" at places (1, 0) to (1,
        // 4); rowIndex always equals i - 1.
        for (int i = 1; i < 6; i++)
        {
            AddNewObject(EPvpObjectType.ElementContainer, i.ToString(), new PvpObjectPlace(1, rowIndex));
            ++rowIndex;
        }

        //初始建立種子容器
        AddNewObject(EPvpObjectType.SeedContainer, "0", new PvpObjectPlace(2, 0));
    }

    /// <summary>
    /// Every new object starts at level 1 with the next id from MapData and is appended to
    /// AllObjects, including ones with a default place. The returned instance is the one stored, so
    /// later edits to it show in the map.
    /// </summary>
    public PvpObjectData AddNewObject(EPvpObjectType inType, string inId, PvpObjectPlace inPlace)
    {
        PvpObjectData data = new PvpObjectData()
        {
            SerialId = MapData.GenerateNewId(),
            Type = inType,
            Id = inId,
            Level = 1,
            Place = inPlace,
        };
        MapData.AllObjects.Datas.Add(data);
        return data;
    }
}
