/*
 * Request and reply for marking one tutorial type finished for a player.
 */
namespace Player
{
    public class RequestFinishTutorial
    {
        public string PlayerId = string.Empty;
        public ETutorialType Type;
    }

    public class ResponseFinishTutorial
    {
        public ETutorialType Type;
        public bool Result;
    }
}
