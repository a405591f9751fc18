/*
 * Opens the pause popup and broadcasts a pause message on click; while idle, holding W opens a
 * result popup if none exists.
 */
using DRAVATRO;
using UnityEngine;

public class HUDWindow : BaseWindow
{
	protected override void WindowIdle()
	{
		if (Input.GetKey(KeyCode.W) && Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ResultPopup) == null)
		{
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ResultPopup);
		}
	}

	public void OnClick_Pause()
	{
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.PausePopup);
		MessageManager.Broadcast(MessageIDs.MSG_Pause, true);
	}
}
