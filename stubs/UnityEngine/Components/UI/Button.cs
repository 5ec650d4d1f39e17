// Stand-in for the Unity engine (UnityEngine.UI.Button): only the members the game calls.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }
}
