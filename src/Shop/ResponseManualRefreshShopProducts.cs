/*
 * Server reply to a manual shop refresh, with the new products, currency, changed items and quest
 * progress.
 */
using System.Collections.Generic;
using Item;
using Quest;

namespace Shop
{
	public class ResponseManualRefreshShopProducts
	{
		public ShopProductInfo Info = new ShopProductInfo();
		public Currency UpdateCurrency = Currency.Zero;
		public List<ItemData> UpdateItemDatas = new List<ItemData>();
		public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
	}
}
