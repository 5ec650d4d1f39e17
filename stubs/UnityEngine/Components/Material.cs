// Stand-in for the Unity engine (UnityEngine.Material, Shader): data holders for the values the game sets and reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        // A blank material has only the properties that were set on it.
        public bool HasProperty(string name)
        {
            return _floats.ContainsKey(name) || _colors.ContainsKey(name);
        }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            return _colors.TryGetValue(name, out value) ? value : Color.white;
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Every name gives a new shader here, while Unity's Shader.Find gives null for a
            // shader it cannot find.
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }
}
