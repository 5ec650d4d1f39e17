/*
 * Request and response payloads for composing an item. The player and the item are named by string
 * ids, and the response carries the currency change, changed items and quest progress.
 */
using System.Collections.Generic;
using SimpleJson;
using Quest;

namespace Item
{
    ///
    /// Compose
    ///
    public class RequestComposeItem
    {
        public string PlayerId;
        public string ItemId;
    }

    public class ResponseComposeItem
    {
        /// <summary>
        /// Starts at Currency.Zero and with empty lists, so a response that changes nothing still
        /// has every field set.
        /// </summary>
        public Currency UpdateCurrency = Currency.Zero;
        public List<ItemData> ModifyItemList = new List<ItemData>();

        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
