/*
 * Moves a flashlight anchor by dragging within a clamped screen area and sizes a spot light from a
 * progress value. Drag begin and end toggle m_Moving. Each drag position is normalized to viewport
 * space, clamped, converted to world space through the UI camera and applied unless m_HandleLock
 * is set. The light follows the anchor only when UpdateLight runs.
 */
using UnityEngine;

public class LightHandler : MonoBehaviour 
{
    [SerializeField]
    private float m_MinHeight = 0.2f;
    [SerializeField]
    private float m_MaxHeight = 0.9f;

    [SerializeField]
    private FingerInput m_Input;

    [SerializeField]
    private Transform m_SizeTransform;
    private float m_WidthPadding;

    [SerializeField]
    private float m_InitialFlashlightSize = 10;

    [SerializeField]
    private float m_MinFlashLightSize = 2;

    [SerializeField]
    private float m_OffsetY = 1;

    [HideInInspector]
    public Light m_Light;
    [HideInInspector]
    public bool m_HandleLock;
    private Camera m_Camera;
    private bool m_Moving;
    private float m_LightRadius;
    private Rect m_CanvasRect;

    public float LightRatio
    {
        get { return m_LightRadius / m_InitialFlashlightSize; }
    }

    void Awake()
    {
        // Subscribing in Awake requires m_Input to be assigned in the inspector.
        m_Input.BeginDrag_Evt += OnInput_BeginDrag;
        m_Input.Drag_Evt += OnInput_Drag;
        m_Input.EndDrag_Evt += OnInput_EndDrag;
    }

    void Start()
    {
        m_Camera = DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.UICamera;

        // Margin used as the horizontal viewport clamp in OnInput_Drag, derived from the screen
        // width and m_SizeTransform's x position.
        m_WidthPadding = (((float)Screen.width / 200.0f) - m_SizeTransform.position.x)  / 60.0f;
    }

    public void UpdateLight(float i_Progress)
    {
        if (m_Light != null)
        {
            // Linear from the minimum at progress 0 to the initial size at 1: with sizes 10 and 2,
            // progress 0.5 gives 6, and LightRatio then reads 0.6. Max keeps negative progress
            // from going below 2.
            var lightSize = (m_InitialFlashlightSize - m_MinFlashLightSize) * i_Progress + m_MinFlashLightSize;
            m_LightRadius = Mathf.Max(lightSize, m_MinFlashLightSize);
            m_Light.spotAngle = m_LightRadius;
            Vector3 lightPosition = transform.position;
            // With m_OffsetY 1 and radius 6, the light sits 0.62 units above the anchor.
            lightPosition.y += m_OffsetY * m_LightRadius * 0.1f + 0.02f;
            lightPosition.z = -25;
            m_Light.transform.position = lightPosition;
        }
    }

    private void OnInput_BeginDrag(UnityEngine.EventSystems.PointerEventData i_Event)
    {
        m_Moving = true;
    }

    private void OnInput_Drag(UnityEngine.EventSystems.PointerEventData i_Event)
    {
        if (m_Moving && !m_HandleLock)
        {
            Vector3 position = i_Event.position;
            // Viewport fractions: x is kept m_WidthPadding away from both edges, and y stays
            // between 0.2 and 0.9 by default.
            position.x = Mathf.Clamp(position.x / Screen.width, m_WidthPadding, 1f - m_WidthPadding);
            position.y = Mathf.Clamp(position.y / Screen.height, m_MinHeight, m_MaxHeight);

            Vector3 newPosition = m_Camera.ViewportToWorldPoint(position);
            newPosition.z = 0;

            transform.position = newPosition;
        }
    }

    private void OnInput_EndDrag(UnityEngine.EventSystems.PointerEventData i_Event)
    {
        m_Moving = false;
    }
}
