/*
 * Server reply to buying energy, with the shop info, currency, new energy, energy time and quest
 * progress.
 */
using System.Collections.Generic;
using Quest;

namespace Shop
{
	public class ResponseBuyEnergy
	{
		public ShopProductInfo Info = new ShopProductInfo();
		public Currency UpdateCurrency = Currency.Zero;
		public int UpdateEnergy;
		public string EnergyTime = string.Empty;
		public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
	}
}
