/*
 * Carries only the player id for an energy purchase request.
 */
namespace Shop
{
	public class RequestBuyEnergy
	{
		public string PlayerId = string.Empty;
	}
}
