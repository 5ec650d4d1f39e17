// Stand-in for the Unity engine (UnityEngine.Collider): data plus axis-aligned bounds, for Physics.RaycastAll and the trigger contacts (TriggerContacts).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>
        /// Rotation is ignored here, whereas Unity's bounds enclose the rotated collider.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 center = LocalCenter;
                Vector3 size = LocalSize;
                return new Bounds(
                    transform.position + new Vector3(center.x * scale.x, center.y * scale.y, center.z * scale.z),
                    new Vector3(size.x * Abs(scale.x), size.y * Abs(scale.y), size.z * Abs(scale.z)));
            }
        }

        internal virtual Vector3 LocalCenter
        {
            get { return Vector3.zero; }
        }

        internal virtual Vector3 LocalSize
        {
            get { return Vector3.zero; }
        }

        private static float Abs(float f)
        {
            return f < 0f ? -f : f;
        }
    }
}
