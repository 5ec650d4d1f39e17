/*
 * Message data for levelling up one of a player's roles, returning the changed role, currency and
 * quest progress.
 */
using System.Collections.Generic;
using Quest;

namespace Role
{
    public class RequestRoleLevelUp
    {
        public string PlayerId;
        public string RoleType;
    }

    public class ResponseRoleLevelUp
    {
        public RoleInfo ModifiedRole;
        public Currency UpdateCurrency = Currency.Zero;
        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
