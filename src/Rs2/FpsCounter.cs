using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Measures the frame rate over half-second spans of real time, so time scaling does not
    /// change it. Until the first span ends, fps stays 0.
    /// </summary>
    public class FpsCounter : MonoBehaviour
    {
        const float measureInterval = 0.5f;

        public static float fps { get; private set; }

        private int _frames;
        private float _intervalStartTime;

        void Start()
        {
            _frames = 0;
            _intervalStartTime = Time.realtimeSinceStartup;
        }

        void Update()
        {
            ++_frames;

            float elapsed = Time.realtimeSinceStartup - _intervalStartTime;
            if (elapsed >= measureInterval)
            {
                // For example, 30 frames in 0.5 s gives 60.
                fps = _frames / elapsed;
                _frames = 0;
                _intervalStartTime = Time.realtimeSinceStartup;
            }
        }
    }
}
