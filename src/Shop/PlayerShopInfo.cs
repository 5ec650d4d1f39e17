/*
 * Holds the player's per-shop data. GetShopProductInfo returns the first entry with the shop type,
 * or null. SetShopProductInfo removes every entry with the same ShopTypeId before appending the
 * new one.
 */
using System.Collections.Generic;

namespace Shop
{
    /// <summary>
    /// The player's shops (AccountData.ShopInfo), one ShopProductInfo per shop type.
    /// </summary>
    public class PlayerShopInfo
    {
        public List<ShopProductInfo> Infos = new List<ShopProductInfo>();

        public ShopProductInfo GetShopProductInfo(EShopType inShopType)
        {
            return Infos.Find(x => x.ShopTypeId == (int)inShopType);
        }

        public void SetShopProductInfo(ShopProductInfo inInfo)
        {
            // A null info is ignored and the list is left unchanged.
            if (inInfo == null)
                return;

            Infos.RemoveAll(x => x.ShopTypeId == inInfo.ShopTypeId);
            Infos.Add(inInfo);
        }
    }
}
