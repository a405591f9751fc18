/*
 * Single-button message dialog with the same pending-callback scheme as ConfirmationPopup:
 * LoadPopup stores one callback, Start passes the new window to it, and callbackEnd runs once from
 * OnDestroy.
 */
using DRAVATRO;
using TMPro;
using UnityEngine;

public class MessagePopup : BaseWindow
{
	public delegate void LoadedCallback(MessagePopup ao_Popup);

	public delegate void m_CallbackEnd();

	[Header("Message")]
	public TextMeshProUGUI m_TitleLabel;

	public TextMeshProUGUI m_MessageLabel;

	private static LoadedCallback m_LoadedCallback;

	public m_CallbackEnd callbackEnd;

	private void Start()
	{
		if (m_LoadedCallback != null)
		{
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}
	}

	private void OnDestroy()
	{
		if (callbackEnd != null)
		{
			callbackEnd();
			callbackEnd = null;
		}
	}

	public void OnClick_Resume()
	{
		Close();
	}

	public void SetInfoPopup(string _Title, string _message)
	{
		m_TitleLabel.text = _Title;
		m_MessageLabel.text = _message;
	}

	/// <summary>
	/// Returns false and opens nothing while an earlier load still waits for its Start.
	/// </summary>
	public static bool LoadPopup(LoadedCallback ao_Callback)
	{
		if (m_LoadedCallback == null && !Singleton<WindowManager>.IsDestroyed())
		{
			m_LoadedCallback = ao_Callback;
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MessagePopup);
			return true;
		}
		return false;
	}
}
