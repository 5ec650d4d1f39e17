/*
 * Message data for raising a role's rarity; the reply carries the updated role, changed items,
 * currency and quest progress, with empty defaults.
 */
using System.Collections.Generic;
using Item;
using Quest;

namespace Role
{
    public class RequestRoleRarityUp
    {
        public string PlayerId;
        public string RoleType;
    }

    public class ResponseRoleRarityUp
    {
        public RoleInfo UpdateRole;
        public List<ItemData> UpdateItemDatas = new List<ItemData>();
        public Currency UpdateCurrency = Currency.Zero;
        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
