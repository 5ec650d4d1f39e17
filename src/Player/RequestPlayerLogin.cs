/*
 * Login request carrying the account type, formatted id, player id and name.
 */
namespace Player
{
    public class RequestPlayerLogin
    {
        public int AccountType;
        public string FormattedId = string.Empty;
        public string PlayerId = string.Empty;
        public string Name = string.Empty;
    }
}
