/*
 * Turns a drag that ended close to where it began back into a click. It clears the dragging flag
 * and forwards a pointer-up to the currently tracked EventSelectable button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/**************************************/
public class ButtonScrollHelper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	Vector2 m_StartPos = Vector2.zero;

	public float m_MaxDistance = 150.0f;

	/**************************************/
	public void OnBeginDrag( PointerEventData eventData )
	{
		m_StartPos = eventData.position;
	}

	/**************************************/
	public void OnEndDrag( PointerEventData eventData )
	{
		// The squared distance is compared with m_MaxDistance as given, so the default 150 accepts
		// moves up to about 12.2 pixels.
		if( Vector2.SqrMagnitude( m_StartPos - eventData.position ) < m_MaxDistance )
		{
			eventData.dragging = false;

			if( DRAVATRO.UI.EventSelectable.m_CurrentButton != null )
            {
				DRAVATRO.UI.EventSelectable.m_CurrentButton.OnPointerUp( eventData );
            }
		}
	}
}
