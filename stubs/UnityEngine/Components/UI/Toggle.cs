// Stand-in for the Unity engine (UnityEngine.UI.Toggle): only the members the game calls.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        private bool _isOn;

        private ToggleGroup _group;

        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                if (_group != null)
                {
                    _group.UnregisterToggle(this);
                }
                _group = value;
                if (_group != null)
                {
                    _group.RegisterToggle(this);
                    if (_isOn)
                    {
                        _group.NotifyToggleOn(this);
                    }
                }
            }
        }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                // As in Unity: the last toggle on in a group that does not allow switching off stays on.
                if (!value && _group != null && !_group.allowSwitchOff && !_group.AnyTogglesOn(this))
                {
                    value = true;
                }
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                if (_isOn && _group != null)
                {
                    _group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(_isOn);
            }
        }
    }
}
