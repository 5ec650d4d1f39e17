// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): the game imports the namespace but uses nothing in it.
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }
}
