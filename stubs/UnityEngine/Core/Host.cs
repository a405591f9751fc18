// Stand-in for the Unity engine: the host side (player and tests) that steps frames and delivers input. No script calls it.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        private static string s_DataPath;
        private static string s_AssetsPath;
        private static double s_FixedAccumulator;
        private static PointerEventData s_Press;

        // Application.persistentDataPath (default: <cwd>/data).
        public static string DataPath
        {
            get { return s_DataPath ?? (s_DataPath = Path.Combine(Directory.GetCurrentDirectory(), "data")); }
            set { s_DataPath = value; PlayerPrefs.Reset(); }
        }

        // Folder holding Resources/ and ServerData/ (default: <program folder>/Assets if it exists, else
        // the first "Assets" folder found walking up from the working folder).
        public static string AssetsPath
        {
            get { return s_AssetsPath ?? (s_AssetsPath = FindAssets()); }
            set { s_AssetsPath = value; AssetLoader.Reset(); }
        }

        // Called by SceneManager after the old scene is unloaded and the new one is active, before sceneLoaded.
        public static Action<string> SceneLoading { get; set; }

        // The URLs given to Application.OpenURL, oldest first.
        public static readonly List<string> OpenedUrls = new List<string>();

        // The calls made to the native side (AndroidJavaClass/AndroidJavaObject.CallStatic), oldest first.
        public static readonly List<(string ClassName, string Method, object[] Args)> NativeCalls = new List<(string, string, object[])>();

        // Told each of the device's outputs as it happens, a line each (an opened address, a native
        // plug-in call, an analytics event); a setting, kept by Reset.
        public static Action<string> Output { get; set; }

        // All root objects: the scene's and the DontDestroyOnLoad ones.
        public static IEnumerable<GameObject> Roots { get { return World.s_Roots.ToArray(); } }

        private static string FindAssets()
        {
            string beside = Path.Combine(AppContext.BaseDirectory, "Assets");
            if (Directory.Exists(beside)) return beside;
            for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "Assets");
                if (Directory.Exists(candidate)) return candidate;
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        // Clears the world: every object (DontDestroyOnLoad ones too), the scene, time, input, pending
        // coroutines/invokes/loads, the PlayerPrefs cache, the loaded templates, OpenedUrls and NativeCalls.
        // DataPath, AssetsPath, SceneLoading and Output are settings and are kept.
        public static void Reset()
        {
            Scheduler.Reset();
            World.Reset();
            Scheduler.Reset();
            SceneManager.Reset();
            AssetLoader.Reset();
            PlayerPrefs.Reset();
            Input.Reset();
            Time.Reset();
            Physics2D.Reset();
            Random.InitState(0);
            EventSystem.current = null;
            OpenedUrls.Clear();
            NativeCalls.Clear();
            s_FixedAccumulator = 0;
            s_Press = null;
        }

        // One frame: scene loads, pending Starts, FixedUpdate (as many as fit), Update, coroutines and
        // Invokes, LateUpdate, destruction of what was Destroyed, end-of-frame waits; then time advances.
        public static void Step(float dt = 1f / 30f)
        {
            Time.s_FrameCount++;
            Time.s_DeltaTime = dt;
            Input.BeginFrame();
            SceneManager.ProcessLoads();
            World.RunStarts();

            s_FixedAccumulator += dt;
            float fixedDt = Time.s_FixedDeltaTime > 0f ? Time.s_FixedDeltaTime : 0.02f;
            while (s_FixedAccumulator >= fixedDt - 1e-6)
            {
                s_FixedAccumulator -= fixedDt;
                Time.s_DeltaTime = fixedDt;
                World.Broadcast("FixedUpdate");
                Physics2D.Step(fixedDt);
            }
            Time.s_DeltaTime = dt;

            World.Broadcast("Update");
            Scheduler.Tick();
            World.Broadcast("LateUpdate");
            World.ProcessPendingDestroy();
            Scheduler.EndOfFrame();
            Input.EndFrame();
            Time.s_Time += dt;
            Time.s_Realtime += dt;
        }

        // Steps frames of the default length until that much time has passed.
        public static void Wait(float seconds)
        {
            const float dt = 1f / 30f;
            int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < frames; i++) Step(dt);
        }

        // Object at a hierarchy path from any root ("Windows/X/Y"), active or not.
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Trim('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? "" : path.Substring(slash + 1);
            foreach (GameObject root in World.s_Roots)
            {
                if (root.m_Destroyed || root.name != first) continue;
                Transform t = rest.Length == 0 ? root.m_Transform : root.m_Transform.Find(rest);
                if (t != null) return t.m_GameObject;
            }
            return null;
        }

        // A message from the native side, as Unity's UnitySendMessage(objectName, methodName, message):
        // each script on the active object of that name gets its method of that name taking one string.
        public static void SendNative(string objectName, string methodName, string message)
        {
            GameObject go = GameObject.Find(objectName);
            if (go == null)
            {
                Debug.LogError("SendMessage: object " + objectName + " not found!");
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Destroyed && c is MonoBehaviour) Messages.Call(c, methodName, message);
        }

        // Input.GetKeyDown(k) / GetKey(k) are true during the next frame only.
        public static void Key(KeyCode k) { Input.s_PendingKeys.Add(k); }

        // The application is paused/resumed or loses/gains focus: OnApplicationPause(bool) /
        // OnApplicationFocus(bool) is sent to every enabled behaviour on an active object, as Unity does.
        public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

        public static void Focus(bool focused) { SendToAll("OnApplicationFocus", focused); }

        private static void SendToAll(string message, bool value)
        {
            foreach (Behaviour b in World.s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_EnableCalled && b is MonoBehaviour) Messages.Call(b, message, value);
        }

        // ---- pointer events, delivered as Unity's ExecuteEvents does: to the first object from go
        // upward that has an active, enabled handler of that interface (all such handlers on it) ----

        private static Vector2 ScreenCentre { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

        private static PointerEventData NewEvent(GameObject go, Vector2 position)
        {
            PointerEventData e = new PointerEventData(EventSystem.current);
            e.position = position;
            e.pressPosition = position;
            RaycastResult hit = new RaycastResult();
            hit.gameObject = go;
            e.pointerCurrentRaycast = hit;
            e.pointerPressRaycast = hit;
            // The pointer enters the object and its parents (Unity's hovered list, which
            // FingerInput's touch-through searches).
            for (Transform t = go != null ? go.m_Transform : null; t != null; t = t.m_Parent) e.hovered.Add(t.m_GameObject);
            return e;
        }

        // As Unity's input module: nothing is reached while the scene's EventSystem is disabled, and a
        // world object (a 2D collider under no canvas) only through an enabled camera's Physics2DRaycaster
        // where the cameras have one.
        private static bool Reaches(GameObject go)
        {
            foreach (EventSystem es in Object.FindObjectsOfType<EventSystem>())
                if (!es.enabled) return false;
            if (go.GetComponent<Collider2D>() == null || go.GetComponentInParent<Canvas>() != null) return true;
            bool raycasters = false;
            foreach (Camera c in Camera.allCameras)
            {
                Physics2DRaycaster r = c.GetComponent<Physics2DRaycaster>();
                if (r == null) continue;
                if (r.enabled) return true;
                raycasters = true;
            }
            return !raycasters;
        }

        private static bool Deliver<T>(GameObject go, PointerEventData e, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            if (Object.IsNull(go) || !Reaches(go)) return false;
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
            {
                List<T> handlers = new List<T>();
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    T h = c as T;
                    if (h == null || c.m_Destroyed || !t.m_GameObject.activeInHierarchy) continue;
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.m_Enabled) continue;
                    handlers.Add(h);
                }
                if (handlers.Count == 0) continue;
                foreach (T h in handlers)
                {
                    try { call(h, e); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
                return true;
            }
            return false;
        }

        public static void PointerDown(GameObject go)
        {
            PointerDownAt(go, ScreenCentre);
        }

        private static bool PointerDownAt(GameObject go, Vector2 position)
        {
            s_Press = NewEvent(go, position);
            Input.s_MousePosition = new Vector3(position.x, position.y, 0f);
            return Deliver<IPointerDownHandler>(go, s_Press, (h, e) => h.OnPointerDown(e));
        }

        public static void PointerUp(GameObject go)
        {
            PointerUpAt(go);
        }

        private static bool PointerUpAt(GameObject go)
        {
            PointerEventData e = s_Press ?? NewEvent(go, ScreenCentre);
            e.delta = Vector2.zero;
            Input.s_PendingMouseUp = true;
            bool delivered = Deliver<IPointerUpHandler>(go, e, (h, ev) => h.OnPointerUp(ev));
            return delivered;
        }

        public static void Click(GameObject go)
        {
            ClickAt(go);
        }

        private static bool ClickAt(GameObject go)
        {
            PointerEventData e = s_Press ?? NewEvent(go, ScreenCentre);
            s_Press = null;
            return Deliver<IPointerClickHandler>(go, e, (h, ev) => h.OnPointerClick(ev));
        }

        // Down, up and click on the object; true if any handler received one of them.
        public static bool Tap(GameObject go)
        {
            bool down = PointerDownAt(go, ScreenCentre);
            bool up = PointerUpAt(go);
            bool click = ClickAt(go);
            return down || up || click;
        }

        // Down at `from`, a frame, begin-drag, `steps` drag moves towards `to` with a frame after each,
        // end-drag and up (no click, as Unity after a drag).
        public static void Drag(GameObject go, Vector2 from, Vector2 to, int steps)
        {
            if (steps < 1) steps = 1;
            PointerDownAt(go, from);
            PointerEventData e = s_Press;
            Step();
            e.dragging = true;
            Deliver<IBeginDragHandler>(go, e, (h, ev) => h.OnBeginDrag(ev));
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
                e.delta = p - e.position;
                e.position = p;
                Input.s_MousePosition = new Vector3(p.x, p.y, 0f);
                Deliver<IDragHandler>(go, e, (h, ev) => h.OnDrag(ev));
                Step();
            }
            Deliver<IEndDragHandler>(go, e, (h, ev) => h.OnEndDrag(ev));
            e.dragging = false;
            PointerUpAt(go);
            s_Press = null;
        }
    }
}
