/*
 * A door that turns taps into OnClick, animates opening and closing, and tracks whether it is
 * open. m_Opened changes only in OnDoor_Opened and OnDoor_Closed, which also raise OnOpened and
 * OnClosed. Open and Close only fire an animator trigger when the state would change; otherwise
 * they call those handlers at once. The Characters list is maintained by
 * CupsShuffleCharacter.SetDoor. Init must run before ShowTapPointer, because it creates the tap
 * pointer.
 */
using DRAVATRO;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CupsShuffleDoor : MonoBehaviour {
	[SerializeField] private Animator				m_Animator				= null;

	[SerializeField] private FingerInput			m_Input					= null;

	[SerializeField] private Transform				m_CharacterGoalTransform= null;
	[SerializeField] private Transform				m_AppearGoal= null;

	[SerializeField] private ResourcesAsset			m_TapPointerFX			= null;
	[SerializeField] private Transform				m_FXTransform			= null;

	private List<CupsShuffleCharacter>				m_Characters			= new List<CupsShuffleCharacter>();
	private bool									m_Opened				= false;

	private SideType								m_Side					= SideType.Left;

	private GameObject								m_TapPointer			= null;

	public System.Action<CupsShuffleDoor>			OnClick					= null;
	public System.Action<CupsShuffleDoor>			OnOpened				= null;
	public System.Action<CupsShuffleDoor>			OnClosed				= null;

	public List<CupsShuffleCharacter>				Characters				{ get { return m_Characters;			} }
	public Transform								CharacterGoalTransform	{ get { return m_CharacterGoalTransform;} }
	public Transform AppearGoal { get { return m_AppearGoal; } }
	public SideType									Side					{ get { return m_Side;					} }

	//------------------------------------------------------------------------//
	private void Awake() {
		// Every pointer-down on the input raises OnClick through OnTap.
		m_Input.Down_Evt += OnTap;
	}

	
	//------------------------------------------------------------------------//
	public void Init(SideType i_Side) {
		m_Side							= i_Side;

		// The pointer is created under the FX anchor, and its local transform is reset so it sits
		// exactly on that anchor.
		m_TapPointer					= m_TapPointerFX.Instantiate<GameObject>(m_FXTransform, true);

		m_TapPointer.transform.localPosition = Vector3.zero;
		m_TapPointer.transform.localEulerAngles = Vector3.zero;
		m_TapPointer.transform.localScale = Vector3.one;

		ShowTapPointer(false);
	}

	//------------------------------------------------------------------------//
	public void Open() {
		// If the door is already open, no animation plays and listeners get OnOpened immediately.
		if( !m_Opened ) {
			m_Animator.SetTrigger("Open");
		} else {
			OnDoor_Opened();
		}
	}

	//------------------------------------------------------------------------//
	public void Close() {
		// Mirrors Open: closing a door that is already shut reports OnClosed immediately.
		if (m_Opened) {
			m_Animator.SetTrigger("Close");
		} else {
			OnDoor_Closed();
		}
	}

	//------------------------------------------------------------------------//
	public void ShowCharacters() {
		for (int i = 0; i < m_Characters.Count; i++) {
			// Show() with its default argument activates each assigned character's visual.
			m_Characters[i].Show();
		}
	}

	//------------------------------------------------------------------------//
	public void ShowTapPointer(bool i_Show = true) {
		m_TapPointer.SetActive(i_Show);
	}

	//------------------------------------------------------------------------//
	private void OnTap(PointerEventData i_Data) {
		if (OnClick != null) {
			OnClick(this);
		}
	}

	//------------------------------------------------------------------------//
	public void OnDoor_Opened() {
		m_Opened = true;

		if( OnOpened != null ) {
			OnOpened(this);
		}
	}

	//------------------------------------------------------------------------//
	public void OnDoor_Closed() {
		m_Opened = false;

		if (OnClosed != null) {
			OnClosed(this);
		}
	}

	//------------------------------------------------------------------------//
	public void OnPause() {
		// Speed 0 freezes the door animation. OnResume sets it back to 1, not to any earlier
		// speed.
		m_Animator.speed = 0;
	}

	//------------------------------------------------------------------------//
	public void OnResume() {
		m_Animator.speed = 1;
	}
}
