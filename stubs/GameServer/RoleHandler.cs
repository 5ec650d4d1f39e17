// Part of the game-server stand-in: the "RoleHandler.*" routes (level, skill level, rank and rarity of a hero, the summon from soulstones, the debug summon of all) and "ItemHandler.EquipItem".
using System.Collections.Generic;
using Item;
using Player;
using Quest;
using Role;
using SimpleJson;
using Skill;
using SyreVik.Network;
using SyreVik.Util;

namespace GameServer
{
    /// <summary>
    /// Registers route handlers that change a hero of an in-memory account (skill level, rank,
    /// rarity, level, equipment) or add new heroes. Each handler finds the account and hero, checks
    /// the game tables and the held items or currency, and throws a ServerError with a message key
    /// at the first failed check, before anything is spent. On success it spends the cost, changes
    /// the hero, counts quest events through QuestHandler.CountEvent (Count counts one event by
    /// hero type plus a value event), and returns the changed data. TestSummonAllRoles gives every
    /// hero not yet owned, with no cost and no quest counting.
    /// </summary>
    public class RoleHandler
    {
        private readonly Server _server;

        public RoleHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["RoleHandler.SkillLevelup"] = SkillLevelup;
            inServer.Routes["RoleHandler.RoleRankUp"] = RoleRankUp;
            inServer.Routes["RoleHandler.RoleRarityUp"] = RoleRarityUp;
            inServer.Routes["RoleHandler.RoleLevelUp"] = RoleLevelUp;
            inServer.Routes["RoleHandler.SummonRole"] = SummonRole;
            inServer.Routes["RoleHandler.TestSummonAllRoles"] = TestSummonAllRoles;
            inServer.Routes["ItemHandler.EquipItem"] = EquipItem;
        }

        /// <summary>
        /// Raises one skill of a hero by a level: the next level must be in SkillLevelTableData and not above the hero's level;
        /// the cost is the LevelUpCost of the level the skill has.
        /// </summary>
        private JsonObject SkillLevelup(JsonObject inJson)
        {
            RequestSkillLevelUp request = JsonSerializer.s_JsonSerializer.Deserialize<RequestSkillLevelUp>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            RoleInfo role = GetRole(account, request.RoleType);
            SkillInfo skill = role.SkillList.Find(x => x.ID == request.SkillId);
            if (skill == null)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "SKILL_NOT_EXISTS");
            }

            Dictionary<string, SkillLevelTableData> levels = _server.Tables.Get<SkillLevelTableData>("SkillLevelTableData", SkillLevelTableData.GetKey).DataMaps;
            SkillLevelTableData current = levels[SkillLevelTableData.GetKey(skill.ID, skill.Level)];
            if (!levels.ContainsKey(SkillLevelTableData.GetKey(skill.ID, skill.Level + 1)))
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "SKILL_LEVEL_MAX");
            }
            if (skill.Level + 1 > role.Level)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "NOT_ENOUGH_LEVEL");
            }
            Spend(account.Player, current.LevelUpCost);
            skill.Level++;

            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseSkillLevelUp
            {
                ModifiedLevel = skill.Level,
                RoleType = role.Type,
                SkillId = skill.ID,
                UpdateCurrency = account.Player.Currency,
                UpdateQuestProgress = Count(account, role, EQuestEvent.HeroSkillLevelUp, EQuestEvent.HeroSkillLevel, skill.Level),
            });
        }

        /// <summary>
        /// Raises a hero's rank when all its equipment slots are filled; the equipment goes into the new rank.
        /// </summary>
        private JsonObject RoleRankUp(JsonObject inJson)
        {
            RequestRoleRankUp request = JsonSerializer.s_JsonSerializer.Deserialize<RequestRoleRankUp>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            RoleInfo role = GetRole(account, request.RoleType);
            if (role.Rank >= RoleRankTableData.RANK_MAX)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "ROLE_RANK_MAX");
            }
            for (int slot = 0; slot < RoleInfo.MaxRoleEquipItmes; slot++)
            {
                if (role.Equippeds.Find(x => x.SlotId == slot) == null)
                {
                    throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "ROLE_RANK_UP_NEED_EQUIPMENT");
                }
            }
            role.Rank++;
            role.Equippeds.Clear();

            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseRoleRankUp { Role = role, UpdateQuestProgress = Count(account, role, EQuestEvent.HeroRankUp, EQuestEvent.HeroRank, role.Rank) });
        }

        /// <summary>
        /// Raises a hero's rarity by a star, spending the fragments RoleRarityTableData asks for the next rarity of its element.
        /// </summary>
        private JsonObject RoleRarityUp(JsonObject inJson)
        {
            RequestRoleRarityUp request = JsonSerializer.s_JsonSerializer.Deserialize<RequestRoleRarityUp>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            RoleInfo role = GetRole(account, request.RoleType);
            if (role.Rarity >= RoleRarityTableData.RARITY_MAX)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "ROLE_RARITY_UP_MAX");
            }
            RoleTableData roleTable = _server.Tables.Get<RoleTableData>("RoleTableData", RoleTableData.GetKey).DataMaps[role.Type];
            RoleRarityTableData rarity = _server.Tables.Get<RoleRarityTableData>("RoleRarityTableData", RoleRarityTableData.GetKey)
                .DataMaps[(role.Rarity + 1) + "_" + roleTable.Element];
            ItemData fragment = account.Data.ItemDatas.Find(x => x.Id == roleTable.FragmentId);
            if (fragment == null || fragment.Count < rarity.UpgradeRequire)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "NOT_ENOUGH_MATERIAL");
            }
            fragment.Count -= rarity.UpgradeRequire;
            role.Rarity++;

            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseRoleRarityUp
            {
                UpdateRole = role,
                UpdateItemDatas = new List<ItemData> { fragment },
                UpdateCurrency = account.Player.Currency,
                UpdateQuestProgress = Count(account, role, EQuestEvent.HeroRarityUp, EQuestEvent.HeroRarity, role.Rarity),
            });
        }

        /// <summary>
        /// Raises a hero by a level when its exp reaches the ExpToNextLevel of its RoleLevelTableData row and a row of the next
        /// level exists; that exp is spent.
        /// </summary>
        private JsonObject RoleLevelUp(JsonObject inJson)
        {
            RequestRoleLevelUp request = JsonSerializer.s_JsonSerializer.Deserialize<RequestRoleLevelUp>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            RoleInfo role = GetRole(account, request.RoleType);
            Dictionary<string, RoleLevelTableData> levels = _server.Tables.Get<RoleLevelTableData>("RoleLevelTableData", RoleLevelTableData.GetKey).DataMaps;
            if (!levels.ContainsKey(RoleLevelTableData.GetKey(role.Type, role.Level + 1)))
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "ROLE_LEVEL_MAX");
            }
            int expToNextLevel = levels[RoleLevelTableData.GetKey(role.Type, role.Level)].ExpToNextLevel;
            if (role.Exp < expToNextLevel)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "NOT_ENOUGH_EXP");
            }
            role.Exp -= expToNextLevel;
            role.Level++;

            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseRoleLevelUp
            {
                ModifiedRole = role,
                UpdateCurrency = account.Player.Currency,
                UpdateQuestProgress = Count(account, role, EQuestEvent.HeroLevelUp, EQuestEvent.HeroLevel, role.Level),
            });
        }

        /// <summary>
        /// Gives a hero not yet owned for the ComposeNum of its soulstone item (RoleTableData.FragmentId) in ItemTableData.
        /// </summary>
        private JsonObject SummonRole(JsonObject inJson)
        {
            RequestSummonRole request = JsonSerializer.s_JsonSerializer.Deserialize<RequestSummonRole>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            RoleTableData roleTable;
            _server.Tables.Get<RoleTableData>("RoleTableData", RoleTableData.GetKey).DataMaps.TryGetValue(request.RoleType, out roleTable);
            if (roleTable == null || account.Data.Roles.Exists(x => x.Type == request.RoleType))
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "ROLE_SUMMON_NOT_ALLOWED");
            }
            int require = _server.Tables.Get<ItemTableData>("ItemTableData", ItemTableData.GetKey).DataMaps[roleTable.FragmentId].ComposeNum;
            ItemData fragment = account.Data.ItemDatas.Find(x => x.Id == roleTable.FragmentId);
            if (fragment == null || fragment.Count < require)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "NOT_ENOUGH_MATERIAL");
            }
            fragment.Count -= require;
            RoleInfo role = Account.NewRole(_server.Tables, request.RoleType);
            account.Data.Roles.Add(role);
            ResponseSummonRole response = new ResponseSummonRole
            {
                ModifiedRole = role,
                ModifiedItemDatas = new List<ItemData> { fragment },
                UpdateCurrency = account.Player.Currency,
                UpdateQuestProgress = QuestHandler.CountEvent(_server.Tables, account, EQuestEvent.HeroGetNew, role.Type, 1),
            };
            response.UpdateQuestProgress.AddRange(QuestHandler.CountEvent(_server.Tables, account, EQuestEvent.HeroCount, string.Empty, account.Data.Roles.Count));
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        /// <summary>
        /// Puts one held item into an empty slot of a hero: the item must be the one RoleEquipTableData names for that slot at
        /// the hero's rank, and the hero must have its required level. One item is spent.
        /// </summary>
        private JsonObject EquipItem(JsonObject inJson)
        {
            RequestEquipItem request = JsonSerializer.s_JsonSerializer.Deserialize<RequestEquipItem>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            RoleInfo role = GetRole(account, request.RoleType);
            RoleEquipTableData equipTable;
            _server.Tables.Get<RoleEquipTableData>("RoleEquipTableData", RoleEquipTableData.GetKey).DataMaps
                .TryGetValue(RoleEquipTableData.GetKey(role.Type, role.Rank), out equipTable);
            string[] slotItems = equipTable == null ? new string[0] : equipTable.ItemIds.Split(';');
            if (request.SlotId < 0 || request.SlotId >= slotItems.Length || slotItems[request.SlotId] != request.ItemId
                || role.Equippeds.Exists(x => x.SlotId == request.SlotId))
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "EQUIP_SLOT_INVALID");
            }
            ItemData item = account.Data.ItemDatas.Find(x => x.Id == request.ItemId);
            if (item == null || item.Count <= 0)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "NOT_ENOUGH_MATERIAL");
            }
            ItemTableData itemTable = _server.Tables.Get<ItemTableData>("ItemTableData", ItemTableData.GetKey).DataMaps[request.ItemId];
            if (role.Level < itemTable.RequestLv)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "NOT_ENOUGH_LEVEL");
            }
            item.Count--;
            role.Equippeds.Add(new ItemEquipped { ItemId = request.ItemId, SlotId = request.SlotId });

            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseEquipItem
            {
                RoleType = role.Type,
                ItemId = item.Id,
                ItemCount = item.Count,
                SlotId = request.SlotId,
                UpdateQuestProgress = QuestHandler.CountEvent(_server.Tables, account, EQuestEvent.HeroEquip, role.Type, 1),
            });
        }

        // Debug: gives every role of RoleTableData not yet owned; answers the roles given.
        private JsonObject TestSummonAllRoles(JsonObject inJson)
        {
            RequestTestSummonAllRoles request = JsonSerializer.s_JsonSerializer.Deserialize<RequestTestSummonAllRoles>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            ResponseTestSummonAllRoles response = new ResponseTestSummonAllRoles();
            foreach (RoleTableData roleTable in _server.Tables.Get<RoleTableData>("RoleTableData", RoleTableData.GetKey).Datas)
            {
                if (!account.Data.Roles.Exists(x => x.Type == roleTable.Type))
                {
                    RoleInfo role = Account.NewRole(_server.Tables, roleTable.Type);
                    account.Data.Roles.Add(role);
                    response.RoleInfos.Add(role);
                }
            }
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        // One more of a hero's counted event (by the hero's type) and the new value of its updated one.
        private List<QuestProgress> Count(Account inAccount, RoleInfo inRole, EQuestEvent inCounted, EQuestEvent inUpdated, int inValue)
        {
            List<QuestProgress> changed = QuestHandler.CountEvent(_server.Tables, inAccount, inCounted, inRole.Type, 1);
            changed.AddRange(QuestHandler.CountEvent(_server.Tables, inAccount, inUpdated, inRole.Type, inValue));
            return changed;
        }

        private static RoleInfo GetRole(Account inAccount, string inRoleType)
        {
            RoleInfo role = inAccount.Data.Roles.Find(x => x.Type == inRoleType);
            if (role == null)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "ROLE_NOT_EXISTS");
            }
            return role;
        }

        private static void Spend(PlayerInfo inPlayer, Currency inCost)
        {
            if (inPlayer.Currency < inCost)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_CHARACTER_FAILED, "NO_CURRENCY");
            }
            inPlayer.Currency = inPlayer.Currency - inCost;
        }
    }
}
