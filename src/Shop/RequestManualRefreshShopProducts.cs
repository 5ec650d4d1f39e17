/*
 * Names the player and shop type whose products are refreshed manually.
 */
namespace Shop
{
	public class RequestManualRefreshShopProducts
	{
		public string PlayerId = string.Empty;

		public int ShopTypeId;
	}
}
