/*
 * Spawns the reveal effect under the cutscene window at a set local position with unit scale, and
 * does nothing if that window is not found.
 */
using UnityEngine;
using DRAVATRO;
public class Unmaskable : MonoBehaviour
{
	[SerializeField] private ResourcesAsset m_RevealFX;
	[SerializeField] private Vector3 m_RevealFXPosition;

	public void Unmask()
	{
		var cutsceneWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CutsceneWindow);
		if (cutsceneWindow)
		{
			GameObject revealFX = m_RevealFX.Instantiate<GameObject>(cutsceneWindow.transform, true);
			revealFX.transform.localPosition = m_RevealFXPosition;
			revealFX.transform.localScale = Vector3.one;
		}
	}
}
