// Stand-in for the Unity engine's Time and Random: simulated time that the frame loop (Engine) advances,
// and a seedable random source.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static float scaledTime;
        static float realTime;
        static float frameDelta;
        static float fixedStepTime;
        static bool inFixedStep;
        internal static float levelLoadTime;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }

        public static float time
        {
            get { return inFixedStep ? fixedStepTime : scaledTime; }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta * timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return frameDelta; }
        }

        public static float unscaledTime
        {
            get { return realTime; }
        }

        public static float realtimeSinceStartup
        {
            // Here real time is only the sum of the seconds passed to BeginFrame, so it stands
            // still between frames. Unity's realtimeSinceStartup follows the wall clock.
            get { return realTime; }
        }

        public static float fixedTime
        {
            get { return fixedStepTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return scaledTime - levelLoadTime; }
        }

        internal static void BeginFrame(float seconds)
        {
            frameCount++;
            frameDelta = seconds;
            realTime += seconds;
            scaledTime += seconds * timeScale;
        }

        internal static void BeginFixedStep()
        {
            fixedStepTime += fixedDeltaTime;
            inFixedStep = true;
        }

        internal static void EndFixedStep()
        {
            inFixedStep = false;
        }
    }

    public static class Random
    {
        static System.Random source = new System.Random();

        /// <summary>Sets the seed of the random source.</summary>
        public static void InitState(int seed)
        {
            source = new System.Random(seed);
        }

        public static float value
        {
            get { return (float)source.NextDouble(); }
        }

        /// <summary>min inclusive, max exclusive, as Unity's int Range.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : source.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max is never returned, unlike Unity's float Range,
            // which can return max.
            return min + (float)source.NextDouble() * (max - min);
        }

        public static int RandomRange(int min, int max)
        {
            return Range(min, max);
        }
    }
}
