// Stand-in for the Unity engine (UnityEngine.Camera): an orthographic camera model over Screen.width/height, no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private float m_NearClipPlane = 0.3f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }

        public float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        private static List<Camera> Enabled()
        {
            List<Camera> list = new List<Camera>();
            foreach (Camera c in Object.FindObjectsOfType<Camera>())
                if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                List<Camera> list = Enabled();
                foreach (Camera c in list)
                    if (c.gameObject.tag == "MainCamera") return c;
                // This falls back to any enabled camera when none is tagged MainCamera, while
                // Unity's Camera.main gives null then.
                return list.Count > 0 ? list[0] : null;
            }
        }

        public static Camera[] allCameras { get { return Enabled().ToArray(); } }

        /// <summary>
        /// This is always orthographic, while a perspective camera in Unity maps through its field
        /// of view.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = m_OrthographicSize * 2f;
            Vector3 local = new Vector3((position.x - 0.5f) * h * aspect, (position.y - 0.5f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            float h = m_OrthographicSize * 2f;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (h * aspect) + 0.5f, local.y / h + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            // This uses the whole screen, not the camera's viewport rect as Unity does.
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 vp = ScreenToViewportPoint(pos);
            vp.z = m_NearClipPlane;
            return new Ray(ViewportToWorldPoint(vp), transform.rotation * Vector3.forward);
        }
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] private float m_SpotAngle = 30f;

        public float spotAngle { get { return m_SpotAngle; } set { m_SpotAngle = value; } }
    }
}
