/*
 * A tray item the player drags onto the blueprint. Start hooks FingerInput drag events and reads
 * the UI camera. While dragging, the item follows the finger in world space at z 0, and OnTaken
 * and OnReleased notify listeners when a drag starts and ends. A blocked item is drawn at half
 * alpha and does not start moving.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;

public class FredsTrapObject : TrayItem
{
    private Camera m_Camera;
    [SerializeField] private RectTransform m_RectTransform;
    [SerializeField] private Animator m_Animator;
    [SerializeField] private FingerInput m_Input;
    [SerializeField] private Image m_Image;
    /// <summary>
    /// Set by FredsTrapManager.PlaceObject to the slot this object was dropped on.
    /// </summary>
    [HideInInspector] public BlueprintObject m_Match;
    /// <summary>
    /// Stays -1 until assigned; FredsTrapManager.CorrectMatch uses it as the slot key.
    /// </summary>
    public int m_ID = -1;
    public int m_TrayIndex = -1;
    private bool m_Moving = false;
    private bool m_Blocked = false;

    public System.Action<FredsTrapObject> OnTaken;
    public System.Action<FredsTrapObject> OnReleased;

    #region Properties
    public RectTransform RectTransform
    {
        get { return m_RectTransform; }
    }

    public Animator Animator
    {
        get { return m_Animator; }
    }

    public Image Image
    {
        get { return m_Image; }
    }

    public bool Blocked
    {
        get { return m_Blocked; }
        set { Block(value); }
    }
    #endregion

    #region Methods
    private void Start()
    {
        m_Camera = WindowManager.Instance.UICamera;

        m_Input.BeginDrag_Evt += new FingerInput.CallbackEvent (OnDrag_Begin);
        m_Input.Drag_Evt += new FingerInput.CallbackEvent (OnDrag);
        m_Input.EndDrag_Evt += new FingerInput.CallbackEvent (OnDrag_End);
    }

    public void SetSprite(Sprite i_Sprite)
    {
        Init(i_Sprite.name, i_Sprite);
    }

    public void SetColor(Color i_Color)
    {
        m_Image.color = i_Color;
    }

    /// <summary>
    /// Only alpha changes, to 0.5 when blocked or 1 otherwise; the RGB values are kept.
    /// </summary>
    private void Block(bool i_Block)
    {
        float newAlpha = 1;
        if (i_Block)
            newAlpha = 0.5f;

        Color c = m_Image.color;
        c.a = newAlpha;

        m_Image.color = c;
        m_Blocked = i_Block;
    }

    #region Input
    private void OnDrag_Begin(UnityEngine.EventSystems.PointerEventData i_Event)
    {
        // A blocked item ignores the start of the drag, so OnDrag does nothing without m_Moving.
        // OnDrag_End still raises OnReleased for it.
        if (!m_Blocked)
        {
			AudioManager.Instance.Play(AudioID_Global.mg_fredstrap_object_pickup, null);
            m_Moving = true;
            if (OnTaken != null)
                OnTaken.Invoke(this);
        }
    }

    private void OnDrag(UnityEngine.EventSystems.PointerEventData i_Event)
    {
        if (m_Moving)
        {
            Vector3 position = i_Event.position;
            // Pixels are converted to viewport units; for example, x 540 on a 1080-wide screen
            // becomes 0.5.
            position.x = position.x / Screen.width;
            position.y = position.y / Screen.height;

            Vector3 worldPosition = m_Camera.ViewportToWorldPoint(position);

            // Flattened to z 0 so the item stays on the same plane regardless of camera depth.
            worldPosition.z = 0;
            transform.position = worldPosition;
        }
    }

    private void OnDrag_End(UnityEngine.EventSystems.PointerEventData i_Event)
    {
        m_Moving = false;

        if (OnReleased != null)
            OnReleased.Invoke(this);
    }

    /// <summary>
    /// Has the same effect as a real drag end, for releases triggered from code.
    /// </summary>
    public void OnDrag_EndForced()
    {
        m_Moving = false;

        if (OnReleased != null)
            OnReleased.Invoke(this);
    }

    #endregion
    #endregion
}
