/*
 * Holds one character's progression state (Type, Level, Rarity, Rank, Exp), its equipped items
 * keyed by slot and its skill list, and derives display data and attribute totals from static
 * table lookups. Most properties read through RoleLevelTableData, which is cached and fetched
 * again whenever Level or Type no longer match the cached row. Attribute getters build on each
 * other: base stats plus equipment plus passive skill, with aura bonuses taken from the role
 * itself or from a team. ResetAttrib stores that sum in CurrentAttrib, which MaxHp and Stamina
 * read, so it must run after any change before those values are read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Item;
using Attrib;
using Role;
using Skill;
using Game.Character;
using SyreVik.Framework;

namespace Role {
    /// <summary>
    /// Serialized public fields hold the persistent state; members marked NonSerialized are runtime
    /// caches rebuilt after loading.
    /// </summary>
    public class RoleInfo : IComparable {
        public int Exp;
        public int Rank;
        /// <summary>
        /// Not serialized, so it starts null after loading and is filled on first access of
        /// RoleLevelTableData.
        /// </summary>
        [NonSerialized]
        RoleLevelTableData _roleLevelTableData;

        public RoleLevelTableData RoleLevelTableData {
            get {
                // The cache key is only Level and Type; a change to Rank or Rarity does not cause
                // a refetch.
                if (_roleLevelTableData == null || _roleLevelTableData.Level != Level || _roleLevelTableData.Type != Type) {
                    // The lookup can yield null; the sprite-name properties test for that, while
                    // RoleTableData and the attribute getters dereference the result directly.
                    _roleLevelTableData = Role.RoleLevelTableData.GetRoleTableData(Type, Level);
                }
                return _roleLevelTableData;
            }
        }
        public RoleTableData RoleTableData { get { return RoleLevelTableData.RoleTableData; } }
        public EElementType ElementType { get { return RoleTableData.ElementType; } }
        public EHeroType HeroType { get { return RoleTableData.HeroType; } }
        public string RoleNameLocalizeKey { get { return RoleLevelTableData.RoleTableData.NameLocalizeKey; } }

        /// <summary>
        /// Rarity up limit.
        /// </summary>
        public int NextRarity { get { return Math.Min(Rarity + 1, RoleRarityTableData.RARITY_MAX); } }

        /// <summary>
        /// Rarity down limit 1.
        /// </summary>
        public int PrevRarity { get { return Math.Max(1, Rarity - 1); } }
        /// <summary>
        /// Ready to rank up only below RANK_MAX and when every slot from 0 to MaxRoleEquipItmes - 1
        /// holds an item; an empty slot anywhere returns false.
        /// </summary>
        public bool IsRankUpAble {
            get {
                if (Rank >= RoleRankTableData.RANK_MAX) {
                    return false;
                }
                for (int i = 0; i < RoleInfo.MaxRoleEquipItmes; ++i) {
                    if (GetEquippedAtSlot(i) == null) {
                        return false;
                    }
                }

                return true;
            }
        }

        public bool IsRarityMax { get { return Rarity >= RoleRarityTableData.RARITY_MAX; } }
        /// <summary>
        /// LevelMax is read from the cached row for the current Type and Level.
        /// </summary>
        public bool IsLevelMax { get { return Level >= RoleLevelTableData.LevelMax; } }

        public int ExpToNextLevel
        {
            get
            {
                // Looks the row up directly instead of using the cached property; a missing row
                // yields a very large value, so an Exp comparison against it will not succeed.
                var tableData = RoleLevelTableData.GetRoleTableData(Type, Level);
                return tableData == null ? 99999999 : tableData.ExpToNextLevel;
            }
        }

        public int MaxHp {
            // Floors the last value stored by ResetAttrib rather than computing a live total.
            get { return Mathf.FloorToInt(CurrentAttrib.MaxHp);}
        }

        #region Attrib

        // Attrib No Equipment
        /// <summary>
        /// Get no equipment attrib.
        /// </summary>
        /// <returns></returns>
        public AttribTableData GetBaseAttrib() {
            // Starts from the rank's attribute row, then adds per-level growth chosen by rarity
            // times Level. For example, Str growth 2 at Level 10 adds 20 Str; Stamina gains Rarity
            // times BaseDigSta, so Rarity 3 with BaseDigSta 4 adds 12.
            AttribTableData attrib = RoleLevelTableData.RoleTableData.GetAttribTableDataByRank(Rank);
            attrib.Str += RoleLevelTableData.RoleTableData.GetLevelAttribStrByRarity(Rarity) * Level;
            attrib.Int += RoleLevelTableData.RoleTableData.GetLevelAttribIntByRarity(Rarity) * Level;
            attrib.Agi += RoleLevelTableData.RoleTableData.GetLevelAttribAgiByRarity(Rarity) * Level;
            attrib.Stamina += Rarity * RoleLevelTableData.BaseDigSta;
            return attrib;
        }

        /// <summary>
        /// Get equipments attrib.
        /// </summary>
        /// <returns></returns>
        public AttribTableData GetEquipmentsAttrib() {
            // With no equipped items the result is a default AttribTableData.
            AttribTableData attrib = new AttribTableData();
            foreach (ItemEquipped itemEquipped in Equippeds) {
                attrib += itemEquipped.Attrib;
            }
            return attrib;
        }

        public AttribTableData GetPassiveSkillAttrib() {
            SkillInfo passiveSkill = PassiveSkill;
            // Contributes nothing unless the passive skill's rank and level requirements are met
            // and its table type really is Passive.
            if(!passiveSkill.IsRankAllow(this) || !passiveSkill.IsLevelAllow(this) || passiveSkill.SkillTableData.SkillType != ESkillType.Passive) 
                return new AttribTableData();

            return passiveSkill.SkillLevelTableData.PassiveAttribTableData;
        }
                    
        
        public AttribTableData GetAuraSkillAttrib() {
            SkillInfo auraSkill = AuraSkill;
            // Gated like the passive bonus, but requires the Aura type; the bonus itself comes
            // from the same PassiveAttribTableData field.
            if(!auraSkill.IsRankAllow(this) || !auraSkill.IsLevelAllow(this) || auraSkill.SkillTableData.SkillType != ESkillType.Aura) 
                return new AttribTableData();

            return auraSkill.SkillLevelTableData.PassiveAttribTableData;
        }
        
        /// <summary>
        /// Get Rarity, Rank, Skill attrib (No Equipment)
        /// </summary>
        /// <param name="inWeighted"></param>
        /// <returns></returns>
        public AttribTableData GetNoEquipmentRoleAttrib(bool inWeighted) {
            // Leaves out equipment and aura bonuses; RoleInfoUI uses this total as the base figure
            // that equipment and auras are compared against.
            AttribTableData attrib = GetBaseAttrib() + GetPassiveSkillAttrib();

            // Weighting is keyed on the role's HeroType.
            return inWeighted ? AttribWeightedTableData.GetWeightedAttrib(attrib, RoleLevelTableData.RoleTableData.HeroType) : attrib;
        }

        /// <summary>
        /// Get single attrib.
        /// </summary>
        /// <param name="inWeighted"></param>
        /// <returns></returns>
        public AttribTableData GetSingleRoleAttrib(bool inWeighted) {
            // Solo total: the role's own aura is added here because no team list is involved.
            AttribTableData attrib = GetBaseAttrib() + GetEquipmentsAttrib() + GetPassiveSkillAttrib() + GetAuraSkillAttrib();
            return inWeighted ? AttribWeightedTableData.GetWeightedAttrib(attrib, RoleLevelTableData.RoleTableData.HeroType) : attrib;
        }

        /// <summary>
        /// Get team attrib.
        /// </summary>
        /// <param name="inTeamRoles"></param>
        /// <param name="inWeighted"></param>
        /// <returns></returns>
        public AttribTableData GetTeamRoleAttrib(List<RoleInfo> inTeamRoles, bool inWeighted) {
            // The role's own aura is not added here; it arrives through the team loop only if this
            // role is included in inTeamRoles.
            AttribTableData attrib = GetBaseAttrib() + GetEquipmentsAttrib() + GetPassiveSkillAttrib();
                
            // A null team list gives base, equipment and passive bonuses only.
            if(inTeamRoles != null) {
                foreach(RoleInfo role in inTeamRoles) {

                    // Auras from roles whose Type is "9" reach only other roles of Type "9"; for
                    // any other Type they are skipped.
                    if (role.Type == "9" && Type != "9") {
                        continue;
                    }

                    attrib += role.GetAuraSkillAttrib();
                }
            }
            return inWeighted ? AttribWeightedTableData.GetWeightedAttrib(attrib, RoleLevelTableData.RoleTableData.HeroType) : attrib;
        }

        /// <summary>
        /// Reset current Attrib.
        /// </summary>
        /// when equip items, use Iiem.ResetAttrib instead.
        public void ResetAttrib(bool inTeam, List<RoleInfo> inTeamRoles, bool inWeighted = false) {
            // Picks the team or solo total and overwrites CurrentAttrib; inWeighted defaults to
            // unweighted.
            CurrentAttrib = inTeam ? GetTeamRoleAttrib(inTeamRoles, inWeighted) : GetSingleRoleAttrib(inWeighted);
        }

        /// <summary>
        /// Not serialized, so after loading it stays a default, all-empty value until ResetAttrib
        /// runs.
        /// </summary>
        [NonSerialized]
        public AttribTableData CurrentAttrib = new AttribTableData();

        public int Stamina 
        {
            get {
                return Mathf.FloorToInt(CurrentAttrib.Stamina);
            }
        }

        #endregion

        #region KanColle system init

        public string ObjectId { get; set; }
        public string PlayerId { get; set; }
        /// <summary>
        /// Type is the string key used for every table lookup and the final tie-breaker in
        /// CompareTo.
        /// </summary>
        public string Type = "0";
        public int Level = 1;
        public int Rarity = 1;

        public List<ItemEquipped> Equippeds = new List<ItemEquipped>();
        public List<SkillInfo> SkillList = new List<SkillInfo>();

        /// <summary>
        /// 與女神裝備過多難以設計Role內不同裝備欄位因此以一個List對應編號、Equipped類設定編號
        /// 希望介面可以接受
        /// </summary>
        public static readonly int MaxRoleEquipItmes = 5;
        public static readonly int[] QualityLevelMax = new int[] { 0, 1, 2, 3, 4 };

        public string RankFrameSpriteName { 
            get {
                return GetRankFrameSpriteName(Rank);
            }
        }

        public string IconSpriteName {
            get {
                return RoleLevelTableData == null ? string.Empty : RoleLevelTableData.IconSpriteName;
            }
        }

        public string HeroSpriteName {
            get {
                return RoleLevelTableData == null ? string.Empty : RoleLevelTableData.HeroSpriteName;
            }
        }

        public string ElementSpriteName {
            get {
                return RoleLevelTableData == null ? string.Empty : RoleLevelTableData.ElementSpriteName;
            }
        }

        public string ElementBgSpriteName {
            get {
                return RoleLevelTableData == null ? string.Empty : RoleLevelTableData.ElementBgSpriteName;
            }
        }

        public string BigRoleSpriteName {
            get {
                return RoleLevelTableData == null ? string.Empty : RoleLevelTableData.BigRoleSpriteName;
            }
        }

        public static string GetRankFrameSpriteName(int inRank) {
            // Example: rank 3 gives "icon_frame_3".
            return "icon_frame_" + inRank;
        }

        /// <summary>
        /// 取得該slot上的裝備
        /// </summary>
        /// <param name="inSlotId"></param>
        /// <returns></returns>
        public ItemEquipped GetEquippedAtSlot(int inSlotId) {
            // Returns the first item whose SlotId matches, or null when the slot is empty.
            return Equippeds.Find(x => x.SlotId == inSlotId);
        }
        
        /// <summary>
        /// 設定slot上的裝備
        /// </summary>
        /// <param name="inSlot"></param>
        /// <param name="inItemEquipped"></param>
        public void SetEqippedAtSlot(int inSlot, ItemEquipped inItemEquipped) {
            // The item's SlotId is set first, and any current occupant is removed before the add,
            // so writes through this method keep one item per slot.
            inItemEquipped.SlotId = inSlot;
            ItemEquipped equipped = GetEquippedAtSlot(inSlot);

            if (equipped != null) {
                Equippeds.Remove(equipped);
            }
            Equippeds.Add(inItemEquipped);
        }

        public bool IsEquipable() {
            // True as soon as some empty slot has its required item (from the equip table for this
            // Type and Rank) in inventory with Count above zero and Level at least the item's
            // RequestLv. The table's EquipIds must hold at least MaxRoleEquipItmes entries.
            ItemManager itemManager = GameManager.GetFramework<ItemManager>();
            var tableData = RoleEquipTableData.GetTableData(Type, Rank);
            for(int i = 0; i < MaxRoleEquipItmes; ++i) {
                string equipId = tableData.EquipIds[i];

                ItemEquipped itemEquipped = GetEquippedAtSlot(i);
                ItemData itemData = itemManager.GetItemData(equipId);
                if (itemEquipped == null && itemData.Count > 0 
                    && Level >= itemData.ItemTableData.RequestLv) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Active技能
        /// Passive技能
        /// Aura技能
        /// Partner技能
        /// Pvp技能
        /// 目前女神之契的技能只有這五種
        /// 但做前端設計時會希望以list來存取資料，以達到之後若需要加入其他技能只需透過設定來達成的彈性。
        /// </summary>
        public SkillInfo ActiveSkill { get { return GetSkillByType(ESkillType.Active); } }
        public SkillInfo PartnerSkill { get { return GetSkillByType(ESkillType.Partner); } }
        public SkillInfo PassiveSkill { get { return GetSkillByType(ESkillType.Passive); } }
        public SkillInfo AuraSkill { get { return GetSkillByType(ESkillType.Aura); } }
        public SkillInfo PvpSkill { get { return GetSkillByType(ESkillType.Pvp); } }

        public SkillInfo GetSkillByType(ESkillType inSkillType) {
            // Returns the first skill whose table type matches; skills without SkillTableData are
            // passed over, and null comes back when none matches.
            return SkillList.Find(skill =>
                skill.SkillLevelTableData.SkillTableData != null 
                && skill.SkillLevelTableData.SkillTableData.SkillType == inSkillType);
        }

        public SkillInfo GetSkill(string inSkillId) {
            return SkillList.Find(skill => skill.ID == inSkillId);
        }

        /// <summary>
        /// An empty list is filled from the level 1 skill rows for this Type, each skill starting
        /// at its row's level.
        /// </summary>
        public void InitSkill() {
            if (SkillList.Count == 0) {
                List<SkillLevelTableData> SkillTableDataList = SkillLevelTableData.GetTableDatasByRole(Type, 1);
                foreach (SkillLevelTableData theSkillTableData in SkillTableDataList) {
                    SkillInfo skillInfo = new SkillInfo();
                    skillInfo.ID = theSkillTableData.ID;
                    skillInfo.Level = theSkillTableData.Level;
                    SkillList.Add(skillInfo);
                }
            }
            // A list with fewer than five skills gains any level 1 row IDs it lacks; existing
            // skills and their levels are kept, so a list filled just above gains nothing.
            if (SkillList.Count < 5) {
                List<SkillLevelTableData> SkillTableDataList = SkillLevelTableData.GetTableDatasByRole(Type, 1);
                foreach (SkillLevelTableData theSkillTableData in SkillTableDataList) {
                    if (SkillList.Find(skill => skill.ID == theSkillTableData.ID) == null) {
                        SkillInfo skillInfo = new SkillInfo();
                        skillInfo.ID = theSkillTableData.ID;
                        skillInfo.Level = theSkillTableData.Level;
                        SkillList.Add(skillInfo);
                    }
                }
            }
            // IDs are parsed as integers so "3" sorts before "12"; an ID that is not a number
            // makes int.Parse throw.
            SkillList.Sort(delegate(SkillInfo a, SkillInfo b) { return int.Parse(a.ID).CompareTo(int.Parse(b.ID)); });
        }

        /// <summary>
        /// Sorts higher Level first, then higher Rarity, then higher Rank, then Type in string
        /// order; anything that is not a RoleInfo compares as -1.
        /// </summary>
        public int CompareTo(object obj) {
            var inInfo = obj as Role.RoleInfo;

            if (inInfo == null) {
                return -1;
            }

            int compareResult = LevelCompre(inInfo, false);
            if (compareResult != 0) {
                return compareResult;
            }

            compareResult = RarityCompare(inInfo, false);
            if (compareResult != 0) {
                return compareResult;
            }

            compareResult = RankCompare(inInfo, false);
            if (compareResult != 0) {
                return compareResult;
            }

            return Type.CompareTo(inInfo.Type);
        }

        public int LevelCompre(RoleInfo inOther, bool inAscend) {
            // Descending by default: Level 30 against 20 gives -1, and inAscend true flips it to
            // 1. The Rarity and Rank comparers below follow the same rule.
            return (Level == inOther.Level ? 0 : Level > inOther.Level ? -1 : 1)* (inAscend ? -1 : 1);
        }

        public int RarityCompare(RoleInfo inOther, bool inAscend) {
            return (Rarity == inOther.Rarity ? 0 : Rarity > inOther.Rarity ? -1 : 1) * (inAscend ? -1 : 1);
        }

        public int RankCompare(RoleInfo inOther, bool inAscend) {
            return (Rank == inOther.Rank ? 0 : Rank > inOther.Rank ? -1 : 1) * (inAscend ? -1 : 1);
        }
        #endregion
    }

}
