/*
 * A skill a hero holds, with lookups of its table rows. The level row is cached and fetched again
 * once ID or Level stops matching it, while the skill row is looked up on every access. The checks
 * compare the skill's required rank and level with a RoleInfo. A skill is at its maximum when it
 * has reached the hero's level or has no next-level row.
 */
using System;
using Role;

namespace Skill
{
    /// <summary>
    /// A skill a hero holds (ID and Level, sent by the server) with its table rows.
    /// </summary>
    public class SkillInfo
    {
        public string ID = string.Empty;
        public int Level = 1;

        // 技能施放時是否自動套用敵方 buff 與擊中特效（個別技能自行處理時關閉）
        [NonSerialized]
        public bool AutoApplyEnemyBuff = true;
        [NonSerialized]
        public bool AutoApplyFx = true;

        [NonSerialized]
        private SkillLevelTableData _skillLevelTableData;

        public SkillLevelTableData SkillLevelTableData
        {
            get
            {
                // Fetched again whenever ID or Level no longer match the cached row, so changing
                // Level needs no manual reset.
                if (_skillLevelTableData == null || _skillLevelTableData.ID != ID || _skillLevelTableData.Level != Level)
                {
                    _skillLevelTableData = SkillLevelTableData.GetTableData(ID, Level);
                }
                return _skillLevelTableData;
            }
        }

        public SkillTableData SkillTableData
        {
            get { return SkillTableData.GetTableData(ID); }
        }

        public string SkillNameKey
        {
            get { return "SKILL_NAME_" + ID; }
        }

        public float CooldownTime
        {
            get { return SkillLevelTableData.CooldownTime; }
        }

        public float Value
        {
            get { return SkillLevelTableData.Value; }
        }

        public float Value2
        {
            get { return SkillLevelTableData.Value2; }
        }

        public bool IsRankAllow(RoleInfo inRole)
        {
            // A hero at exactly the required rank is allowed.
            return inRole.Rank >= SkillTableData.RequireRank;
        }

        public bool IsLevelAllow(RoleInfo inRole)
        {
            return inRole.Level >= SkillTableData.RequireLevel;
        }

        // 技能等級不可超過英雄等級
        public bool IsReachMaxLevel(RoleInfo inRole)
        {
            // A level-10 skill on a level-10 hero is at its maximum. The skill is also at its
            // maximum when no row exists for the next level.
            return Level >= inRole.Level || SkillLevelTableData.GetNextLevelSkill() == null;
        }
    }
}
