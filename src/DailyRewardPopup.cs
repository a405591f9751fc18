/*
 * Popup for daily rewards: Play closes it and loads the daily rewards scene through the loading
 * window, while Close or the back button opens the mystery van window.
 */
using UnityEngine;
using DRAVATRO;

public class DailyRewardPopup : BaseWindow
{
	public void OnClick_Play()
	{
		Close();
		LoadingWindow.m_NextScene = SceneID.ID.DailyRewards;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
	}

	public void OnClick_Close()
	{
		Close();
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MysteryVanWindow);
	}

	public override bool OnBackButton()
	{
		OnClick_Close();
		return true;
	}
}
