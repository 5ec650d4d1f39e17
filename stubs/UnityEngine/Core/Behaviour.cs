// Stand-in for the Unity engine (UnityEngine.Behaviour): the enabled flag.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour b)
                {
                    b.RefreshLifeCycle();
                }
            }
        }

        private bool _wasActive;

        // The engine's own behaviours (not MonoBehaviours) hear when their object becomes active again.
        internal virtual void OnBecameActive()
        {
        }

        internal void RefreshActive()
        {
            bool active = _enabled && !gameObject.IsTemplate && gameObject.activeInHierarchy;
            if (active && !_wasActive)
            {
                OnBecameActive();
            }
            _wasActive = active;
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && gameObject.activeInHierarchy; }
        }
    }
}
