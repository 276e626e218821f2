// Stand-in for the Unity engine: Time, advanced a fixed step per frame by the frame loop.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        /// <summary>Simulated: game time without scaling, so that runs are repeatable.</summary>
        public static float realtimeSinceStartup
        {
            get { return unscaledTime; }
        }

        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
