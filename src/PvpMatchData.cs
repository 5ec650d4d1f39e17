/*
 * Data for one PvP match: the defender's profile, base layout, rank and roles, the attacker's
 * team, and what can be looted. PvpLootableInfo sums castle and element-container currency.
 * PurgeUnPlacedObject trims the defender's map to objects placed for the defender's level, then
 * drops roles that no longer have a placed object.
 */
using System;
using System.Collections.Generic;
using Player;
using Pvp;
using Role;

public class PvpLootableInfo
{
    public Currency MainCastleCurrency;
    public List<Currency> ElementCurrencys = new List<Currency>();
    public List<Item.ItemData> ItemDatas = new List<Item.ItemData>();

    /// <summary>
    /// Adds the castle's currency and every element container's currency using Currency's +
    /// operator.
    /// </summary>
    public Currency AllLootableCurrency
    {
        get
        {
            Currency rst = MainCastleCurrency;
            foreach (var currency in ElementCurrencys)
            {
                rst += currency;
            }

            return rst;
        }
    }
}

public class PvpMatchData
{
    [NonSerialized]
    public string PlayerId;
    public int StateId;
    public bool DummuyDefender;
    
    public PlayerInfo DefenderInfo;
    public PlayerPvpData DefenderPvpData;
    public PvpRankData DefenderRankData;
    public List<RoleInfo> DefenderRoles = new List<RoleInfo>();

    public PlayerInfo AttackerInfo;
    public List<RoleInfo> AttackTeamInfo = new List<RoleInfo>();
    public PvpLootableInfo LootableInfo;

    /// <summary>
    /// StateId is the stored int; State casts it to and from EMatchDataState.
    /// </summary>
    public EMatchDataState State
    {
        get { return (EMatchDataState)StateId; }
        set { StateId = (int) value; }
    }

    public RoleInfo GetRole(string inRoleId)
    {
        if (DefenderRoles == null || DefenderRoles.Count == 0)
            return null;

        // Roles are matched by their Type string against the given id. The method returns null
        // when none match or the list is empty.
        return DefenderRoles.Find(x => x.Type == inRoleId);
    }

    public PvpObjectData GetDataBySerialId(string inSerialId)
    {
        // int.Parse throws on an id that is not numeric.
        var serialId = int.Parse(inSerialId);
        return DefenderPvpData.MapData.AllObjects.QueryBySerialId(serialId);
    }

    public PvpLevelTableData GetLevelData()
    {
        return PvpLevelTableData.GetTableData(DefenderInfo.Level);
    }

    public void PurgeUnPlacedObject()
    {
        var levelData = GetLevelData();

        DefenderPvpData.MapData.AllObjects.PurgeUnPlacedObject(levelData);

        var placedRoles = DefenderPvpData.MapData.AllObjects.GetPlacedRoles(levelData);

        // Keeps only roles whose Type equals the Id of some placed role object, so the role list
        // stays in step with the map.
        DefenderRoles.RemoveAll(role => !placedRoles.Exists(placed => placed.Id == role.Type));
    }
}
