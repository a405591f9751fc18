/*
 * Controls a draggable item on the belt that can be pulled out of its container, put back, hidden
 * inside a box, or dropped off the belt's end, raising a delegate at each of those points. A drag
 * empties the container at its start, follows the pointer in world space, and at its end either
 * returns the item if it is near enough or sends it off screen through MoveTo, whose callback
 * raises OnSnackRemoved. While the item is boxed, its collider and first child are disabled until
 * the box's explode callback restores them. m_InputBlocked gates the drag handlers and the box
 * tap: falling off sets it, and Reset and unboxing clear it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DRAVATRO;
using DRAVATRO.Audio;
using TutorialSystem;

public class Snack : TrayItem
{
	public delegate void BoxRemovedFromSnack(Snack snack);

	public delegate void SnackEaten(Snack snack);

	public delegate void SnackFellOffConveyor(Snack snack);

	public delegate void SnackRemovedFromConveyor(Snack snack);

	public int m_Index = -1;

	public bool m_BadItem;

	public bool m_InputBlocked;

	public SnackRemovedFromConveyor OnSnackRemoved;

	public SnackEaten OnSnackEaten;

	public SnackFellOffConveyor OnSnackLeftConveyor;

	public BoxRemovedFromSnack OnBoxRemovedFromSnack;

	[SerializeField] private Collider2D m_Collider;
	[SerializeField] private Transform m_FxTransform;
	[SerializeField] private ResourcesAsset m_BadSnackFX;

	private SnackBox m_Box;
	/// <summary>
	/// Set at drag start and read at drag end to decide between returning the item and removing it.
	/// </summary>
	private TrayItemContainer m_LinkedContainer;
	/// <summary>
	/// World-space distance from the container beyond which a released drag removes the item.
	/// </summary>
	private float m_DragDistanceToRemove;
	private Animator m_Animator;

	public bool IsBoxed { get { return m_Box != null; } }
	public float DragDistanceToRemove { set { m_DragDistanceToRemove = value; } }
	public SnackBox Box { get { return m_Box; } }

	void Start()
	{
		// Requires FingerInput and Animator components on the same object.
		FingerInput inputComponent = GetComponent<FingerInput>();
		inputComponent.BeginDrag_Evt += new FingerInput.CallbackEvent(OnBeginDrag);
		inputComponent.Drag_Evt += new FingerInput.CallbackEvent(OnDrag);
		inputComponent.EndDrag_Evt += new FingerInput.CallbackEvent(OnEndDrag);
		m_Animator = GetComponent<Animator>();
		// Falls back to the shared controller named "Snack" when the prefab has none.
		if (m_Animator.runtimeAnimatorController == null)
		{
			m_Animator.runtimeAnimatorController = Singleton<MiscData>.Instance.GetAnimator("Snack");
		}

		if (m_BadSnackFX != null && m_FxTransform != null)
		{
			// The effect is parented under m_FxTransform and its local transform is reset, so it
			// sits exactly on that anchor.
			GameObject badItemFX = m_BadSnackFX.Instantiate<GameObject>(m_FxTransform, true);
			badItemFX.transform.localPosition = Vector3.zero;
			badItemFX.transform.localEulerAngles = Vector3.zero;
			badItemFX.transform.localScale = Vector3.one;
		}
	}

	void Update()
	{
	}

	public void FallOffConveyor()
	{
		//We block input and remove the object from its parent
		m_InputBlocked = true;
		// Unparenting stops the item from moving with its container.
		transform.SetParent(null);

		if (OnSnackLeftConveyor != null)
		{
			OnSnackLeftConveyor(this);
		}

		// OnSnackLeftConveyor fires before the OUT animation is triggered.
		GetEaten();
	}

	public void PutIntoBox(SnackBox i_BoxPrefab)
	{
		// A second call while the item is already boxed does nothing.
		if (m_Box == null)
		{
			SnackBox box = Object.Instantiate(i_BoxPrefab, transform);

			box.m_BoxedSnack = this;
			box.OnExploded += OnBoxExploded;
			// While boxed, the item's own collider and first child are disabled.
			m_Collider.enabled = false;
			m_Box = box;
			transform.GetChild(0).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Restores what boxing, falling, dragging and tinting change, and empties any container still
	/// holding the item.
	/// </summary>
	public void Reset()
	{
		//Setting the scale to normal since when we change par the scale is scaled to the par
		transform.localScale = Vector3.one;
		transform.rotation = Quaternion.identity;
		m_Collider.enabled = true;
		m_InputBlocked = false;
		transform.GetChild(0).gameObject.SetActive(true);
		GetComponentInChildren<SpriteRenderer>().color = Color.white;

		SnackBox box = GetComponentInChildren<SnackBox>();

		if (box != null)
		{
			Destroy(box.gameObject);
		}

		m_LinkedContainer = GetComponentInParent<TrayItemContainer>();

		if (m_LinkedContainer != null)
		{
			m_LinkedContainer.RemoveItem();
		}
	}

	protected void OnBeginDrag(PointerEventData i_EventData)
	{
		if (!m_InputBlocked)
		{
			// The container is emptied at drag start so the belt no longer treats the slot as
			// occupied. It is remembered for the drop decision.
			m_LinkedContainer = GetComponentInParent<TrayItemContainer>();

			if (m_LinkedContainer != null)
			{
				m_LinkedContainer.RemoveItem();
			}

			if (OnSnackLeftConveyor != null)
			{
				OnSnackLeftConveyor(this);
			}
		}
	}

	protected void OnDrag(PointerEventData i_EventData)
	{
		if (!m_InputBlocked)
		{
			// Dividing pixels by screen size gives viewport coordinates. For example, (540,960) on
			// a 1080x1920 screen becomes (0.5,0.5), the centre.
			Vector3 viewportPos = new Vector3(i_EventData.position.x / Screen.width, i_EventData.position.y / Screen.height, 0);
			Vector3 worldPos = Camera.main.ViewportToWorldPoint(viewportPos);
			transform.position = new Vector3(worldPos.x, worldPos.y, 0);
		}
	}

	protected void OnEndDrag(PointerEventData i_EventData)
	{
		if (m_LinkedContainer == null)
		{
			m_LinkedContainer = GetComponentInParent<TrayItemContainer>();

			// During the dangerous-item tutorial, an item with no container is removed without
			// checking m_InputBlocked.
			if (m_LinkedContainer == null && Singleton<TutorialManager>.Instance.IsTutorialPlaying(TutorialType.SnackTimeDangerousItem))
			{
				RemoveSnackAnim();
				return;
			}
		}

		// With a threshold of 1, a release 1.4 away removes the item and a release 0.6 away puts
		// it back. A blocked item released far away is left where it is.
		if (m_LinkedContainer == null || Vector3.Distance(transform.position, m_LinkedContainer.transform.position) > m_DragDistanceToRemove)
		{
			if (!m_InputBlocked)
			{
				RemoveSnackAnim();
			}
		}
		else
		{
			//We put the item back in its container
			m_LinkedContainer.SetItem(this, true);
		}
	}

	public void RemoveSnackAnim()
	{
		Singleton<AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_snacktime_object_removed, null);

		//We move it outside the screen
		MoveTo moveTo = GetComponent<MoveTo>();
		moveTo.GoalPosition = new Vector3(7.68f, 7.68f, 0f);
		// MoveTo calls OnRemoveSnack when the move finishes.
		moveTo.OnMoveEnded = OnRemoveSnack;
		moveTo.Begin();
	}

	private void GetEaten()
	{
		m_Animator.SetTrigger("OUT");
	}

	private void OnRemoveSnack(MoveTo i_MovingItem)
	{
		if (OnSnackRemoved != null)
		{
			OnSnackRemoved(this);
		}
	}

	private void OnSnackIsEaten()
	{
		if (OnSnackEaten != null)
		{
			OnSnackEaten(this);
		}
	}

	/// <summary>
	/// Reverses PutIntoBox and also clears the input block. Nulling m_Box makes IsBoxed false
	/// again.
	/// </summary>
	private void OnBoxExploded()
	{
		Singleton<AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_snacktime_object_removed, null);
		transform.GetChild(0).gameObject.SetActive(true);
		m_Collider.enabled = true;
		m_InputBlocked = false;
		m_Box = null;

		if (OnBoxRemovedFromSnack != null)
		{
			OnBoxRemovedFromSnack(this);
		}
	}
}
