/*
 * Confirmation dialog that offers a location's snack box; FeedLocation stores the location that
 * OnPlay and OnClosed receive. Accept and cancel are overridden to call these callbacks directly
 * after Close instead of going through callbackEnd. During the SelbevelSnackBoxUnlocked tutorial,
 * cancel is disabled and the tutorial step points at the play button.
 */
using System;
using DRAVATRO.UI;
using DRAVATRO;
using TutorialSystem;
using UnityEngine;

public class SelbevelBoxAvailablePopup : ConfirmationPopup
{
	public EventButton m_PlayButton;
	public EventButton m_CancelButton;

	private Location m_Location;

	public Action<Location> OnPlay;

	public Action<Location> OnClosed;

	private void Start()
	{
		if (Singleton<TutorialManager>.Instance.IsTutorialPlaying(TutorialType.SelbevelSnackBoxUnlocked))
		{
			m_CancelButton.disabled = true;
		}
	}

	public void FeedLocation(Location i_Location)
	{
		m_Location = i_Location;
	}

	public override void OnClick_Accept()
	{
		// Tutorial state 2 is completed before closing.
		Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.SelbevelSnackBoxUnlocked, 2);
		Close();
		if (OnPlay != null)
		{
			OnPlay(m_Location);
		}
	}

	public override void OnClick_Cancel()
	{
		Close();
		if (OnClosed != null)
		{
			OnClosed(m_Location);
		}
	}

	public void OnPopupOpened()
	{
		if (Singleton<TutorialManager>.Instance.IsTutorialPlaying(TutorialType.SelbevelSnackBoxUnlocked))
		{
			Singleton<TutorialManager>.Instance.CurrentTutorial.Next();
		}
	}

	public void OnTutorialNext(TutorialState i_State)
	{
		// Adds the play button as the interactive item with a pointing animation and no fade.
		TutorialInteractiveItem tutorialInteractiveItem = new TutorialInteractiveItem(m_PlayButton.gameObject);
		i_State.m_InteractiveItems.Add(tutorialInteractiveItem);
		i_State.m_Fading = false;
		tutorialInteractiveItem.m_AnimationTrigger = "Pointing";
	}

	public override bool OnBackButton()
	{
		// While cancel is disabled, back does nothing but still returns true, so the press is
		// consumed.
		if (!m_CancelButton.disabled)
		{
			OnClick_Cancel();
		}
		return true;
	}
}
