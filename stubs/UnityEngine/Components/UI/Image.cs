// Stand-in for the Unity engine (UnityEngine.UI.Image): only the members the game calls.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}
