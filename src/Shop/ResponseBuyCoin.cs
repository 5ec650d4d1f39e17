/*
 * Server reply to buying coins, with the shop's new info, currency and quest progress.
 */
using System.Collections.Generic;
using Quest;

namespace Shop
{
	public class ResponseBuyCoin
	{
		public ShopProductInfo Info = new ShopProductInfo();
		public Currency UpdateCurrency = Currency.Zero;
		public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
	}
}
