// Stand-in for the Unity engine: Object.Instantiate (deep copy of a GameObject tree with references remapped). Internal.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool hasParent, bool worldPositionStays,
                                           Vector3 position, Quaternion rotation, bool hasPosition = false)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component) srcGo = ((Component)original).m_GameObject;
            if (srcGo == null) return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            Func<Object, Object> remap = o => { Object c; return map.TryGetValue(o, out c) ? c : o; };
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    Serial.CopyFields(pair.Key, pair.Value, remap, 0);
            }

            Transform t = clone.m_Transform;
            Transform st = srcGo.m_Transform;
            if (Object.IsNull(parent)) parent = null;
            if (hasPosition)
            {
                t.localPosition = position;
                // When a position is given, the parent argument is not applied and the copy
                // becomes a root object, while Unity's Instantiate overload taking position,
                // rotation and parent makes the copy a child of that parent.
                t.m_LocalRotation = rotation;
                World.AddRoot(clone);
            }
            else if (parent == null)
            {
                t.localPosition = st.position;
                t.m_LocalRotation = st.rotation;
                t.m_LocalScale = st.lossyScale;
                World.AddRoot(clone);
            }
            else
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (parent.m_GameObject.m_IsAsset) MarkAsset(clone);
                if (worldPositionStays)
                {
                    t.position = st.position;
                    t.rotation = st.rotation;
                    Vector3 ls = st.lossyScale, ps = parent.lossyScale;
                    t.m_LocalScale = new Vector3(Transform.Div(ls.x, ps.x), Transform.Div(ls.y, ps.y), Transform.Div(ls.z, ps.z));
                }
            }

            if (!clone.m_IsAsset)
            {
                World.RegisterTree(clone);
                if (clone.activeInHierarchy) World.ActivationChanged(clone, true);
            }
            return original is GameObject ? clone : map[original];
        }

        private static void MarkAsset(GameObject go)
        {
            foreach (GameObject g in World.Subtree(go, false)) g.m_IsAsset = true;
        }

        // Bare copy of the tree (objects, components, placement), not yet in the world, fields not copied.
        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                Transform st = c as Transform;
                if (st != null)
                {
                    Transform t = st is RectTransform ? new RectTransform() : new Transform();
                    st.CopyPlacementTo(t);
                    World.AttachTransform(go, t);
                    map[st] = t;
                    continue;
                }
                Component copy = (Component)Reflect.Create(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.m_GameObject.m_Destroyed) continue;
                GameObject cg = CloneTree(child.m_GameObject, map);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        // ScriptableObject: new instance with its serialized fields copied. Other assets (Material,
        // Texture2D ...): memberwise copy whose arrays and collections are copied too.
        private static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is ScriptableObject)
            {
                copy = (Object)Reflect.Create(original.GetType());
                Serial.CopyFields(original, copy, null, 0);
            }
            else
            {
                copy = (Object)Reflect.ShallowCopy(original);
                copy.ResetIdentity();
                for (Type t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(copy);
                        if (v == null) continue;
                        if (v is Array) { f.SetValue(copy, ((Array)v).Clone()); continue; }
                        Type vt = v.GetType();
                        if (vt.IsGenericType && v is IEnumerable && !(v is string))
                        {
                            Type def = vt.GetGenericTypeDefinition();
                            if (def == typeof(List<>) || def == typeof(Dictionary<,>) || def == typeof(HashSet<>))
                                f.SetValue(copy, Activator.CreateInstance(vt, v));
                        }
                    }
                }
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
