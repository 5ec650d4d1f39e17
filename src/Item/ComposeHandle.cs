/*
 * Two small data holders pairing an item identifier or item data with counts: composed versus
 * required amounts.
 */
using SimpleJson;
using UnityEngine;
using SyreVik.Framework;
using SyreVik.Util;

namespace Item
{
    public class TempAmount
    {
        public string Id;
        public int Amount;
    }

    /// <summary>
    /// Compose count alongside how many are required, stored with the item's data.
    /// </summary>
    public class ItemComposeAmount
    {
        public ItemData Data;
        public int ComposeAmount;
        public int RequireAmount;
    }
}
