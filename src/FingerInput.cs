/**************************************/
/**************************************/

using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/**************************************/
/**************************************/

public class FingerInput
	: MonoBehaviour
	, IPointerDownHandler
	, IPointerUpHandler
	, IPointerClickHandler
	, IBeginDragHandler
	, IDragHandler
	, IEndDragHandler
{
	/**************************************/
	/**************************************/
	
	public enum SwipeType
	{
		None,
		Up,
		Right,
		Down,
		Left,
	}
	
	/// <summary>
	/// Signature of the single-event callbacks; each one receives the PointerEventData of the
	/// EventSystem call that raised it.
	/// </summary>
	public delegate void	CallbackEvent( PointerEventData i_Event );

	/**************************************/
	/**************************************/
	
	public bool	m_AllowMovingTaps;
	/// <summary>
	/// When true, TouchThrough returns null and no pointer event is forwarded to a FingerInput
	/// behind this one.
	/// </summary>
	public bool	m_SwallowTouches = true;

	/// <summary>
	/// Tap_Evt is raised from OnPointerUp, not OnPointerClick, when the release meets both tap
	/// limits.
	/// </summary>
	public CallbackEvent	Tap_Evt;
	public CallbackEvent	Down_Evt;
	public CallbackEvent	Up_Evt;
	public CallbackEvent	BeginDrag_Evt;
	public CallbackEvent	Drag_Evt;
	public CallbackEvent	EndDrag_Evt;
	/// <summary>
	/// Press_Evt is raised by Update on every frame while the pointer stays down, not once per
	/// press.
	/// </summary>
	public CallbackEvent	Press_Evt;
    /// <summary>
    /// Raised from Update on every frame the pointer is down and the drag is past m_DragResistance,
    /// so one swipe can report many times.
    /// </summary>
    public Action<PointerEventData, SwipeType> Swipe_Evt = null;
    
	/// <summary>
	/// Minimum drag as a fraction of the screen size on the dominant axis; 0.025 on a screen 1080
	/// pixels wide is 27 pixels horizontally.
	/// </summary>
	[Range(0f, 1f)]
	public float m_DragResistance = 0.025f;
	/// <summary>
	/// A release counts as a tap only within m_MaxTapDistance pixels of the down position and
	/// within m_MaxTapTime seconds of the press.
	/// </summary>
	protected float	m_MaxTapDistance	= 1;
	protected float	m_MaxTapTime		= 0.4f;

	/**************************************/
	/**************************************/

	Vector2					m_DownPosition;
	float					m_DownTime;

	bool					m_PointerDown;
	/// <summary>
	/// Event data kept from OnPointerDown for Press_Evt and OnSwipeMove, and cleared in
	/// OnPointerUp.
	/// </summary>
	PointerEventData		m_PointerData;

	Vector2 m_PreviousDelta;

	private Vector2 m_StartDragPosition;

	/**************************************/
	/**************************************/

	void Start()
	{
		// Multiplies the tap radius, so the default of 1 pixel becomes 100 when moving taps are
		// allowed.
		if ( m_AllowMovingTaps )
			m_MaxTapDistance *= 100f;
	}

	//-----------------------------------------

	void Update()
	{
		// Polls only while a pointer is down, because Press_Evt and Swipe_Evt need a call on every
		// frame rather than on EventSystem callbacks.
		if ( m_PointerDown )
		{
			bool l_NoValidEvent = false;

			if ( Press_Evt != null )
			{
				Press_Evt( m_PointerData );
				l_NoValidEvent = true;
			}

            if(Swipe_Evt != null)
            {
                OnSwipeMove();
                l_NoValidEvent = true;
            }

			// With neither per-frame callback set there is nothing to poll, so the flag is
			// cleared; OnPointerUp still uses m_DownPosition and m_DownTime to detect taps.
			if ( !l_NoValidEvent )
			{
				m_PointerDown = false;
			}
		}
	}

	/**************************************/
	/**************************************/
	
	public void OnPointerDown( PointerEventData i_EventData )
	{
		m_DownTime		= Time.time;
		m_DownPosition	= i_EventData.position;

		m_PointerDown	= true;
		m_PointerData	= i_EventData;

		if ( Down_Evt != null )
		{
			Down_Evt( i_EventData );
		}

        if (Swipe_Evt != null)
        {
            OnSwipeStart();
        }

		// Forwarding comes after this object's own callbacks, so the object in front reacts first.
		FingerInput l_TouchThrough = TouchThrough( i_EventData );
		if ( l_TouchThrough != null )
		{
			l_TouchThrough.OnPointerDown( i_EventData );
		}
	}

	//-----------------------------------------
	
	public void OnPointerUp( PointerEventData i_EventData )
	{
		m_PointerDown	= false;
		m_PointerData	= null;

		if ( Up_Evt != null )
		{
			Up_Evt( i_EventData );
		}
		
		// With the defaults, a release 0.8 pixels away after 0.3 s is a tap, while one 2 pixels
		// away or after 0.5 s is not.
		if (		(i_EventData.position - m_DownPosition).magnitude <= m_MaxTapDistance
			&&	(Time.time - m_DownTime) <= m_MaxTapTime
			&&	Tap_Evt != null )
		{
			Tap_Evt( i_EventData );
		}

		FingerInput l_TouchThrough = TouchThrough( i_EventData );
		if ( l_TouchThrough != null )
		{
			l_TouchThrough.OnPointerUp( i_EventData );
		}
	}

	//-----------------------------------------

	public void OnPointerClick( PointerEventData i_EventData )
	{
		// useless as we already treat taps in up
	}

	//-----------------------------------------

	public void OnBeginDrag( PointerEventData i_EventData )
	{
		if ( BeginDrag_Evt != null )
		{
			BeginDrag_Evt( i_EventData );
		}

		FingerInput l_TouchThrough = TouchThrough( i_EventData );
		if ( l_TouchThrough != null )
		{
			l_TouchThrough.OnBeginDrag( i_EventData );
		}
	}

	//-----------------------------------------

	public void OnDrag( PointerEventData i_EventData )
	{
		if ( Drag_Evt != null )
		{
			Drag_Evt( i_EventData );
		}

		FingerInput l_TouchThrough = TouchThrough( i_EventData );
		if ( l_TouchThrough != null )
		{
			l_TouchThrough.OnDrag( i_EventData );
		}
	}

	//-----------------------------------------

	public void OnEndDrag( PointerEventData i_EventData )
	{
		if ( EndDrag_Evt != null )
		{
			EndDrag_Evt( i_EventData );
		}

		FingerInput l_TouchThrough = TouchThrough( i_EventData );
		if ( l_TouchThrough != null )
		{
			l_TouchThrough.OnEndDrag( i_EventData );
		}
	}

    //-----------------------------------------

    public void OnSwipeStart()
    {
        // Swipes are measured from the down position, not from the previous frame.
        m_StartDragPosition = m_PointerData.position;
    }

    //-----------------------------------------
    
    private bool IsDragLongEnough(Vector3 i_Drag)
    {
        float l_XDrag = Mathf.Abs(i_Drag.x);
        float l_YDrag = Mathf.Abs(i_Drag.y);

        // Only the dominant axis counts: a drag of (30, 10) on a 1000 by 800 screen gives 30 /
        // 1000 = 0.03, which passes the default 0.025.
        float l_DragForComput = (l_XDrag >= l_YDrag) ? l_XDrag : l_YDrag;
        float l_ScreenSize = (l_XDrag >= l_YDrag) ? Screen.width : Screen.height;

        float l_Difference = l_DragForComput / l_ScreenSize;

        return (l_Difference >= m_DragResistance);
    }

    //-----------------------------------------
    
    public void OnSwipeMove()
    {
        Vector3 l_Drag = m_PointerData.position - m_StartDragPosition;

        if (IsDragLongEnough(l_Drag))
        {

            // Ties go to the horizontal axis, and a zero component counts as positive, so an exact
            // diagonal reports Right or Up.
            if (Mathf.Abs(l_Drag.x) >= Mathf.Abs(l_Drag.y))
            {
                if (l_Drag.x >= 0f)
                {
                    Swipe_Evt(m_PointerData, SwipeType.Right);
                }
                else
                {
                    Swipe_Evt(m_PointerData, SwipeType.Left);
                }
            }
            else
            {
                if (l_Drag.y >= 0f)
                {
                    Swipe_Evt(m_PointerData, SwipeType.Up);
                }
                else
                {
                    Swipe_Evt(m_PointerData, SwipeType.Down);
                }
            }
        }
    }
    /**************************************/
    /**************************************/

    private FingerInput TouchThrough( PointerEventData i_EventData )
	{
		if ( m_SwallowTouches )
			return null;

		FingerInput l_Result = null;

		var l_Hover = i_EventData.hovered;
		// Null or destroyed entries are removed in place from the event's own hovered list, so
		// later handlers also see the trimmed list.
		for ( int i = l_Hover.Count - 1; i >= 0; --i )
		{
			if ( l_Hover[ i ] == null )
				l_Hover.RemoveAt( i );
		}

		// Sorting by world z and then by name makes the choice repeatable; the loop returns the
		// FingerInput with the smallest z that is still greater than this object's z.
		l_Hover = l_Hover.OrderBy( o => o.transform.position.z ).ThenBy( o => o.name ).ToList();

		for ( int i = 0; i < l_Hover.Count; ++i )
		{
			l_Result = l_Hover[ i ].GetComponent<FingerInput>();

			if ( l_Result != null )
			{
				if ( l_Hover[ i ].transform.position.z > this.transform.position.z )
				{
					return l_Result;
				}
			}
		}

		return null;
	}

	/**************************************/
	/**************************************/
}
