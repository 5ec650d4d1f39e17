/*
 * Holds a product's data index, id (empty by default) and sold-out flag.
 */
namespace Shop
{
	public class PlayerProduct
	{
		public int DataIndex;

		public string ProductId = string.Empty;

		public bool SoldOut;
	}
}
