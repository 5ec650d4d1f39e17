// Stand-in for the Unity engine (UnityEngine.UI.Slider): only the members the game calls.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        private float _value;

        /// <summary>
        /// Changing a bound here leaves value as it is, while Unity clamps value again.
        /// </summary>
        public float minValue { get; set; } = 0f;

        public float maxValue { get; set; } = 1f;

        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float value
        {
            get { return _value; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (_value == clamped)
                {
                    return;
                }
                _value = clamped;
                onValueChanged.Invoke(_value);
            }
        }
    }
}
