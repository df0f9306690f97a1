// Stand-in for the Unity engine, not Unity itself: values, maths, time, input, logging and the
// instructions a coroutine yields.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)source.NextDouble() * (maxInclusive - minInclusive);
    }

    /// <summary>Each frame advances unscaled time by 0.02 s and scaled time by 0.02 * timeScale.</summary>
    public static class Time
    {
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Unity measures deltaTime from the real length of the frame; here it is fixed at 0.02
        /// times timeScale.
        /// </summary>
        public static float deltaTime => 0.02f * timeScale;
        public static int frameCount;
        internal static double time, unscaledTime, fixedTime;

        internal static void Advance()
        {
            unscaledTime += 0.02;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1;
            frameCount = 0;
            time = unscaledTime = fixedTime = 0;
        }
    }

    public enum KeyCode { A, D, E, W, LeftArrow, RightArrow }

    /// <summary>The host sets the keys held in each frame; a key is down or up when it differs from the last frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();

        public static float GetAxisRaw(string axisName)
        {
            // Only Horizontal is read here, from A, D and the arrows, giving +1, -1 or 0 with 0
            // when both sides are held. Every other axis name returns 0, whereas Unity reads each
            // axis set up in its Input Manager.
            if (axisName != "Horizontal") return 0;
            return (held.Contains(KeyCode.D) || held.Contains(KeyCode.RightArrow) ? 1 : 0)
                - (held.Contains(KeyCode.A) || held.Contains(KeyCode.LeftArrow) ? 1 : 0);
        }

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && last.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public class WaitForFixedUpdate { }

    public class WaitForEndOfFrame { }
}
