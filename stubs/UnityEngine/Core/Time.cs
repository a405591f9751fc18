// Stand-in for the Unity engine (UnityEngine.Time): frame time that advances only in Host.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static double s_Realtime;
        internal static int s_FrameCount;
        internal static float s_DeltaTime;
        internal static float s_FixedDeltaTime = 0.02f;

        public static float deltaTime { get { return s_DeltaTime; } }
        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
        public static float time { get { return (float)s_Time; } }
        /// <summary>
        /// Unity's value follows the real clock; this only returns the stored s_Realtime.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }

        internal static void Reset()
        {
            s_Time = 0;
            s_Realtime = 0;
            s_FrameCount = 0;
            s_DeltaTime = 0f;
            s_FixedDeltaTime = 0.02f;
        }
    }
}
