// Stand-in for the Unity engine (UnityEngine.Font, UnityEngine.TextMesh): a named font and a text holder, no glyphs.
namespace UnityEngine
{
    public class Font : Object
    {
        public Font() { }
    }

    public class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value; } }
    }
}
