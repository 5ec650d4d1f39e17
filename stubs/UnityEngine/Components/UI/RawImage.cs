// Stand-in for the Unity engine (UnityEngine.UI.RawImage): the game only holds one; nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
    }
}
