// Stand-in for the Unity engine (UnityEngine.Input, UnityEngine.Screen): keys and pointer given by the Host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        internal static bool s_PendingMouseUp;
        internal static bool s_MouseUp;
        internal static Vector3 s_MousePosition;

        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
        /// <summary>
        /// True only in the frame after Host.Key, as GetKeyDown is; in Unity, GetKey stays true
        /// while the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        internal static void BeginFrame()
        {
            s_Keys.Clear();
            s_Keys.UnionWith(s_PendingKeys);
            s_PendingKeys.Clear();
            s_MouseUp = s_PendingMouseUp;
            s_PendingMouseUp = false;
        }

        internal static void EndFrame()
        {
            s_Keys.Clear();
            s_MouseUp = false;
        }

        internal static void Reset()
        {
            s_PendingKeys.Clear();
            s_Keys.Clear();
            s_PendingMouseUp = false;
            s_MouseUp = false;
            s_MousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed here, unlike Unity, which reports the real screen size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }
}
