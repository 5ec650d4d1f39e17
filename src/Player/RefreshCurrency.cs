/*
 * Request for a player's currency, answered with the updated currency and the monthly expiry and
 * last-send dates.
 */
namespace Player
{
    public class RequestRefreshCurrency
    {
        public string PlayerId = string.Empty;
    }

    public class ResponseRefreshCurrency
    {
        public Currency UpdateCurrency = Currency.Zero;
        public string MonthlyExpireDate = string.Empty;
        public string LastMonthlySendDate = string.Empty;
    }
}
