// Stand-in for the Unity engine (UnityEngine.TextAsset): a text file under Resources, loaded as it is.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
}
