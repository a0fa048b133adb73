// Stand-in for the Unity engine API: Mathf, Random, Profiler.
using System;

namespace UnityEngine
{
    public struct Mathf
    {
        public const float PI = MathF.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Epsilon = float.Epsilon;
        public const float Deg2Rad = PI / 180f;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int v) => Math.Abs(v);
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Ceil(float f) => MathF.Ceiling(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);

        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0;

        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8);
    }

    public static class Random
    {
        static readonly System.Random s_rng = new System.Random();

        /// <summary>[min, max) for min &lt; max; min when equal; (max, min] when min &gt; max.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_rng.Next(min, max) : max + 1 + s_rng.Next(min - max);
        }

        /// <summary>[min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        public static float value => (float)(s_rng.Next(0x1000001) / (double)0x1000000);
    }

    /// <summary>Old Unity's UnityEngine.Profiler; here the managed heap size.</summary>
    public static class Profiler
    {
        /// <summary>
        /// Unity's call counts memory allocated by the engine itself, so its numbers are not
        /// comparable with this managed-heap figure.
        /// </summary>
        public static long GetTotalAllocatedMemory() => GC.GetTotalMemory(false);
    }
}
