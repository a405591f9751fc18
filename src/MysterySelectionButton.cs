/*
 * Shows a child Animator's object as an effect while this object's EventButton is in the Normal
 * state, and hides it when the button becomes Disabled or this component is disabled. The handler
 * is subscribed in Start, after Awake has found both components, and other button states leave the
 * effect unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

/**************************************/
public class MysterySelectionButton : MonoBehaviour
{
	Animator m_ReflectFX = null;
	DRAVATRO.UI.EventButton m_Button = null;

	private void Awake()
	{
		m_Button = GetComponent<DRAVATRO.UI.EventButton>();
		m_ReflectFX = GetComponentInChildren<Animator>();
	}

	private void Start()
	{
		m_Button.OnButtonStateChange += ChangeButtonVisuals;
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		m_ReflectFX.gameObject.SetActive(false);
	}

	public void ChangeButtonVisuals(DRAVATRO.UI.EventSelectable.ButtonState i_NewState)
	{
		if(i_NewState == DRAVATRO.UI.EventSelectable.ButtonState.Normal)
		{
			m_ReflectFX.gameObject.SetActive(true);
		}
		else if(i_NewState == DRAVATRO.UI.EventSelectable.ButtonState.Disabled)
		{
			m_ReflectFX.gameObject.SetActive(false);
		}
	}
}
