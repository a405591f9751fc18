/*
 * Moves a character between doors in the shuffle and reports when each run ends. Init places the
 * character hidden at its starting door. StartRun registers it with the target door, plays its
 * running sounds and animation, and hands the goal to StartMove. Update then steps the character
 * toward that goal every frame. Once it is close enough on x and y, OnRunEnded stops the audio,
 * clears the move state and raises OnRunEnd. SetDoor keeps each door's Characters list in step
 * with the door the character is assigned to.
 */
using DRAVATRO;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CupsShuffleCharacter : MonoBehaviour {
	[SerializeField] private GameObject		m_Visual			= null;
	[SerializeField] private Animator		m_Animator			= null;
	[SerializeField] private Sprite			m_FaceSprite		= null;

	/// <summary>
	/// These two distances are only exposed through read-only properties; nothing in this class
	/// reads them.
	/// </summary>
	[SerializeField] private float			m_ForwardPursuitDistance			= 0f;
	[SerializeField] private float			m_BehindPursuitDistance				= 0f;

	[SerializeField] private AudioSource	m_RunningAudio		= null;
	[SerializeField] private ResourcesAsset	m_RunningAudioAsset	= null;

	[SerializeField] private string			m_RunningVoId		= null;

	/// <summary>
	/// Horizontal offset added to the run goal in StartRun, signed by the target door's Side.
	/// </summary>
	[SerializeField] private float          m_MoveAdd = 0f;
	#region Asset_vars
	private readonly string					RUNNING_VFX_PATH	= "Assets/Art/FX/Resources/fxShuffleRunning.prefab";

	private readonly Vector3 CRIMSON_CLOAK_SCALE = new Vector3(0.75f, 0.75f, 0.75f);
	private readonly Vector3 ASMODEUS_SCALE = new Vector3(0.75f, 0.75f, 0.75f);

	#endregion
	/// <summary>
	/// Found among the children in Awake and may be null, so every use is null-checked.
	/// </summary>
	private PreserveAnimatorOnDisable		m_AnimatorSave		= null;

	private	bool		m_Running       = false;
	/// <summary>
	/// Goal and speed of the current move; both are reset in OnRunEnded.
	/// </summary>
	private Vector3		m_Goal          = Vector3.zero;
	private float		m_Speed         = 1.0f;

	private CupsShuffleDoor		m_CurrentDoor   = null;
	private bool				m_HasRan		= false;
	/// <summary>
	/// Created once; InitRunningVFX returns early when this is set, so calling Init again does not
	/// spawn duplicates.
	/// </summary>
	private GameObject			m_RunningVFX	= null;


	public System.Action<CupsShuffleCharacter> OnRunEnd			= null;
	public System.Action<CupsShuffleCharacter> OnRevealIN		= null;
	public System.Action<CupsShuffleCharacter> OnRevealOUT		= null;

	public Animator				Animator	{ get { return m_Animator;		} }
	public Sprite				FaceSprite	{ get { return m_FaceSprite;	} }

	public bool					Running		{ get { return m_Running;		} }
	public CupsShuffleDoor		CurrentDoor	{ get { return m_CurrentDoor;	} }
	public bool					HasRan		{ get { return m_HasRan;		} }

	public GameObject Visual { get { return m_Visual; } }
	public float ForwardPursuitDistance { get { return m_ForwardPursuitDistance; } }
	public float BehindPursuitDistance { get { return m_BehindPursuitDistance; } }

	private void Awake() {
		m_AnimatorSave		= GetComponentInChildren<PreserveAnimatorOnDisable>();
	}

	//------------------------------------------------------------------------//
	private void Update() {
		if (m_Running) {
			// MoveTowards never overshoots the goal. The step is speed * deltaTime * FlowTime, so
			// a FlowTime of 0 freezes the character. For example, speed 5, deltaTime 0.02 and
			// FlowTime 1 give 0.1 units per frame.
			transform.position = Vector3.MoveTowards(
				transform.position,
				m_Goal,
				m_Speed * Time.deltaTime * FlowManager.Instance.FlowTime
				);

			// Arrival only checks x and y, each within 0.2 units; z is ignored. The run therefore
			// ends slightly before the exact goal.
			if( GenericFunctions.InRange(transform.position.x, m_Goal.x, 0.2f)) {
				if (GenericFunctions.InRange(transform.position.y, m_Goal.y, 0.2f)) {
					OnRunEnded();
				}
			}
		}
	}

	//------------------------------------------------------------------------//
	public void Init(CupsShuffleDoor i_StartingDoor) {
		// Snaps straight to the door's goal point, without the m_MoveAdd offset that StartRun
		// applies.
		transform.position = i_StartingDoor.CharacterGoalTransform.position;

		SetDoor(i_StartingDoor);

		if( m_AnimatorSave != null ) {
			m_AnimatorSave.OnAnimDisable();
		}

		m_Visual.SetActive(false);

		m_HasRan = false;

		// Scale is reset to one first, so any name other than the two cases below keeps unit
		// scale.
		m_Visual.transform.localScale = Vector3.one;
		switch (gameObject.name)
		{
			case "CrimsonCloak":
				Visual.transform.localScale = CRIMSON_CLOAK_SCALE;
				break;
			case "Asmodeus":
				Visual.transform.localScale = ASMODEUS_SCALE;
				break;
		}

		InitRunningVFX();

		// The clip is loaded again on every Init.
		m_RunningAudio.clip = m_RunningAudioAsset.Load<AudioClip>();
	}

	//------------------------------------------------------------------------//
	public void StartRun(CupsShuffleDoor i_DoorGoal, float i_Speed) {
		if( m_RunningAudio != null ) {
			m_RunningAudio.Play();
		}

		if( !string.IsNullOrEmpty(m_RunningVoId) ) {
			// Enum.Parse turns the serialized name into the enum value and throws if the name
			// matches no member.
			RenneVan.AudioID_Global id = (RenneVan.AudioID_Global)Enum.Parse(typeof(RenneVan.AudioID_Global), m_RunningVoId);
			VOManager.Instance.Play(id, VOManager.PlayMode.Ignorable);
		}

		SetDoor(i_DoorGoal);

		Vector3 goal = i_DoorGoal.CharacterGoalTransform.position;
		// Side's integer value works as a sign. With m_MoveAdd 0.5, a side whose value is 1 shifts
		// the goal by +0.5 on x, and a side whose value is -1 shifts it by -0.5.
		goal.x += m_MoveAdd * (int)i_DoorGoal.Side;

		StartMove(goal, i_Speed);

		// The yaw is -90 times the side value, so a value of 1 turns the character to -90 degrees.
		transform.localEulerAngles = new Vector3(0, -90 * (int)i_DoorGoal.Side, 0);
        if (gameObject.name == "CrimsonCloak")
        {
            Vector3 vScale = Visual.transform.localScale;
            // This multiplies the current x scale, so the result depends on it. OnRunEnded
            // restores CRIMSON_CLOAK_SCALE to undo the mirror.
            Visual.transform.localScale = new Vector3(-(int)i_DoorGoal.Side*vScale.x, vScale.y, vScale.z);
        }

		m_Animator.SetTrigger("Run");

		m_HasRan = true;
    }

	//------------------------------------------------------------------------//
	public void StartMove(Vector3 i_Goal, float i_Speed) {
		// Can be called on its own to move the character without door bookkeeping, audio or
		// animation.
		m_Goal = i_Goal;
		m_Speed = i_Speed;

		m_Running = true;
	}

	//------------------------------------------------------------------------//
	public void Show(bool i_Show = true) {
		// The animator is reset only when hiding, before the visual is deactivated.
		if(!i_Show && m_AnimatorSave != null ) {
			m_AnimatorSave.OnAnimDisable();
		}

		m_Visual.SetActive(i_Show);
	}

	//------------------------------------------------------------------------//
	public void SetDoor(CupsShuffleDoor i_Door) {
		// Removing from the old door before adding to the new keeps the character in a single
		// door's list. Passing the current door removes it and then adds it back, so no duplicate
		// appears.
		if (m_CurrentDoor != null) {
			m_CurrentDoor.Characters.Remove(this);
		}

		m_CurrentDoor = i_Door;
		
		if (m_CurrentDoor != null) {
			m_CurrentDoor.Characters.Add(this);
		}
	}

	//------------------------------------------------------------------------//
	private void OnRunEnded() {
		if (m_RunningAudio != null) {
			m_RunningAudio.Stop();
		}

		// State is cleared and m_Running set false before the callback. A handler can then call
		// StartRun again without its new goal being overwritten.
		m_Goal = Vector3.zero;
        if (gameObject.name == "CrimsonCloak")
        {
            Visual.transform.localScale = CRIMSON_CLOAK_SCALE;
        }

        
		m_Speed = 1;

		m_Running = false;

		if (OnRunEnd != null) {
			OnRunEnd(this);
		}
    }

	//------------------------------------------------------------------------//
	public void OnReveal_IN() {
		if( OnRevealIN != null ) {
			OnRevealIN(this);
		}
	}

	//------------------------------------------------------------------------//
	public void OnReveal_OUT() {
		if (OnRevealOUT != null) {
			OnRevealOUT(this);
		}
	}

	//------------------------------------------------------------------------//
	public void OnPause() {
		if(m_RunningAudio != null) {
			m_RunningAudio.Pause();
		}
	}

	//------------------------------------------------------------------------//
	public void OnResume() {
		if (m_RunningAudio != null) {
			m_RunningAudio.UnPause();
		}
	}
	public bool HasParameter(string paramName)
	{
		// Linear scan of the animator's parameters by exact name.
		foreach (AnimatorControllerParameter param in m_Animator.parameters)
		{
			if (param.name == paramName) return true;
		}
		return false;
	}
	//------------------------------------------------------------------------//
	private void InitRunningVFX() {
		if (m_RunningVFX != null) {
			return;
		}
		// The effect is parented to the "rootNODE" child at zero local offset and put on the
		// "Cutscene" layer.
		Transform rootNode			= GenericFunctions.FindNode(this.transform, "rootNODE");
		GameObject runningVfx		= AssetbundleManager.Instance.GetAssetBundle("generic").LoadAsset<GameObject>(RUNNING_VFX_PATH);

		runningVfx = GameObject.Instantiate(runningVfx);
		m_RunningVFX = runningVfx;
		runningVfx.transform.SetParent(rootNode);
		runningVfx.transform.localPosition = Vector3.zero;

		GenericFunctions.SetLayerRecursively(runningVfx, "Cutscene");
	}
}
