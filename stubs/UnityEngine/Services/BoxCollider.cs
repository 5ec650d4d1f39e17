// Stand-in for the Unity engine (UnityEngine.BoxCollider): center and size (rotation is not applied to its bounds).
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter
        {
            get { return center; }
        }

        internal override Vector3 LocalSize
        {
            get { return size; }
        }
    }
}
