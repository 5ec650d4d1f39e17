/*
 * Request and response payloads for equipping an item into a role's slot. The response echoes the
 * role, item and slot and adds the remaining item count and quest progress.
 */
using System.Collections.Generic;
using SimpleJson;
using Quest;

namespace Item
{
    ///
    /// Equip
    ///
    public class RequestEquipItem
    {
        public string PlayerId;
        public string ItemId;
        public string RoleType;
        public int SlotId;
    }

    public class ResponseEquipItem
    {
        public string RoleType;
        public string ItemId;
        public int ItemCount;   //If<=0, delete, else save
        public int SlotId;

        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
