/*
 * Yes/no dialog opened through the static LoadPopup, which stores one pending callback and asks
 * WindowManager for the window; Start hands the new instance to that callback so the caller can
 * set texts and handlers. A button copies its handler into callbackEnd and closes, and the handler
 * runs only in OnDestroy.
 */
using DRAVATRO;
using TMPro;
using UnityEngine;

public class ConfirmationPopup : BaseWindow
{
	public delegate void LoadedCallback(ConfirmationPopup ao_Popup);

	public delegate void m_CallbackEnd();

	[Header("Confirmation")]
	public TextMeshProUGUI m_TitleLabel;

	public TextMeshProUGUI m_MessageLabel;

	private static LoadedCallback m_LoadedCallback;

	public m_CallbackEnd callbackEnd;

	public m_CallbackEnd callback_Accept;

	public m_CallbackEnd callback_Cancel;

	private void Start()
	{
		if (m_LoadedCallback != null)
		{
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}
	}

	protected void OnDestroy()
	{
		if (callbackEnd != null)
		{
			callbackEnd();
			callback_Accept = null;
			callback_Cancel = null;
			callbackEnd = null;
		}
	}

	public virtual void OnClick_Accept()
	{
		callbackEnd = callback_Accept;
		Close();
	}

	public virtual void OnClick_Cancel()
	{
		callbackEnd = callback_Cancel;
		Close();
	}

	public override bool OnBackButton()
	{
		OnClick_Cancel();
		return true;
	}

	public void SetInfoPopup(string _Title, string _message)
	{
		m_TitleLabel.text = _Title;
		m_MessageLabel.text = _message;
	}

	public static bool LoadPopup(LoadedCallback ao_Callback)
	{
		// Only one load may wait at a time: while a callback waits for Start, further calls return
		// false and open nothing.
		if (m_LoadedCallback == null && !Singleton<WindowManager>.IsDestroyed())
		{
			m_LoadedCallback = ao_Callback;
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ConfirmationPopup);
			return true;
		}
		return false;
	}
}
