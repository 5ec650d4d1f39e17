/*
 * Request to change a player's name to the given one.
 */
namespace Player
{
    public class RequestPlayerNameUpdate
    {
        public string PlayerId = string.Empty;
        public string Name = string.Empty;
    }
}
