// Stand-in for the Unity engine (UnityEngine.UI.Selectable, UnityEngine.UI.Button): interactable state only.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
    }
}
