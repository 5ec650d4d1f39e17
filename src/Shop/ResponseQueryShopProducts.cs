/*
 * Wraps a single ShopProductInfo, non-null by default, as the query result.
 */
namespace Shop
{
	public class ResponseQueryShopProducts
	{
		public ShopProductInfo Info = new ShopProductInfo();
	}
}
