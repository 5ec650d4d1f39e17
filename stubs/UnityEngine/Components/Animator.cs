// Stand-in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo): records the state it is told; every animation counts as finished at once.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Stand-in data a prefab may give, in place of the animator controller asset: the state entered first,
        // and "Trigger=State" pairs for triggers that lead to a state of another name (else the trigger's own name).
        public string EntryState = "";

        public List<string> TriggerStates = new List<string>();

        private string _state;

        private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();

        public float speed { get; set; } = 1f;

        private string State
        {
            get { return _state ?? EntryState; }
        }

        public static int StringToHash(string name)
        {
            // FNV-1a: any stable hash of the name serves.
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            _state = stateName.StartsWith(AnimatorStateInfo.BaseLayer) ? stateName.Substring(AnimatorStateInfo.BaseLayer.Length) : stateName;
        }

        public void SetTrigger(string name)
        {
            _state = name;
            foreach (string pair in TriggerStates)
            {
                int split = pair.IndexOf('=');
                if (split > 0 && pair.Substring(0, split) == name)
                {
                    _state = pair.Substring(split + 1);
                }
            }
        }

        public void SetInteger(string name, int value)
        {
            _integers[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(State);
        }

        // As in Unity, an animator on an object made active again starts over from its entry state.
        internal override void OnBecameActive()
        {
            _state = null;
        }
    }

    public struct AnimatorStateInfo
    {
        internal const string BaseLayer = "Base Layer.";

        private readonly string _name;

        internal AnimatorStateInfo(string name)
        {
            _name = name;
        }

        public bool IsName(string name)
        {
            return name == _name || name == BaseLayer + _name;
        }

        public int fullPathHash
        {
            get { return Animator.StringToHash(BaseLayer + _name); }
        }

        public int nameHash
        {
            get { return fullPathHash; }
        }

        public int shortNameHash
        {
            get { return Animator.StringToHash(_name); }
        }

        // Every animation counts as finished at once.
        public float normalizedTime
        {
            get { return 1f; }
        }
    }
}
