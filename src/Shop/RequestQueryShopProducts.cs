/*
 * Names the player and shop type whose products are queried.
 */
namespace Shop
{
	public class RequestQueryShopProducts
	{
		public string PlayerId = string.Empty;

		public int ShopTypeId;
	}
}
