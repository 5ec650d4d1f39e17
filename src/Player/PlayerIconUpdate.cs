/*
 * Request to set a player's icon to the given id.
 */
namespace Player
{
    public class RequestPlayerIconUpdate
    {
        public string PlayerId = string.Empty;
        public string IconId = string.Empty;
    }
}
