/*
 * Result of a login call: the player id and a result code.
 */
namespace Evvovex
{
    public class EvvovexLoginResponse
    {
        public string PlayerId = string.Empty;
        public int ResultCode;
    }
}
