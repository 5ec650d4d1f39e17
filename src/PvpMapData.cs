/*
 * Map contents of one player's PvP base: the main castle, the other objects, and a counter for new
 * object ids. It hands out filtered object lists for loot rules. Currency comes from element
 * containers plus the castle, and items come from seed containers.
 */
using System.Collections.Generic;
using Item;
using SyreVik;
using Player;
using Pvp;

public class PvpMapData
{
    public PvpObjectData MainCastleData;
    public PvpObjects AllObjects = new PvpObjects();

    public int LastId;

    public List<PvpObjectData> GetSeedContainers()
    {
        return AllObjects.GetSeedContainers();
    }

    public List<PvpObjectData> GetElementContainers()
    {
        return AllObjects.GetElementContianers();
    }

    public List<PvpObjectData> GetAllContainers()
    {
        return AllObjects.GetAllContainers();
    }

    public List<PvpObjectData> GetLootCurrencyDatas()
    {
        var rst = AllObjects.GetElementContianers();
        // The castle is appended to the list returned by the element-container query.
        rst.Add(MainCastleData);
        return rst;
    }

    public List<PvpObjectData> GetLootItemDatas()
    {
        return GetSeedContainers();
    }

    public bool CheckFinishedTime()
    {
        var localTime = DateTimeHelper.GetLocalTime();
        var rst = false;
        // |= runs both checks even when the first returns true. The result is true if either check
        // returns true.
        rst |= MainCastleData.CheckFinishedTime(localTime);
        rst |= AllObjects.CheckFinishedTime(localTime);

        return rst;
    }

    public int GenerateNewId()
    {
        // Pre-increment: with LastId 5, the method returns 6 and LastId becomes 6.
        return ++LastId;
    }
}
