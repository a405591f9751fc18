// Stand-in for the Unity engine (UnityEngine.Object): names, fake-null after destruction, Instantiate, Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceID;

        internal int m_InstanceID;
        internal bool m_Destroyed;        // really destroyed: compares equal to null
        internal bool m_DestroyPending;   // Destroy() called, happens at the end of the frame
        private string m_Name = "";

        /// <summary>
        /// Instance IDs here count up from 1 for every object, unlike Unity, where objects made at
        /// run time get negative IDs.
        /// </summary>
        public Object() { m_InstanceID = ++s_NextInstanceID; }

        internal void ResetIdentity()
        {
            m_InstanceID = ++s_NextInstanceID;
            m_Destroyed = false;
            m_DestroyPending = false;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        public int GetInstanceID() { return m_InstanceID; }

        /// <summary>
        /// Only stored here, and HideFlags has just None and DontSave, unlike Unity, whose flags
        /// enum also has HideInHierarchy, HideInInspector and others.
        /// </summary>
        public HideFlags hideFlags { get; set; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return this == o;
        }

        public override int GetHashCode() { return m_InstanceID; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // ---- creation ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Instantiate(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, true, instantiateInWorldSpace, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, false, false, position, rotation, true);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        // ---- destruction ----

        public static void Destroy(Object obj)
        {
            World.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            World.Destroy(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            World.DontDestroyOnLoad(target);
        }

        // ---- search ----

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in World.FindObjects(typeof(T))) result.Add((T)o);
            return result.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return World.FindObjects(type).ToArray();
        }
    }

    // Editor save flags; no scene is saved here.
    public enum HideFlags { None, DontSave }
}
