/*
 * Request and response bodies for a summon. The request names the player, the summon type and
 * whether this is the tutorial summon. Every response field starts as an empty instance,
 * Currency.Zero or false, so a field left unset stays empty rather than null.
 */
using System.Collections.Generic;
using Item;
using Quest;
using Role;

namespace Summon
{
    public class RequestSummonItem
    {
        public string PlayerId = string.Empty;
        public int SummonTypeId;
        public bool TutorialSummon;
    }

    public class ResponseSummonItem
    {
        public Currency UpdateCurrency = Currency.Zero;
        public ItemData AdditionalItem = new ItemData();
        public List<RoleInfo> AddedRoleInfos = new List<RoleInfo>();
        public bool SummonRole;
        public bool ToFragment;
        public List<ItemData> UpdateItemDatas = new List<ItemData>();
        public List<ItemData> AddItemDatas = new List<ItemData>();
        public SummonProfile Profile = new SummonProfile();
        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
