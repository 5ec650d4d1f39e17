// Stand-in for the Unity engine (UnityEngine.AudioClip): a blank placeholder named after its asset; nothing is played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }
}
