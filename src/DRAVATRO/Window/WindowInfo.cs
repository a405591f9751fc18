using UnityEngine;

namespace DRAVATRO.Window
{
    // Container for everything the window system needs to keep track of about the window.
    internal class WindowInfo
    {
        public BaseWindow		m_Window;
        public RectTransform	m_Transform;
        public int				m_Layer;
        public float			m_TimeCreated;
        public WindowID.ID		m_ID;
        /// <summary>
        /// Largest local z found among the window's transforms, used to stack windows in depth.
        /// </summary>
        public float			m_Size;
    }
}
