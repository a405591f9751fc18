// Stand-in for the Unity engine (UnityEngine.ScriptableObject): a data asset, built from JSON by the loader.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }
    }
}
