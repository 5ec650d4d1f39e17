/*
 * Message data for levelling up one skill of a role, echoing the role and skill with the new
 * level, currency and quest progress.
 */
using System.Collections.Generic;
using Quest;

namespace Role
{
    public class RequestSkillLevelUp
    {
        public string PlayerId = string.Empty;
        public string RoleType = string.Empty;
        public string SkillId = string.Empty;
    }

    public class ResponseSkillLevelUp
    {
        public int ModifiedLevel;

        public string RoleType = string.Empty;
        public string SkillId = string.Empty;

        public Currency UpdateCurrency = Currency.Zero;
        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
