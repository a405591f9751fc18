using DRAVATRO;

/// <summary>
/// The hub: Play leads to the mystery list, Explore to the media explorer and Costumes to the
/// costume window, each through the loading window.
/// </summary>
public class MysteryVanWindow : BaseWindow
{
	public void OnClick_Play()
	{
		LoadingWindow.m_ToRemove = WindowID.ID.MysteryVanWindow;
		LoadingWindow.m_NextWindow = WindowID.ID.MysterySelectorWindow;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
	}

	public void OnClick_Explore()
	{
		LoadingWindow.m_ToRemove = WindowID.ID.MysteryVanWindow;
		LoadingWindow.m_NextScene = SceneID.ID.MediaExplorer;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
	}

	public void OnClick_Costumes()
	{
		LoadingWindow.m_ToRemove = WindowID.ID.MysteryVanWindow;
		CostumeWindow.PREVIOUS_WINDOW = WindowID.ID.MysteryVanWindow;
		LoadingWindow.m_NextWindow = WindowID.ID.CostumeWindow;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
	}
}
