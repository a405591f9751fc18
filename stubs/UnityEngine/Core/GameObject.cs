// Stand-in for the Unity engine (UnityEngine.GameObject): hierarchy node with active state, tag, layer and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;          // part of a loaded template (prefab asset): never in the world
        internal int m_SceneHandle;       // meaningful on root objects only
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            SetName(name);
            World.AttachTransform(this, new Transform());
            World.AddRoot(this);
        }

        // Bare object (no transform yet, not in the world): used by the loader and the cloner.
        internal GameObject(string name, bool isAsset)
        {
            SetName(name);
            m_IsAsset = isAsset;
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any integer is stored here, while Unity rejects layers outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any tag string is accepted here, and null or empty becomes "Untagged", while Unity
            // throws for a tag that is not defined in the project.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy { get { return !m_IsAsset && ActiveChain; } }

        // Active ignoring the asset flag (component searches on prefab assets behave as on scene objects).
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) World.ActivationChanged(this, now);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return World.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)Search.InChildren(this, typeof(T), includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)Search.InParent(this, typeof(T), false);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Component c in Search.AllInChildren(this, typeof(T), includeInactive)) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Component c in Search.AllInParent(this, typeof(T), includeInactive)) list.Add((T)(object)c);
            return list.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            bool found = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
                if (Messages.Find(c.GetType(), methodName) != null)
                {
                    found = true;
                    Messages.Call(c, methodName);
                }
            }
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- static search ----

        public static GameObject Find(string name)
        {
            return World.FindActive(name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined just gives null here, while Unity throws.
            foreach (GameObject go in World.AllObjects())
                if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // The object gets a MeshFilter and a MeshRenderer but no mesh and no collider, while
            // Unity's CreatePrimitive also assigns the primitive's mesh and adds a matching
            // collider.
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            return go;
        }
    }
}
