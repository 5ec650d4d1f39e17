// Stand-in for the Unity engine (UnityEngine.EventSystems.BaseEventData, PointerEventData): only the members the game calls.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public GameObject pointerDrag { get; set; }
    }
}
