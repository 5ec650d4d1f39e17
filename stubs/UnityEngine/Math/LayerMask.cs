// Stand-in for the Unity engine (UnityEngine.LayerMask): only the members the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers; the game's own layers (set in the project's tag manager) take the next free numbers from 8.
        private static readonly List<string> _layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            int index = _layers.IndexOf(layerName);
            if (index >= 0)
                return index;
            if (_layers.Count >= 32)
                return -1;
            _layers.Add(layerName);
            return _layers.Count - 1;
        }
    }
}
