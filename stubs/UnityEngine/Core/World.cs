// Stand-in for the Unity engine: the world (roots, scenes, activation, lifecycle, destruction). Internal.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class World
    {
        internal const int DontDestroyHandle = -1;

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        internal static readonly List<Behaviour> s_PendingStart = new List<Behaviour>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static Scene s_ActiveScene = new Scene(1, "");
        private static int s_NextSceneHandle = 1;

        // ---- structure ----

        internal static void AttachTransform(GameObject go, Transform t)
        {
            t.m_GameObject = go;
            go.m_Transform = t;
            go.m_Components.Insert(0, t);
        }

        internal static void AddRoot(GameObject go)
        {
            go.m_SceneHandle = s_ActiveScene.m_Handle;
            if (!go.m_IsAsset) s_Roots.Add(go);
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!s_Roots.Remove(go)) return;
            s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), go);
        }

        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, t.m_Parent)) return;
            for (Transform q = p; q != null; q = q.m_Parent)
                if (ReferenceEquals(q, t)) { Debug.LogError("SetParent: a transform can't be its own ancestor."); return; }

            GameObject go = t.m_GameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = t.position;
            Quaternion wr = t.rotation;
            Vector3 ws = t.lossyScale;
            int sceneHandle = t.root.m_GameObject.m_SceneHandle;

            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else s_Roots.Remove(go);

            t.m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(t);
            }
            else
            {
                go.m_SceneHandle = sceneHandle;
                if (!go.m_IsAsset) s_Roots.Add(go);
            }

            if (worldPositionStays)
            {
                t.position = wp;
                t.rotation = wr;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                t.m_LocalScale = new Vector3(Transform.Div(ws.x, ps.x), Transform.Div(ws.y, ps.y), Transform.Div(ws.z, ps.z));
            }

            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive) ActivationChanged(go, nowActive);
        }

        // Replaces a GameObject's Transform by a RectTransform (as AddComponent<RectTransform> does in Unity).
        internal static RectTransform MakeRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rt = old as RectTransform;
            if (rt != null) return rt;
            rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_Parent = old.m_Parent;
            old.CopyPlacementTo(rt);
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
            old.m_Children.Clear();
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        // requireOthers: add the [RequireComponent] types first (runtime AddComponent); the loader
        // doesn't, as a prefab lists all its components.
        internal static Component AddComponent(GameObject go, Type type, bool requireOthers = true)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: can't add component of type " + (type == null ? "null" : type.FullName));
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) return MakeRectTransform(go);
                return go.m_Transform;
            }
            foreach (RequireComponent req in requireOthers ? type.GetCustomAttributes(typeof(RequireComponent), true) : new object[0])
            {
                foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t == null || t.IsAbstract || go.GetComponent(t) != null) continue;
                    AddComponent(go, t);
                }
            }
            // [DisallowMultipleComponent] is not checked, so a second copy of such a component is
            // added here, where Unity refuses to add it and logs an error.
            Component c = (Component)Reflect.Create(type);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (!go.m_IsAsset)
            {
                Register(c);
                Behaviour b = c as Behaviour;
                if (b != null && go.activeInHierarchy) Activate(b);
            }
            return c;
        }

        internal static void Register(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null) s_Behaviours.Add(b);
        }

        internal static void RegisterTree(GameObject go)
        {
            foreach (GameObject g in Subtree(go, false))
                foreach (Component c in g.m_Components) Register(c);
        }

        // Pre-order list of the subtree; onlyActiveSelf: don't descend into objects with activeSelf false.
        internal static List<GameObject> Subtree(GameObject go, bool onlyActiveSelf)
        {
            List<GameObject> list = new List<GameObject>();
            Collect(go, onlyActiveSelf, list);
            return list;
        }

        // The first object is always taken (its own flag is what changed).
        private static void Collect(GameObject go, bool onlyActiveSelf, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.m_Transform.m_Children.ToArray())
                if (!onlyActiveSelf || c.m_GameObject.m_ActiveSelf) Collect(c.m_GameObject, onlyActiveSelf, list);
        }

        // ---- lifecycle ----

        // Set while Host.SceneLoading builds a scene: objects get Awake/OnEnable together afterwards.
        internal static bool s_DeferActivation;

        internal static void Activate(Behaviour b)
        {
            if (s_DeferActivation) return;
            GameObject go = b.m_GameObject;
            if (b.m_Destroyed || go == null || !go.activeInHierarchy) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Messages.Call(b, "Awake");
                if (b.m_Destroyed || !go.activeInHierarchy) return;
            }
            if (b.m_Enabled && !b.m_EnableCalled)
            {
                b.m_EnableCalled = true;
                Messages.Call(b, "OnEnable");
                if (!b.m_Started && !b.m_StartQueued)
                {
                    b.m_StartQueued = true;
                    s_PendingStart.Add(b);
                }
            }
        }

        internal static void Deactivate(Behaviour b)
        {
            if (!b.m_EnableCalled) return;
            b.m_EnableCalled = false;
            Messages.Call(b, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (GameObject g in Subtree(go, true))
            {
                if (active)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null) Activate(b);
                    }
                }
                else
                {
                    Scheduler.StopAllOn(g);
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null) Deactivate(b);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (go == null || !go.activeInHierarchy) return;
            if (b.m_Enabled) Activate(b);
            else Deactivate(b);
        }

        internal static void RunStarts()
        {
            for (int guard = 0; guard < 100 && s_PendingStart.Count > 0; guard++)
            {
                Behaviour[] list = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (Behaviour b in list)
                {
                    b.m_StartQueued = false;
                    if (b.m_Destroyed || b.m_Started || !b.m_EnableCalled) continue;
                    b.m_Started = true;
                    Messages.Call(b, "Start");
                }
            }
        }

        // Calls a message on every started, enabled, active behaviour that has it.
        internal static void Broadcast(string message)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Destroyed || !b.m_Started || !b.m_EnableCalled) continue;
                if (Messages.Find(b.GetType(), message, 0) == null) continue;
                Messages.Call(b, message);
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, bool immediate)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
            GameObject asGo = obj as GameObject ?? (obj is Component ? ((Component)obj).m_GameObject : null);
            if (asGo != null && asGo.m_IsAsset) { Debug.LogError("Destroying assets is not permitted (" + obj.name + ")."); return; }
            if (immediate) { DestroyNow(obj); return; }
            if (obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            s_PendingDestroy.Add(obj);
        }

        internal static void ProcessPendingDestroy()
        {
            for (int guard = 0; guard < 100 && s_PendingDestroy.Count > 0; guard++)
            {
                Object[] list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            Component c = obj as Component;
            if (c != null) { DestroyComponent(c); return; }
            obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) ActivationChanged(go, false);
            List<GameObject> all = Subtree(go, false);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.m_Awoken && !b.m_Destroyed && !g.m_IsAsset)
                    {
                        b.m_Awoken = false;
                        Messages.Call(b, "OnDestroy");
                    }
                }
            }
            Transform t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else s_Roots.Remove(go);
            t.m_Parent = null;
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) Forget(c);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform) return;
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                Deactivate(b);
                if (b.m_Awoken && c.m_GameObject != null && !c.m_GameObject.m_IsAsset)
                {
                    b.m_Awoken = false;
                    Messages.Call(b, "OnDestroy");
                }
            }
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            Forget(c);
        }

        private static void Forget(Component c)
        {
            c.m_Destroyed = true;
            Behaviour b = c as Behaviour;
            if (b != null) s_Behaviours.Remove(b);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) Scheduler.StopAll(mb);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).m_GameObject;
            if (Object.IsNull(go) || go.m_IsAsset) return;
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_SceneHandle = DontDestroyHandle;
        }

        // ---- scenes ----

        internal static Scene ChangeScene(string name)
        {
            int old = s_ActiveScene.m_Handle;
            foreach (GameObject root in s_Roots.ToArray())
                if (root.m_SceneHandle == old) DestroyNow(root);
            s_ActiveScene = new Scene(++s_NextSceneHandle, name);
            return s_ActiveScene;
        }

        // ---- search ----

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in s_Roots.ToArray())
                foreach (GameObject g in Subtree(root, false))
                    yield return g;
        }

        internal static GameObject FindActive(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? "" : path.Substring(slash + 1);
                foreach (GameObject root in s_Roots)
                {
                    if (root.m_Destroyed || root.name != first) continue;
                    Transform t = rest.Length == 0 ? root.m_Transform : root.m_Transform.Find(rest);
                    if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                }
                return null;
            }
            foreach (GameObject g in AllObjects())
                if (g.activeInHierarchy && g.name == name) return g;
            return null;
        }

        internal static List<Object> FindObjects(Type type)
        {
            List<Object> list = new List<Object>();
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject g in AllObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (wantGo) list.Add(g);
                foreach (Component c in g.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        // ---- reset ----

        internal static void Reset()
        {
            // OnDestroy handlers may create objects: repeat a few times, then drop whatever is left.
            for (int guard = 0; guard < 5 && s_Roots.Count > 0; guard++)
            {
                foreach (GameObject root in s_Roots.ToArray())
                {
                    try { DestroyNow(root); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            foreach (GameObject root in s_Roots)
                foreach (GameObject g in Subtree(root, false)) { g.m_Destroyed = true; foreach (Component c in g.m_Components) c.m_Destroyed = true; }
            foreach (Behaviour b in s_Behaviours) b.m_Destroyed = true;
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
            s_DeferActivation = false;
            s_ActiveScene = new Scene(++s_NextSceneHandle, "");
        }
    }
}
