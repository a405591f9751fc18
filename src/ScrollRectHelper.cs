/*
 * Snaps a Unity ScrollRect to evenly spaced child panels. Setup must run before the navigation
 * methods: it counts the content's children, spaces the panels evenly from 0 to 1 in normalized
 * scroll space, hooks UpdatePanel to scroll changes and builds one dot per panel. Setting
 * m_Target, setting m_NormalizedTarget, SetPanel, GoToNext/GoToPrevious, edge clicks and drag
 * release all set a target position and the m_StartReposition flag. Update then eases the
 * ScrollRect toward that target each frame and also reports content motion. Every change of
 * current panel goes through SetCurrentPanel, which raises m_OnPanelChanged and swaps the dot
 * sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DRAVATRO;
using DRAVATRO.Audio;

public class ScrollRectHelper : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    public enum Direction
    {
        HORIZONTAL,
        VERTICAL
    }

    public delegate void Callback();
    public delegate void PositionCallback(Vector2 i_DeltaPos);
    public delegate void PanelCallback(int i_PreviousPanel, int i_CurrentPanel);

    /// <summary>
    /// Raised when Update's easing reaches its target, and also when a drag cancels a reposition
    /// while m_StopRepositionOnDrag is set.
    /// </summary>
    public Callback m_OnRepositionComplete;
    /// <summary>
    /// Receives the content's anchored-position change since the previous frame, and only when that
    /// change is non-zero.
    /// </summary>
    public PositionCallback m_OnMotion;
    public PanelCallback m_OnPanelChanged;

    [TooltipAttribute("Auto Center when the minimum velocity has been reached. (Set to 0 for instant auto center)")]
    public float m_MinVelocityThreshold;

    [HeaderAttribute("SCROLL RECT")]
    public bool m_EnableAutoCenter = true;
    /// <summary>
    /// Horizontal release speed above which OnEndDrag snaps in the direction of travel instead of
    /// to the nearest panel.
    /// </summary>
    public float m_RecenterVelocityThreshold = 100;
    /// <summary>
    /// Multiplied by Time.deltaTime to give the per-frame Lerp factor. For example, 5 at 60 fps
    /// covers about 8% of the remaining distance each frame.
    /// </summary>
    public float m_ScrollRepositionSpeed = 5;
    /// <summary>
    /// Distance in normalized units at which easing counts as finished, because a Lerp never lands
    /// exactly on its target.
    /// </summary>
    public float m_ScrollRepositionThreshold = 0.1f;
    /// <summary>
    /// -1 means no target. Because Update checks this after m_Target, any other value overrides a
    /// child target.
    /// </summary>
    public float m_NormalizedTarget = -1;
    public RectTransform m_Content;
    /// <summary>
    /// Its sibling index picks the panel, and Update recomputes it every frame until the reposition
    /// finishes and clears it.
    /// </summary>
    public GameObject m_Target;
    /// <summary>
    /// Fraction of the width at each side where a tap goes to the previous or the next panel.
    /// </summary>
    public float m_ClickPercentage = 0.25f;
    public bool m_StopRepositionOnDrag;
    [HeaderAttribute("NEXT/PREVIOUS")]
    public bool m_EnableNextPrevious;
    [Enum(typeof(RenneVan.AudioID_Global))]
    [HeaderAttribute("Sound")]
    public string m_SlideSound;
    [HeaderAttribute("DOTS")]
    public bool m_EnableDots;
    public GameObject m_DotPrefab;
    public Transform m_DotsTransform;
    public Sprite m_SelectedDot;
    public Sprite m_UnselectedDot;

    /// <summary>
    /// Starts at -1 so the first SetCurrentPanel call always counts as a change.
    /// </summary>
    private int m_CurrentPanel = -1;
    private RectTransform m_ScrollRectTransform;
    private Direction m_Direction;
    private bool m_HasBeenInitialized;
    private bool m_StartReposition;
    private bool m_HasBeenClicked;
    public int CurrentPanel { get { return m_CurrentPanel; } }
    public ScrollRect ScrollRect { get { return m_ScrollRect; } }
    public RectTransform Content { get { return m_ScrollRect.content; } }
    public int m_ItemCount;
    private int m_PreviousPanel;
    private Vector2 m_DeltaPos;
    public Vector2 DeltaPosition { get { return m_DeltaPos; } }
    private Vector2 m_PreviousPosition;
    private float m_TargetScrollPosition;
    /// <summary>
    /// Equals 1/(count-1), so with 5 panels it is 0.25 and panel 2 sits at 0.5. A finite value
    /// needs at least two children.
    /// </summary>
    private float m_GapPercentage;
    private float m_CurrentVelocity;
    private float m_ItemWidth;
    private float m_TotalPadding;
    private float m_Spacing;
    private List<Image> m_DotsList = new List<Image>();
    private ScrollRect m_ScrollRect;
    private GameObject m_CreatedDot;

    /// <summary>
    /// OnEnable runs after Awake and uses m_ScrollRect, so the components must be cached here.
    /// </summary>
    private void Awake()
    {
        SetComponents();
    }

    private void OnEnable()
    {
        // Drops any leftover target and inertia when the object is re-enabled.
        m_TargetScrollPosition = 0;
        m_ScrollRect.velocity = Vector2.zero;
    }

    private void Update()
    {
        // If there's a target, set target position
        if (m_Target != null)
        {
            m_StartReposition = true;

            // Set target
            m_TargetScrollPosition = m_Target.transform.GetSiblingIndex() * m_GapPercentage;
        }

        if (m_NormalizedTarget != -1)
        {
            m_StartReposition = true;
            m_TargetScrollPosition = m_NormalizedTarget;
        }

        // Check if repositition should start
        if (m_StartReposition)
        {
            float currentPanel;
            if (m_Direction == Direction.HORIZONTAL)
            {
                m_ScrollRect.horizontalNormalizedPosition = Mathf.Lerp(m_ScrollRect.horizontalNormalizedPosition, m_TargetScrollPosition, m_ScrollRepositionSpeed * Time.deltaTime);
                m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp(m_ScrollRect.horizontalNormalizedPosition, 0, 1);
                currentPanel = m_ScrollRect.horizontalNormalizedPosition;
            }
            else
            {
                m_ScrollRect.verticalNormalizedPosition = Mathf.Lerp(m_ScrollRect.verticalNormalizedPosition, m_TargetScrollPosition, m_ScrollRepositionSpeed * Time.deltaTime);
                m_ScrollRect.verticalNormalizedPosition = Mathf.Clamp(m_ScrollRect.verticalNormalizedPosition, 0, 1);
                currentPanel = m_ScrollRect.verticalNormalizedPosition;
            }

            // Finishes within the threshold (for example, 0.46 against a target of 0.5 with
            // threshold 0.1), or when the clamped position sits at either end and cannot move
            // further.
            if (Mathf.Abs(currentPanel - m_TargetScrollPosition) <= m_ScrollRepositionThreshold || currentPanel >= 1 || currentPanel <= 0)
            {
                // Clears every request source; otherwise m_Target or m_NormalizedTarget would
                // restart the easing on the next frame.
                m_StartReposition = false;
                m_HasBeenClicked = false;
                m_Target = null;
                m_NormalizedTarget = -1;
                if (m_OnRepositionComplete != null)
                    m_OnRepositionComplete();
            }
        }

        // Measured on the content itself, so drags, inertia and the easing all show up as motion.
        m_DeltaPos.x = m_Content.anchoredPosition.x - m_PreviousPosition.x;
        m_DeltaPos.y = m_Content.anchoredPosition.y - m_PreviousPosition.y;
        if (m_DeltaPos.sqrMagnitude > 0)
            if (m_OnMotion != null)
                m_OnMotion(m_DeltaPos);

        m_PreviousPosition = m_Content.anchoredPosition;
    }

    /// <summary>
    /// Records the old panel, raises the callback only on a real change, and selects the dot whose
    /// index matches. An index outside the dot list leaves every dot unselected.
    /// </summary>
    private void SetCurrentPanel(int i_Current)
    {
        m_PreviousPanel = m_CurrentPanel;
        m_CurrentPanel = i_Current;

        if (m_PreviousPanel != m_CurrentPanel)
            if (m_OnPanelChanged != null)
                m_OnPanelChanged(Mathf.Clamp(m_PreviousPanel, 0, m_PreviousPanel), m_CurrentPanel);

        if (m_EnableDots)
            for (int i = 0; i < m_DotsList.Count; i++)
                m_DotsList[i].sprite = (i == i_Current) ? m_SelectedDot : m_UnselectedDot;
    }

    /// <summary>
    /// Listener for onValueChanged, which passes the normalized position; only x is read. Each
    /// panel owns half a gap on either side: with a gap of 0.25, x = 0.6 falls in (0.375, 0.625]
    /// and selects panel 2.
    /// </summary>
    private void UpdatePanel(Vector2 i_Position)
    {
        for (int i = 0; i < m_ItemCount; i++)
            if (i_Position.x > i * m_GapPercentage - m_GapPercentage * 0.5f && i_Position.x <= i * m_GapPercentage + m_GapPercentage * 0.5f)
                if (!(i == m_CurrentPanel))
                    SetCurrentPanel(i);
    }

    /// <summary>
    /// Instant mode writes the position and panel at once; otherwise Update eases toward the target
    /// set below.
    /// </summary>
    private void SetPanelPercentage(int i_Panel, bool i_Instant = false)
    {
        if (i_Instant)
        {
            if (m_Direction == Direction.HORIZONTAL)
                m_ScrollRect.horizontalNormalizedPosition = i_Panel * m_GapPercentage;
            else
                m_ScrollRect.verticalNormalizedPosition = i_Panel * m_GapPercentage;

            SetCurrentPanel(i_Panel);
        }
        else
        {
            m_StartReposition = true;
        }

        m_TargetScrollPosition = i_Panel * m_GapPercentage;
    }

    /// <summary>
    /// Invoked by name from Reset, so renaming it requires updating that string.
    /// </summary>
    private void ResetDelay()
    {
        m_ScrollRect.horizontalNormalizedPosition = 0;
        m_ScrollRect.verticalNormalizedPosition = 0;
        m_ScrollRect.velocity = Vector2.zero;
    }

    // Set up ScrollRectSnap with the proper values
    public void Setup()
    {
        // Lets Setup work even when Awake has not yet cached the components.
        if (!m_HasBeenInitialized)
            SetComponents();

        m_ItemCount = m_Content.childCount;
        m_GapPercentage = 1.0f / (m_ItemCount - 1);
        // From here on, scrolling keeps m_CurrentPanel in step through UpdatePanel.
        m_ScrollRect.onValueChanged.AddListener(UpdatePanel);

        // The content must carry a HorizontalLayoutGroup; its padding and spacing feed the pixel
        // math in SetPosition.
        HorizontalLayoutGroup _HorizLayout = m_Content.GetComponent<HorizontalLayoutGroup>();
        m_TotalPadding = _HorizLayout.padding.left + _HorizLayout.padding.right; // Padding amounts
        m_Spacing = _HorizLayout.spacing;

        if (m_Content.childCount > 0)
        {
            // Takes the first child's minimum width as the width of every panel.
            m_ItemWidth = m_Content.GetChild(0).GetComponent<LayoutElement>().minWidth;

            if (m_EnableDots)
            {
                // Dot i is created in step with panel i, which is how SetCurrentPanel matches them
                // up.
                for (int i = 0; i < m_ItemCount; i++)
                {
                    // Create a dot
                    m_CreatedDot = Instantiate(m_DotPrefab);
                    m_CreatedDot.transform.SetParent(m_DotsTransform, false);
                    m_DotsList.Add(m_CreatedDot.GetComponent<Image>());
                }
            }

            // Set the current selected item
            SetCurrentPanel(0);

            // Set the position to the first panel
            m_ScrollRect.horizontalNormalizedPosition = 0;
            m_ScrollRect.verticalNormalizedPosition = 0;
        }
    }

    /// <summary>
    /// Moves the content in pixels. For example, width 200, spacing 20, padding 40 and panel 3 give
    /// 2*220-40 = 400, clamped to the scrollable range. The value is then negated so the content
    /// shifts left, and y is kept.
    /// </summary>
    public void SetPosition(int i_Panel, float i_Offset = 0)
    {
        m_DeltaPos.x = (i_Panel - 1) * (m_ItemWidth + m_Spacing) - m_TotalPadding;
        m_DeltaPos.x += i_Offset;
        m_DeltaPos.x = Mathf.Clamp(m_DeltaPos.x, 0, m_Content.sizeDelta.x - m_ScrollRectTransform.sizeDelta.x);
        m_DeltaPos.y = m_Content.anchoredPosition.y;
        m_Content.anchoredPosition = -m_DeltaPos;
    }

    public void SetPanel(int i_Panel, bool i_Instant = false)
    {
        // Out-of-range indices are ignored silently.
        if (i_Panel < 0 || i_Panel >= m_ItemCount)
            return;

        // Set current panel
        SetCurrentPanel(i_Panel);

        // Set the scroll rect
        SetPanelPercentage(i_Panel, i_Instant);

        // If it was instant, the panel is already at the right position
        if (i_Instant)
            m_PreviousPosition = m_Content.anchoredPosition;
    }

    public void SetComponents()
    {
        m_HasBeenInitialized = true;
        m_ScrollRect = GetComponent<ScrollRect>();
        m_ScrollRectTransform = m_ScrollRect.GetComponent<RectTransform>();

        if (m_Content == null)
            m_Content = m_ScrollRect.content;

        // When both axes are enabled, horizontal wins.
        m_Direction = (m_ScrollRect.horizontal) ? Direction.HORIZONTAL : Direction.VERTICAL;
        m_PreviousPosition = m_Content.anchoredPosition;
    }

    public void Reset(bool i_Instant = false)
    {
        if (i_Instant)
            ResetDelay();
        else
            Invoke("ResetDelay", 0.02f);
    }

    /// <summary>
    /// Based on the tracked panel, not on the raw scroll position.
    /// </summary>
    public bool MinLimitReached()
    {
        return (m_CurrentPanel == 0);
    }

    public bool MaxLimitReached()
    {
        return (m_CurrentPanel == m_ItemCount - 1);
    }

    /// <summary>
    /// Animated mode sets a target for Update. Direct mode writes the horizontal position, and
    /// UpdatePanel then updates the current panel.
    /// </summary>
    public void GoToNext(bool directMove = false)
    {
        if (m_CurrentPanel < m_ItemCount - 1)
        {
            if (!directMove)
            {
                m_TargetScrollPosition = (m_CurrentPanel + 1) * m_GapPercentage;
                m_StartReposition = true;
            }
            else
            {
                m_ScrollRect.horizontalNormalizedPosition = (m_CurrentPanel + 1) * m_GapPercentage;
            }
        }
    }

    public void GoToPrevious(bool directMove = false)
    {
        if (m_CurrentPanel > 0)
        {
            if (!directMove)
            {
                m_TargetScrollPosition = (m_CurrentPanel - 1) * m_GapPercentage;
                m_StartReposition = true;
            }
            else
            {
                m_ScrollRect.horizontalNormalizedPosition = (m_CurrentPanel - 1) * m_GapPercentage;
            }
        }
    }

    /// <summary>
    /// Only taps that move 10 pixels or less count. For example, x = 200 on a rect 1000 wide gives
    /// 0.2, which is at or below 0.25, so the tap goes to the previous panel.
    /// </summary>
    public void OnPointerClick(PointerEventData i_EventData)
    {
        if (m_EnableNextPrevious)
        {
            // If the movement was minimum
            if ((i_EventData.pressPosition - i_EventData.position).magnitude <= 10)
            {
                // Get the normalized position
                float _NormalizedPos = i_EventData.position.x / m_ScrollRectTransform.rect.width;

                // If it's the next or the previous click
                if (_NormalizedPos <= m_ClickPercentage)
                {
                    // Stops OnEndDrag from overriding this navigation with its own snap.
                    m_HasBeenClicked = true;
                    m_StartReposition = true;
                    GoToPrevious();
                }
                else if (_NormalizedPos >= 1.0f - m_ClickPercentage)
                {
                    m_HasBeenClicked = true;
                    m_StartReposition = true;
                    GoToNext();
                }
            }
        }
    }

    /// <summary>
    /// With m_StopRepositionOnDrag set, a drag cancels any pending reposition and reports it as
    /// complete. With auto-center on, any drag past 2 pixels hands control back to the finger.
    /// </summary>
    public void OnBeginDrag(PointerEventData i_EventData)
    {
        if (m_StopRepositionOnDrag)
        {
            m_NormalizedTarget = -1;
            m_StartReposition = false;

            if (m_OnRepositionComplete != null)
                m_OnRepositionComplete();
        }

        if (m_EnableAutoCenter)
        {
            if ((i_EventData.pressPosition - i_EventData.position).magnitude > 2)
            {
                m_StartReposition = false;
                m_HasBeenClicked = false;
            }
        }
    }

    public void OnEndDrag(PointerEventData i_EventData)
    {
        if (m_EnableAutoCenter && !m_HasBeenClicked)
        {
            // Center on a panel depending on the current speed
            if (m_ScrollRect.velocity.x > m_RecenterVelocityThreshold)
            {
                AudioManager.Instance.Play(m_SlideSound);

                // Set through SetCurrentPanel, so the panel-changed callback and dot update fire
                // here.
                SetCurrentPanel(Mathf.Clamp(Mathf.FloorToInt(CurrentApproxPanel()), 0, m_ItemCount - 1));
                SetPanelPercentage(m_CurrentPanel);
            }
            else if (m_ScrollRect.velocity.x < -m_RecenterVelocityThreshold)
            {
                AudioManager.Instance.Play(m_SlideSound);

                SetCurrentPanel(Mathf.Clamp(Mathf.CeilToInt(CurrentApproxPanel()), 0, m_ItemCount - 1));
                SetPanelPercentage(m_CurrentPanel);
            }
            else
            {
                SetCurrentPanel(Mathf.Clamp(Mathf.RoundToInt(CurrentApproxPanel()), 0, m_ItemCount - 1));
                SetPanelPercentage(m_CurrentPanel);
            }

            if (!m_StopRepositionOnDrag)
                m_StartReposition = true;
        }
    }

    /// <summary>
    /// Divides the horizontal position by the gap to get a fractional index; for example, 0.6 with
    /// 5 panels gives 2.4.
    /// </summary>
    private float CurrentApproxPanel()
    {
        float percentage = m_ScrollRect.horizontalNormalizedPosition;
        float sizePerPercentage = 1.0f / (m_ItemCount - 1.0f);

        return percentage / sizePerPercentage;
    }
}
