/*
 * Identifies the player, shop type and product data index to buy.
 */
namespace Shop
{
	public class RequestBuyShopProduct
	{
		public string PlayerId = string.Empty;

		public int DataIndex;

		public int ShopTypeId;
	}
}
