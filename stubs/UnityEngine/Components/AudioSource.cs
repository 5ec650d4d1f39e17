// Stand-in for the Unity engine (UnityEngine.AudioSource): only the members the game calls; no sound is made.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public bool mute { get; set; }

        public float volume { get; set; } = 1f;

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
