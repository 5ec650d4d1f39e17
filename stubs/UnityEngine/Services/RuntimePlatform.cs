// Stand-in for the Unity engine (UnityEngine.RuntimePlatform): the platforms the game checks, and the one it runs on here.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }
}
