/*
 * Request setting a player's level; the reply carries a level.
 */
namespace Player
{
    public class RequestTestPlayerLevel
    {
        public string PlayerId = string.Empty;
        public int Level;
    }

    public class ResponseTestPlayerLevel
    {
        public int Level;
    }
}
