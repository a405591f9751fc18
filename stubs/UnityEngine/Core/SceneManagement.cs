// Stand-in for the Unity engine (UnityEngine.SceneManagement): the active scene and asynchronous scene loads.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Handle;
        private string m_Name;

        internal Scene(int handle, string name) { m_Handle = handle; m_Name = name; }

        public string name { get { return m_Name ?? ""; } }
        public bool isLoaded { get { return m_Handle != 0; } }
    }

    // LoadSceneAsync completes in the next Host.Step: the old scene's root objects (not the
    // DontDestroyOnLoad ones) are destroyed, the new scene becomes active, Host.SceneLoading(name)
    // fills it, then sceneLoaded is raised and the operation is done. While the hook runs, Awake and
    // OnEnable are held; when it returns they run for every active root (pre-order), so a hook that
    // instantiates a container prefab and moves its children to the root (SetParent(null)) gets
    // Unity's scene semantics: Awake sees root objects (DontDestroyOnLoad works) and
    // FindObjectsOfType finds all the scene's active objects.
    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, AsyncOperation>> s_Loads = new List<KeyValuePair<string, AsyncOperation>>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return World.s_ActiveScene; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            s_Loads.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        internal static void ProcessLoads()
        {
            while (s_Loads.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> load = s_Loads[0];
                s_Loads.RemoveAt(0);
                Scene scene = World.ChangeScene(load.Key);
                // As in a Unity scene load, every object of the new scene is in place (roots made,
                // active) before the first Awake: messages are held while the hook builds the scene.
                World.s_DeferActivation = true;
                try
                {
                    if (Host.SceneLoading != null) Host.SceneLoading(load.Key);
                }
                finally
                {
                    World.s_DeferActivation = false;
                }
                foreach (GameObject root in World.s_Roots.ToArray())
                    if (!root.m_Destroyed && root.activeInHierarchy) World.ActivationChanged(root, true);
                if (sceneLoaded != null)
                {
                    try { sceneLoaded(scene, LoadSceneMode.Single); }
                    catch (System.Exception e) { Debug.LogException(e); }
                }
                load.Value.MarkDone();
            }
        }

        internal static void Reset()
        {
            s_Loads.Clear();
            sceneLoaded = null;
        }
    }
}
