/*
 * Scrolls a tray's containers along one axis. Each physics step it either drifts them at a
 * constant speed or, after a drag ends, glides them by the last drag delta, which shrinks by 10%
 * per step. A drag moves the containers directly and cancels any glide. Positions change before
 * Tray.FixedUpdate runs its bounds check, so a looping container that leaves the collider is moved
 * back in the same step.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(FingerInput))]
public class ScrollableTray : Tray {

	public bool m_IsUI;
	public bool m_IsHorizontal;

	/// <summary>
	/// True while a glide after a drag is running. OnEndDrag sets it, and it is cleared when the
	/// delta has decayed or a new drag starts.
	/// </summary>
	protected bool m_UpdateDelta;

	private FingerInput m_Input;
	private float m_CurrentDelta;
	/// <summary>
	/// Holds the sign opposite to the last drag delta, so FixedUpdate can tell when the decaying
	/// delta has come within 0.1 of zero.
	/// </summary>
	private float m_Direction = 1.0f;
	public float m_ScrollPerSecond = 50.0f;

	protected virtual void Start () {
		m_Input = GetComponent<FingerInput>();
		m_Input.Drag_Evt += OnDrag;
		m_Input.EndDrag_Evt += OnEndDrag;
	}

	protected override void FixedUpdate() {
		if (!m_UpdateDelta) {
			Vector3 old = Vector3.zero;
			foreach (TrayItemContainer container in m_Containers) {
				old = container.transform.localPosition;
				if (m_IsHorizontal) {
					container.transform.localPosition = new Vector3(old.x + m_ScrollPerSecond * Time.deltaTime, old.y, old.z);
				} else {
					container.transform.localPosition = new Vector3(old.x, old.y + m_ScrollPerSecond * Time.deltaTime, old.z);
				}
			}
		} else {
			Vector3 delta = Vector3.zero;
			if (m_IsHorizontal) delta.x = m_CurrentDelta;
			if (!m_IsHorizontal) delta.y = m_CurrentDelta;

			foreach (TrayItemContainer container in m_Containers) {
				container.transform.localPosition += delta;
			}

			m_CurrentDelta *= 0.9f;
			// For example, a delta of -5 with direction 1 becomes -4.5, then -4.05, and so on, and
			// the glide stops after 38 steps, when it first rises above -0.1. A final delta of
			// exactly 0 gets direction -1 and stops on the first step.
			if ((m_CurrentDelta > -0.1f && m_Direction == 1f) || (m_CurrentDelta < 0.1f && m_Direction == -1f)) {
				m_UpdateDelta = false;
			}
		}
		base.FixedUpdate();
	}

	protected virtual void OnDrag(PointerEventData i_EventData) {
		m_UpdateDelta = false;
		var newDelta = new Vector3(i_EventData.delta.x, i_EventData.delta.y, 0);
		if (!m_IsUI) {
			// For world-space trays, the pixel delta is passed through the main camera's viewport
			// mapping, taken relative to the origin, and then divided by the screen size.
			newDelta = Camera.main.ViewportToWorldPoint(newDelta) - Camera.main.ViewportToWorldPoint(Vector3.zero);
			newDelta = new Vector3(newDelta.x / Screen.width, newDelta.y / Screen.height, 0.0f);
		}
		if (m_IsHorizontal) {
			newDelta = new Vector3(newDelta.x, 0, 0);
			m_CurrentDelta = newDelta.x;
		} else {
			newDelta = new Vector3(0, newDelta.y, 0);
			m_CurrentDelta = newDelta.y;
		}
		
		foreach (TrayItemContainer container in m_Containers) {
			container.transform.localPosition += new Vector3(newDelta.x, newDelta.y, 0);
		}
	}

	protected virtual void OnEndDrag(PointerEventData i_EventData) {
		if(m_CurrentDelta < 0) {
			m_Direction = 1.0f;
		} else {
			m_Direction = -1.0f;
		}
		m_UpdateDelta = true;
	}
}
