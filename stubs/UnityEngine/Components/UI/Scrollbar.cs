// Stand-in for the Unity engine (UnityEngine.UI.Scrollbar): only the members the game calls.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        private float _value;

        public float value
        {
            get { return _value; }
            set { _value = Mathf.Clamp01(value); }
        }

        public float size { get; set; } = 0.2f;
    }
}
