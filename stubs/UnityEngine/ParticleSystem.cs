// Stand-in for the Unity engine's ParticleSystem: holds whether it plays; nothing is emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float time { get; set; }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            isPlaying = true;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = true;
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            isPlaying = false;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = false;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Empty here, unlike Unity, which advances the particles by t seconds.
        /// </summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
        }
    }
}
