/*
 * Tappable door: on a FingerInput press it notifies its listener, clears the delegate and plays
 * the Open animation.
 */
using UnityEngine;

[RequireComponent(typeof(FingerInput))]
public class RewardDoor : MonoBehaviour
{
	public delegate void DoorTapped(RewardDoor rewardDoor);
	public DoorTapped OnDoorTap;

	[SerializeField] private Sprite m_OpenDoorSprite;
	[SerializeField] private Animator m_Animator;

	void Start()
    {
		FingerInput inputComponent = GetComponent<FingerInput>();
		inputComponent.Down_Evt += OnTap;
	}

	void Update()
	{
	}

	private void OnTap(UnityEngine.EventSystems.PointerEventData i_EventData)
	{
		if (OnDoorTap != null)
        {
			OnDoorTap(this);
			// Cleared so later taps open the door again without reporting another payout.
			OnDoorTap = null;
		}	

		OpenDoor();
	}

	private void OpenDoor()
	{
		m_Animator.SetTrigger("Open");
	}
}
