/*
 * Request and response payloads for enhancing the item in one role's equip slot by using up a list
 * of material items. The response returns the slot's new equipped state, the changed items, the
 * currency change and quest progress.
 */
using System.Collections.Generic;
using SimpleJson;
using Quest;

namespace Item
{
    ///
    /// Enhance
    ///
    public class RequestEnhanceItem
    {
        public string PlayerId;
        public string RoleType;
        public int EquipSlot;
        public List<ItemData> MaterialList;
    }

    public class ResponseEnhanceItem
    {
        public string RoleType;
        public int EquipSlot;

        public ItemEquipped UpdateEquipped;

        /// <summary>
        /// Unlike the other list fields, this one has no initial value and stays null unless it is
        /// assigned.
        /// </summary>
        public List<ItemData> UpdateItemDatas;

        public Currency UpdateCurrency = Currency.Zero;

        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
