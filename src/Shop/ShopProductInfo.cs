using System.Collections.Generic;
using SyreVik;

namespace Shop
{
    /// <summary>
    /// A player's shop as the server sends it: the products on sale and today's manual refreshes.
    /// </summary>
    public class ShopProductInfo
    {
        public int ShopTypeId;
        public List<PlayerProduct> Products = new List<PlayerProduct>();

        // 今日已手動刷新次數（ManualRefreshDate 為 "yyyy/MM/dd"）、每日上限與下一次刷新的花費
        public int ManualRefreshCount;
        public string ManualRefreshDate = string.Empty;
        public int MaxManualRefreshCount;
        public Currency ManualRefreshCost = Currency.Zero;

        // 換日後次數歸零
        public void RefreshManualRefreshCount()
        {
            string today = DateTimeHelper.GetCurrentDate();
            if (ManualRefreshDate != today)
            {
                ManualRefreshDate = today;
                ManualRefreshCount = 0;
            }
        }

        public bool IsAllowManualRefresh()
        {
            return ManualRefreshCount < MaxManualRefreshCount;
        }

        public Currency GetManulRefreshCost()
        {
            return ManualRefreshCost;
        }
    }
}
