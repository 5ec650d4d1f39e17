// Stand-in for the Unity engine (UnityEngine.UI.InputField): only the members the game calls.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
