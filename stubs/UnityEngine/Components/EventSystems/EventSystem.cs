// Stand-in for the Unity engine (UnityEngine.EventSystems.EventSystem): only the members the game calls.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        // The host's taps go to the board; UI is worked through typed input, so no pointer is over a UI object.
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
