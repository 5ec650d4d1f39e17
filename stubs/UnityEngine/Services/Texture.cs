// Stand-in for the Unity engine (UnityEngine.Texture): a blank placeholder named after its asset; no art is drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
