// Stand-in for the Unity engine (UnityEngine.SphereCollider): center and radius; its bounds are the enclosing box.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        internal override Vector3 LocalCenter
        {
            get { return center; }
        }

        internal override Vector3 LocalSize
        {
            get { return Vector3.one * (radius * 2f); }
        }
    }
}
