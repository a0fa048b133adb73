// Stand-in for the Unity engine API: Time, advanced by the host's frames (EngineHost.RunFrame).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            // Unity caps deltaTime at maximumDeltaTime; here any step passes uncapped.
            deltaTime = step * timeScale;
            time += deltaTime;
        }
    }
}
