// Stand-in for the Unity engine (UnityEngine.Sprite): a blank placeholder named after its asset; no art is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
