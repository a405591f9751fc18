// Stand-in for the Unity engine: Unity's field serialization rules, used by Instantiate, the asset loader and JsonUtility. Internal.
//
// Serialized fields: instance fields, not readonly/const, not [NonSerialized], that are public or
// [SerializeField] (inherited ones included), whose type is serializable: primitives, string, enums,
// UnityEngine.Object references, [Serializable] classes/structs (engine structs such as Vector3 are),
// and arrays / List<T> of those. Dictionaries, interfaces, delegates and other classes are not.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serial
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Unity's serializer allows nesting down to depth 10; here EmptyValue and CopyValue stop
        /// building nested [Serializable] values at depth 7, where CopyValue gives null for a class
        /// and keeps a struct as it is.
        /// </summary>
        internal const int MaxDepth = 7;

        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> list;
            if (s_Fields.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!CanSerialize(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            s_Fields[type] = list;
            return list;
        }

        internal static FieldInfo Field(Type type, string name)
        {
            foreach (FieldInfo f in Fields(type))
                if (f.Name == name) return f;
            return null;
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        internal static bool CanSerialize(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerializeElement(t.GetElementType());
            if (IsList(t)) return CanSerializeElement(t.GetGenericArguments()[0]);
            return CanSerializeElement(t);
        }

        private static bool CanSerializeElement(Type t)
        {
            // decimal counts as serializable here, but Unity does not serialize decimal, so in
            // Unity such a field would not be carried over by Instantiate or JsonUtility.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsList(t) || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            return IsSerializableValue(t);
        }

        // A [Serializable] class or struct, stored by value.
        internal static bool IsSerializableValue(Type t)
        {
            if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string)) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && IsEngineType(t));
        }

        // Unity's serializer never leaves a serialized string, list or [Serializable] class null.
        internal static object EmptyValue(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (!t.IsValueType && IsSerializableValue(t) && depth < MaxDepth)
            {
                object o = Reflect.Create(t);
                FillNulls(o, depth + 1);
                return o;
            }
            return null;
        }

        internal static void FillNulls(object target, int depth)
        {
            if (target == null || IsEngineType(target.GetType())) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.FieldType.IsValueType) continue;
                if (f.GetValue(target) != null) continue;
                object v = EmptyValue(f.FieldType, depth);
                if (v != null) f.SetValue(target, v);
            }
        }

        // Copy of a serialized value: Object references through remap, the rest by value.
        internal static object CopyValue(object v, Type declared, Func<Object, Object> remap, int depth)
        {
            if (v == null) return EmptyValue(declared, depth);
            Object uo = v as Object;
            if (uo != null) return remap != null ? remap(uo) : uo;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (t.IsArray)
            {
                Array src = (Array)v;
                Type et = t.GetElementType();
                Array dst = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), et, remap, depth), i);
                return dst;
            }
            if (IsList(t))
            {
                IList src = (IList)v;
                Type et = t.GetGenericArguments()[0];
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object e in src) dst.Add(CopyValue(e, et, remap, depth));
                return dst;
            }
            if (t.IsValueType && IsEngineType(t)) return v;
            if (!IsSerializableValue(t) || depth >= MaxDepth) return t.IsValueType ? v : null;
            // The copy takes the value's runtime type, so a field declared as a base class but
            // holding a subclass stays a subclass; Unity's serializer, without
            // [SerializeReference], stores it as the declared type and drops the subclass's
            // fields.
            object copy = t.IsValueType ? Reflect.ShallowCopy(v) : Reflect.Create(t);
            CopyFields(v, copy, remap, depth + 1);
            return copy;
        }

        internal static void CopyFields(object src, object dst, Func<Object, Object> remap, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, remap, depth));
        }
    }
}
