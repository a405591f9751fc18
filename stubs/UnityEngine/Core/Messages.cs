// Stand-in for the Unity engine: messages by name (Awake, Update, SendMessage, Invoke ...) and component search. Internal.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most-derived method of that name taking argCount parameters, public or not.
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (s_Cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length != argCount) continue;
                    found = m;
                    break;
                }
                if (found != null) break;
            }
            s_Cache[key] = found;
            return found;
        }

        internal static MethodInfo Find(Type type, string name) { return Find(type, name, 0); }

        internal static object Call(Component target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }
    }

    internal static class Reflect
    {
        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // Instance through its parameterless constructor (any visibility), else uninitialised.
        internal static object Create(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                try { return ctor.Invoke(null); }
                catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            }
            object o = RuntimeHelpers.GetUninitializedObject(type);
            Object uo = o as Object;
            if (uo != null) { uo.ResetIdentity(); uo.name = ""; }
            return o;
        }

        internal static object ShallowCopy(object o) { return s_MemberwiseClone.Invoke(o, null); }
    }

    internal static class Search
    {
        internal static Component InChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.ActiveChain) return null;
            Component c = go.GetComponent(type);
            if (c != null) return c;
            foreach (Transform t in go.m_Transform.m_Children)
            {
                c = InChildren(t.m_GameObject, type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        internal static List<Component> AllInChildren(GameObject go, Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectChildren(go, type, includeInactive, list);
            return list;
        }

        private static void CollectChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.ActiveChain) return;
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform t in go.m_Transform.m_Children) CollectChildren(t.m_GameObject, type, includeInactive, list);
        }

        internal static Component InParent(GameObject go, Type type, bool includeInactive)
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
            {
                GameObject g = t.m_GameObject;
                if (!includeInactive && !g.ActiveChain) continue;
                Component c = g.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        internal static List<Component> AllInParent(GameObject go, Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
            {
                GameObject g = t.m_GameObject;
                if (!includeInactive && !g.ActiveChain) continue;
                foreach (Component c in g.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }
    }
}
