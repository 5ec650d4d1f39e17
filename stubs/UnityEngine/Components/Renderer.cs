// Stand-in for the Unity engine (UnityEngine.Renderer and its kinds): only the members the game calls; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];

        public bool enabled { get; set; } = true;

        // Nothing is drawn, so an enabled renderer on an active object counts as seen by the camera.
        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        public Material material
        {
            get
            {
                if (_materials.Length == 0)
                {
                    _materials = new[] { new Material((Shader)null) };
                }
                return _materials[0];
            }
            set
            {
                if (_materials.Length == 0)
                {
                    _materials = new Material[1];
                }
                _materials[0] = value;
            }
        }

        public Material[] materials
        {
            get { return _materials; }
            set { _materials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }
}
