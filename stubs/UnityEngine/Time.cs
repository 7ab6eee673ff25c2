// Stand-in for the Unity engine's Time: advances by a fixed step each frame (Engine.frameTime), so
// runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_Time;
        private static float s_UnscaledTime;
        private static float s_UnscaledDelta;
        private static float s_LevelLoadTime;
        private static int s_FrameCount;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;

        public static float time
        {
            get { return s_Time; }
        }

        public static float deltaTime
        {
            get { return s_UnscaledDelta * s_TimeScale; }
        }

        public static float unscaledTime
        {
            get { return s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDelta; }
        }

        public static float realtimeSinceStartup
        {
            // This follows the fixed frame steps here, unlike Unity, which reports real elapsed
            // time.
            get { return s_UnscaledTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - s_LevelLoadTime; }
        }

        /// <summary>Held only: no physics steps run.</summary>
        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        internal static void BeginFrame(float step)
        {
            if (s_FrameCount > 0)
            {
                s_UnscaledDelta = step;
                s_Time += step * s_TimeScale;
                s_UnscaledTime += step;
            }
            else
            {
                s_UnscaledDelta = step;
            }
            s_FrameCount++;
        }

        internal static void LevelLoaded()
        {
            s_LevelLoadTime = s_Time;
        }

        internal static void Reset()
        {
            s_Time = 0f;
            s_UnscaledTime = 0f;
            s_UnscaledDelta = 0f;
            s_LevelLoadTime = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
        }
    }
}
