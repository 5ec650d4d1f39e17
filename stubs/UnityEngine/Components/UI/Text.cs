// Stand-in for the Unity engine (UnityEngine.UI.Text): only the members the game calls.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}
