/*
 * Player dragged platform that carries the Selbevel character. Init measures the platform, sets
 * horizontal drag limits and spawns the character. OnDrag, fed by FingerInput, moves the platform
 * within those limits and reports each move through OnPlatformDrag. Each physics step feeds the
 * last drag amount to the character's animator, clears it, and raises OnStopPlatformDrag once no
 * drag has come for the timeout. OnEndGame stops dragging and the move sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CostumeSystem;
using CutsceneSystem;
using DRAVATRO.Audio;

[RequireComponent(typeof(FingerInput))]
public class SandwichPlatform : MonoBehaviour
{
    public delegate void PlatformDrag(float dragAmount);
    public delegate void StopPlatformDrag();

	public const float SELBEVEL_CHARACTER_WIDTH = 1.2f;

	const float TIME_UNTIL_DRAG_STOP	= 0.2f;

	[SerializeField]
	Rigidbody2D					m_PlatformBody						= null;
	[SerializeField]
	private Transform			m_SelbevelTransform					= null;
	[SerializeField]
	private GameObject m_PlatformVisual = null;

	PreserveAnimatorOnDisable	m_AnimatorSave						= null;
	private CutsceneCharacter	m_SelbevelCharacter					= null;
	private Animator			m_SelbevelAnimator					= null;

	bool						m_IsDragEnabled						= true;
	FingerInput					m_TouchInput						= null;
	float						m_PlatformWidth						= 0;
	/// <summary>
	/// Starts 0.3 seconds above the normal timeout, giving 0.5 seconds before the first stop event.
	/// </summary>
	float						m_TimeUntilDragStop					= TIME_UNTIL_DRAG_STOP + 0.3f;
	bool                        m_IsGameEnded                       = false;
	bool                        m_IsInit                            = false;
	float						m_LeftLimit							= 0;
	float						m_RightLimit						= 0;
	float						m_PlatformDragDistance				= 0;

	public PlatformDrag OnPlatformDrag = null;
	public StopPlatformDrag OnStopPlatformDrag = null;

	public Rigidbody2D PlatformBody { get { return m_PlatformBody; } }

	public Animator SelbevelAnimator { get { return m_SelbevelAnimator; } }

	/// <summary>
	/// Takes the first child of m_SelbevelTransform on demand if Init has not set the character
	/// yet.
	/// </summary>
	public CutsceneCharacter SelbevelCharacter
	{
		get
		{
			if (m_SelbevelCharacter == null)
				m_SelbevelCharacter = m_SelbevelTransform.GetChild(0).GetComponent<CutsceneCharacter>();

			return m_SelbevelCharacter;
		}
	}

	void Start()
	{
		FingerInput input					= GetComponent<FingerInput>();
		input.Drag_Evt						+= OnDrag;
	}

	void FixedUpdate()
	{
        // Nothing runs before Init, which sets the animator used below.
        if (m_IsGameEnded == true || m_IsInit == false)
            return;

		// The last step's drag, divided by 20 and clamped to -1..1, drives the Direction
		// parameter; a drag of 4 units gives 0.2.
		m_SelbevelAnimator.SetFloat("Direction", Mathf.Clamp(m_PlatformDragDistance / 20.0f, -1.0f, 1.0f));

		m_TimeUntilDragStop					-= Time.fixedDeltaTime;
		// After the timeout with no drag this step, the stop event fires, and it keeps firing
		// every step until a drag resets the timer.
		if (m_PlatformDragDistance == 0.0f && m_TimeUntilDragStop < 0.0f)
		{
			OnDragEnd();
		}
		// Cleared every step so Direction only reflects drags received since the previous step.
		m_PlatformDragDistance = 0.0f;
	}

	public void Init()
	{
		m_PlatformWidth = GetComponentInChildren<Renderer>().bounds.size.x;

		// The limits center platform travel on a 10.24 wide area, with the right limit pulled in
		// by the character width; a 2.24 wide platform gets -4 and 2.8.
		m_LeftLimit		= -(10.24f - m_PlatformWidth) / 2.0f;
		m_RightLimit	= (10.24f - m_PlatformWidth) / 2.0f - SELBEVEL_CHARACTER_WIDTH;

		CutsceneCharacter baseSelbevel	= DRAVATRO.Singleton<CutsceneManager>.Instance.Resources.GetCharacter("SelbevelDoo");
		CutsceneCharacter instance		= GameObject.Instantiate(baseSelbevel, m_SelbevelTransform);
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localScale	= Vector3.one;

		GenericFunctions.SetLayerRecursively(instance.gameObject, "Gameplay");

		m_SelbevelAnimator				= instance.GetAnimator();
		m_SelbevelAnimator.SetTrigger("SandwichTower");

		m_SelbevelCharacter				= instance; 

		m_AnimatorSave					= GetComponentInChildren<PreserveAnimatorOnDisable>();

        m_IsInit = true;
	}

	public void EnableDrag(bool i_Enabled)
	{
		m_IsDragEnabled					= i_Enabled;
	}

	public void Show(bool i_Show = true)
	{
		// Saves the animator state before the character parts are toggled; the trigger is set
		// again afterwards.
		if (m_AnimatorSave != null)
			m_AnimatorSave.OnAnimDisable();

		CostumeCharacter costumeCharacter	= SelbevelCharacter.GetComponent<CostumeCharacter>();
		costumeCharacter.Root.gameObject.SetActive(i_Show);
		costumeCharacter.FashionRoot.gameObject.SetActive(i_Show);
		SelbevelCharacter.MeshObject.SetActive(i_Show);
		m_PlatformVisual.SetActive(i_Show);

		m_SelbevelAnimator.SetTrigger("SandwichTower");
	}

    public void OnEndGame()
    {
        m_IsDragEnabled = false;
        m_IsGameEnded = true;
        DRAVATRO.Singleton<AudioManager>.Instance.Stop(RenneVan.AudioID_Global.mg_sandwichtower_move);
    }

	protected void OnDrag(PointerEventData i_EventData)
	{
		if (m_IsDragEnabled == true)
		{
			Vector3 delta = new Vector3(i_EventData.delta.x, i_EventData.delta.y, 0);
			// The pointer delta is mapped through viewport to world conversion minus the origin's
			// mapping, then divided by screen width; only x is kept.
			delta = Camera.main.ViewportToWorldPoint(delta) - Camera.main.ViewportToWorldPoint(Vector3.zero);

			delta = new Vector3(delta.x / Screen.width, 0, 0);

			// A move past a limit is cut so the platform lands exactly on that limit; the check
			// reads the body's position while the move is applied to this transform.
			if (m_PlatformBody.transform.position.x + delta.x > m_RightLimit)
			{
				delta = new Vector3(m_RightLimit - m_PlatformBody.transform.position.x, 0, 0);
			}
			else if (m_PlatformBody.transform.position.x + delta.x < m_LeftLimit)
			{
				delta = new Vector3(m_LeftLimit - m_PlatformBody.transform.position.x, 0, 0);
			}

			m_PlatformDragDistance = delta.x;
			m_TimeUntilDragStop = TIME_UNTIL_DRAG_STOP;

			transform.position += delta;

			if (OnPlatformDrag != null)
			{
				OnPlatformDrag(delta.x);
			}
		}
	}

	protected void OnDragEnd()
	{
		if (OnStopPlatformDrag != null)
		{
			OnStopPlatformDrag();
		}
	}
}
