// Stand-in for the Unity engine (UnityEngine.UI.Selectable): only the members the game calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }
}
