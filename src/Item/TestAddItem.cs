/*
 * Test request and response for giving a player a number of one item, returning that item's
 * modified data.
 */
using SimpleJson;
using UnityEngine;
using SyreVik.Framework;
using SyreVik.Util;

namespace Item
{
    ///
    /// Test
    ///
    public class RequestTestAddItem
    {
        public string PlayerId;
        public string ItemId;
        public int Count;
    }
    public class ResponseTestAddItem
    {
        public ItemData ModifiedItemData;
    }
}
