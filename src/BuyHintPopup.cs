/*
 * Shows a purchase prompt that compares the player's snack balance with a cost given to Init, and
 * fires OnBought only when that balance covers the cost. Start pauses FlowManager and WindowClosed
 * resumes it, so the game stays paused while the prompt is up. Init fills the labels, colours the
 * cost and picks the buy button's second click sound by affordability. Update pulses the snack
 * label's colour while WantSnackBlink is on.
 */
using System;
using RenneVan;
using DRAVATRO;
using DRAVATRO.Audio;
using TMPro;
using TutorialSystem;
using UnityEngine;
using UnityEngine.UI;

public class BuyHintPopup : BaseWindow
{
	[SerializeField]
	private TextMeshProUGUI m_CurrentSnacksLabel;
	[SerializeField]
	private TextMeshProUGUI m_CostLabel;
	[SerializeField]
	private DRAVATRO.UI.EventButton m_BuyButton;
	[SerializeField]
	private Animator m_SnackPanel;
	private int m_CurrentSnacks;
	private int m_Cost;
	private bool m_WantSnacksBlink;
	/// <summary>
	/// Blend factor between m_StartColor and m_TargetColor, kept between 0 and 1 by Update.
	/// </summary>
	private float m_CurrentColor;
	/// <summary>
	/// Filled from the label in Start; m_TargetColor stays Color.clear, which is transparent, so
	/// the blink fades the label out and back in.
	/// </summary>
	private Color m_StartColor = Color.clear;
	private Color m_TargetColor = Color.clear;
	/// <summary>
	/// Blend units per second: going from 0 to 1 takes 0.4 s, so one full fade out and in takes 0.8
	/// s.
	/// </summary>
	private float m_BlinkSpeed = 2.5f;
	private bool m_IncrementAlpha;
	public bool WantSnackBlink
	{
		get
		{
			return m_WantSnacksBlink;
		}
		set
		{
			m_WantSnacksBlink = value;
			// Switching off puts back the start colour so the label isn't left half faded; the
			// blend factor and direction are kept, so the next blink resumes from there.
			if (!value)
			{
				m_CurrentSnacksLabel.color = m_StartColor;
			}
		}
	}
	public DRAVATRO.UI.EventButton BuyButton
	{
		get
		{
			return m_BuyButton;
		}
	}
	public Action OnBought;

	private void Start()
	{
		Singleton<FlowManager>.Instance.Pause();
		m_SnackPanel.SetTrigger("Show");
		m_StartColor = m_CurrentSnacksLabel.color;
	}

	protected override void Update()
	{
		base.Update();
		if (m_WantSnacksBlink)
		{
			if (m_IncrementAlpha)
			{
				m_CurrentColor += m_BlinkSpeed * Time.deltaTime;
			}
			else
			{
				m_CurrentColor -= m_BlinkSpeed * Time.deltaTime;
			}
			// Overshoot is clamped before the direction flips: at 0.1 falling with deltaTime 0.05,
			// 0.1 - 0.125 = -0.025 becomes 0 and the value then rises.
			if (m_CurrentColor <= 0f && !m_IncrementAlpha)
			{
				m_CurrentColor = 0f;
				m_IncrementAlpha = true;
			}
			if (m_CurrentColor >= 1f && m_IncrementAlpha)
			{
				m_CurrentColor = 1f;
				m_IncrementAlpha = false;
			}
			m_CurrentSnacksLabel.color = Color.Lerp(m_StartColor, m_TargetColor, m_CurrentColor);
		}
	}

	public void Init(int i_Cost)
	{
		m_CurrentSnacks = Singleton<ProgressionManager>.Instance.SelbevelSnacks;
		m_Cost = i_Cost;
		m_CurrentSnacksLabel.text = m_CurrentSnacks.ToString();
		m_CostLabel.text = i_Cost.ToString();
		if (m_CurrentSnacks < m_Cost)
		{
			// Needs at least two click sounds on the button; the enum name becomes an event path
			// by swapping underscores for slashes, so ui_button_press becomes ui/button/press.
			m_BuyButton.m_SoundsOnClick[1].m_SoundEvent = AudioID_Global.ui_costume_not_enoug_snacks.ToString().Replace("_", "/");
			m_CostLabel.color = Color.red;
		}
		else
		{
			m_BuyButton.m_SoundsOnClick[1].m_SoundEvent = AudioID_Global.ui_button_press.ToString().Replace("_", "/");
			m_CostLabel.color = Color.white;
		}
	}

	public void OnClick_Cancel()
	{
		m_SnackPanel.SetTrigger("Hide");
		Close();
	}

	public void OnClick_Buy()
	{
		// Checks the live balance, not the value cached in Init; when it is short the click does
		// nothing here.
		if (Singleton<ProgressionManager>.Instance.SelbevelSnacks >= m_Cost)
		{
			m_SnackPanel.SetTrigger("Hide");
			Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_item_bought, null);
			Close();
			if (OnBought != null)
			{
				OnBought();
			}
		}
	}

	protected override void WindowOpened()
	{
		Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.BuyHint, 1);
	}

	protected override void WindowClosed()
	{
		base.WindowClosed();
		// Pairs with the Pause in Start.
		Singleton<FlowManager>.Instance.Resume();
	}
}
