/*
 * Carries only the player id for a coin purchase request.
 */
namespace Shop
{
	public class RequestBuyCoin
	{
		public string PlayerId = string.Empty;
	}
}
