// Stand-in for the Unity engine (UnityEngine.YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate).
namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // The stand-in has no physics step: it resumes at the next frame.
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
