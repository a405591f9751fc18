/*
 * In-game pause menu: Start pauses FlowManager, and the flow resumes when the closing outro
 * begins. Sound and music toggles show the state held by OptionsManager. Quit asks for
 * confirmation through ConfirmationPopup; restart and a confirmed quit close the menu, set
 * LoadingWindow's static targets, open the loading window and then call OnExit. When a minigame
 * has been set and it ends, the menu closes itself.
 */
using System;
using DRAVATRO;
using UnityEngine;
using UnityEngine.UI;

public class PausePopup : BaseWindow
{
	public Image m_SoundBG;

	public Image m_MusicBG;

	public Image m_IcoSound;

	public Image m_IcoMusic;

	public Sprite m_SoundBG_Active;

	public Sprite m_SoundBG_Inactive;

	public Sprite m_IcoSound_Active;

	public Sprite m_IcoSound_Inactive;

	public Sprite m_IcoMusic_Active;

	public Sprite m_IcoMusic_Inactive;

	private Minigame m_Minigame;

	public Action OnExit;

	private void Start()
	{
		Singleton<FlowManager>.Instance.Pause();
		SetupPopup();
	}

	protected override void Update()
	{
		base.Update();
		// Checked every frame, so the menu can't stay open over a finished minigame.
		if (m_Minigame != null && m_Minigame.GameEnded)
		{
			Close(true);
		}
	}

	private void SetupPopup()
	{
		// Resume is tied to the outro starting rather than to WindowClosed.
		OnOutroEnter += Singleton<FlowManager>.Instance.Resume;
		if (Singleton<OptionsManager>.Instance.SoundsActive)
		{
			m_SoundBG.sprite = m_SoundBG_Active;
			m_IcoSound.sprite = m_IcoSound_Active;
		}
		else
		{
			m_SoundBG.sprite = m_SoundBG_Inactive;
			m_IcoSound.sprite = m_IcoSound_Inactive;
		}
		if (Singleton<OptionsManager>.Instance.MusicActive)
		{
			// Both toggles use the m_SoundBG_* background sprites; only the icons differ between
			// sound and music.
			m_MusicBG.sprite = m_SoundBG_Active;
			m_IcoMusic.sprite = m_IcoMusic_Active;
		}
		else
		{
			m_MusicBG.sprite = m_SoundBG_Inactive;
			m_IcoMusic.sprite = m_IcoMusic_Inactive;
		}
	}

	public void SetMinigame(Minigame i_Minigame)
	{
		m_Minigame = i_Minigame;
	}

	public void OnClick_Sound()
	{
		// Sends the opposite of the current setting, then redraws the toggles from OptionsManager.
		MessageManager.Broadcast(MessageIDs.MSG_EnableSound, !Singleton<OptionsManager>.Instance.SoundsActive);
		SetupPopup();
	}

	public void OnClick_Music()
	{
		MessageManager.Broadcast(MessageIDs.MSG_EnableMusic, !Singleton<OptionsManager>.Instance.MusicActive);
		SetupPopup();
	}

	public void OnClick_Quit()
	{
		// The result is ignored: if another confirmation is already pending, nothing opens.
		ConfirmationPopup.LoadPopup(QuitMessagePopupLoaded);
	}

	protected void QuitMessagePopupLoaded(ConfirmationPopup ao_Popup)
	{
		ao_Popup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Quit_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_Quit_Description));
		// Only accept is wired, so cancelling just closes the confirmation and leaves the pause
		// menu open.
		ao_Popup.callback_Accept = OnAcceptQuit;
	}

	public void OnAcceptQuit()
	{
		Close();
		// m_SelectorID must name a WindowID.ID member, or Enum.Parse throws.
		WindowID.ID selectorWindowId = (WindowID.ID)Enum.Parse(typeof(WindowID.ID), Singleton<MysteryManager>.Instance.CurrentMystery.Data.m_SelectorID);
		LoadingWindow.m_NextScene = SceneID.ID.Navigation;
		LoadingWindow.m_NextWindow = selectorWindowId;
		LoadingWindow.m_NextGameState = FlowManager.GameState.Menu;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
		if (OnExit != null)
		{
			OnExit();
		}
	}

	public void OnClick_Restart()
	{
		Close();
		// Restart reloads the current minigame's scene; m_NextWindow is not set here.
		LoadingWindow.m_NextScene = Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData.GetSceneID();
		LoadingWindow.m_NextGameState = FlowManager.GameState.Menu;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
		if (OnExit != null)
		{
			OnExit();
		}
	}

	public void OnClick_Resume()
	{
		Close();
	}
}
