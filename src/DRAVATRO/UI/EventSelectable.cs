using UnityEngine;
using UnityEngine.EventSystems;

namespace DRAVATRO.UI
{
	/// <summary>
	/// Pointer-driven selectable, the base of EventButton. It tracks the button currently held
	/// down (m_CurrentButton) and its visual state (Normal, Pressed, Disabled), raising
	/// OnButtonStateChange on every change.
	///
	/// A press is completed on pointer up: releasing over the pressed button without dragging is
	/// a click and runs DoClick. A release while dragging (the pointer went on to scroll a list)
	/// only ends the press and keeps m_CurrentButton, so ButtonScrollHelper can hand the release
	/// back with dragging cleared when the drag was short. The click message that the event
	/// system sends after such a release is then ignored, so one tap clicks once; a click with no
	/// press before it (sent on its own) clicks.
	///
	/// A disabled button, or one under a CanvasGroup that is not interactable (a window in its
	/// intro or outro), ignores the pointer.
	///
	/// Serialized field (prefabs): m_Disabled (bool, the starting value of disabled).
	/// </summary>
	public abstract class EventSelectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		#region Types
		public enum ButtonState
		{
			Normal,
			Pressed,
			Disabled,
		}

		public delegate void ButtonStateChange(ButtonState i_NewState);
		#endregion

		#region Member variables
		/// <summary>
		/// The button held down, or last released while dragging; null when none.
		/// </summary>
		public static EventSelectable m_CurrentButton = null;

		public event ButtonStateChange OnButtonStateChange;

		[SerializeField]
		private bool m_Disabled = false;

		private ButtonState m_State = ButtonState.Normal;
		private bool m_IgnoreNextClick = false;
		#endregion

		#region Properties
		/// <summary>
		/// A disabled button ignores the pointer and shows the Disabled state.
		/// </summary>
		public bool disabled
		{
			get { return m_Disabled; }
			set
			{
				m_Disabled = value;
				if (m_Disabled && ReferenceEquals(m_CurrentButton, this))
				{
					m_CurrentButton = null;
				}
				SetState(m_Disabled ? ButtonState.Disabled : ButtonState.Normal);
			}
		}

		#endregion

		#region Unity methods
		protected virtual void Awake()
		{
			// The starting state is set without raising the event: listeners subscribe in Start.
			m_State = m_Disabled ? ButtonState.Disabled : ButtonState.Normal;
		}

		protected virtual void OnDisable()
		{
			m_IgnoreNextClick = false;
			if (ReferenceEquals(m_CurrentButton, this))
			{
				m_CurrentButton = null;
			}
			if (m_State == ButtonState.Pressed)
			{
				SetState(ButtonState.Normal);
			}
		}

		protected virtual void OnDestroy()
		{
			if (ReferenceEquals(m_CurrentButton, this))
			{
				m_CurrentButton = null;
			}
		}
		#endregion

		#region Pointer events
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			m_IgnoreNextClick = false;
			if (!CanBeUsed())
			{
				return;
			}

			m_CurrentButton = this;
			SetState(ButtonState.Pressed);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (!ReferenceEquals(m_CurrentButton, this))
			{
				return;
			}

			if (m_State == ButtonState.Pressed)
			{
				SetState(m_Disabled ? ButtonState.Disabled : ButtonState.Normal);
			}

			if (eventData != null && eventData.dragging)
			{
				return;
			}

			m_CurrentButton = null;
			m_IgnoreNextClick = true;

			if (CanBeUsed() && IsOver(eventData))
			{
				DoClick();
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (m_IgnoreNextClick)
			{
				m_IgnoreNextClick = false;
				return;
			}

			if (CanBeUsed())
			{
				DoClick();
			}
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// What a click does; EventButton runs its events. (Not named OnClick: targets get their
		/// handlers by message name, and a button's own object may hold an OnClick handler.)
		/// </summary>
		protected abstract void DoClick();

		protected void SetState(ButtonState i_State)
		{
			if (m_State == i_State)
			{
				return;
			}

			m_State = i_State;
			if (OnButtonStateChange != null)
			{
				OnButtonStateChange(i_State);
			}
		}

		/// <summary>
		/// Not disabled, and no CanvasGroup above (or on) this object turns interaction off.
		/// </summary>
		protected bool CanBeUsed()
		{
			if (m_Disabled)
			{
				return false;
			}

			CanvasGroup[] l_Groups = GetComponentsInParent<CanvasGroup>(false);
			for (int i = 0; i < l_Groups.Length; ++i)
			{
				if (!l_Groups[i].interactable)
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// True when the pointer is released over this object or one of its children, or when the
		/// event does not say where the pointer is.
		/// </summary>
		private bool IsOver(PointerEventData i_EventData)
		{
			if (i_EventData == null)
			{
				return true;
			}

			GameObject l_Over = i_EventData.pointerCurrentRaycast.gameObject;
			if (l_Over == null)
			{
				return true;
			}

			for (Transform l_Transform = l_Over.transform; l_Transform != null; l_Transform = l_Transform.parent)
			{
				if (l_Transform == transform)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
