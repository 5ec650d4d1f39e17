// Stand-in for the Unity engine (UnityEngine.TextMesh): only the members the game calls; nothing is drawn.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
