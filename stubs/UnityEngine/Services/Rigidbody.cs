// Stand-in for the Unity engine (UnityEngine.Rigidbody): plain data; nothing is simulated, so forces do not move the body.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public bool detectCollisions { get; set; } = true;

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
        }
    }
}
