// Stand-in for the Unity engine (UnityEngine.ParticleSystem): only the members the game calls; it plays from the start and is alive while it emits.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;

        public bool IsAlive()
        {
            return enableEmission;
        }
    }
}
