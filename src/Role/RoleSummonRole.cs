/*
 * Message data for summoning a role; reply fields start as a new role, empty lists and
 * Currency.Zero, so omitted fields are not null.
 */
using System.Collections.Generic;
using Item;
using Quest;
using UnityEngine.Serialization;

namespace Role
{
    public class RequestSummonRole
    {
        public string PlayerId = string.Empty;
        public string RoleType = string.Empty;
    }

    public class ResponseSummonRole
    {
        public RoleInfo ModifiedRole = new RoleInfo();  //RoleType and Level, Rarity
        public List<ItemData> ModifiedItemDatas = new List<ItemData>();  //Fragment
        public Currency UpdateCurrency = Currency.Zero;       //HardCurrnecy -=Summon Cost
        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
