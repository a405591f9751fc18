/*
 * Start fills labels from the costume and snack counts in the public fields and shows the current
 * snack total; ExitDailyRewards closes the popup and queues the navigation scene and the mystery
 * van window.
 */
using UnityEngine;

using TMPro;
using DRAVATRO;

public class DailyRewardResultsPopup : BaseWindow
{
	/// <summary>
	/// Read once in Start, so it must be assigned before Start runs.
	/// </summary>
	public int m_NumberOfCostumesFound = 0;
	public int m_NumberOfSnacksFound = 0;

	[SerializeField] private TextMeshProUGUI m_CostumeLabel;
	[SerializeField] private TextMeshProUGUI m_SelbevelSnacksLabel;
	[SerializeField] private TextMeshProUGUI m_TotalSelbevelSnacksLabel;

	private readonly string COSTUME_SCORE = "{0} costume(s) !";
	private readonly string SNACKS_SCORE = "{0} Selbevel snacks !";

	private void Start()
	{
		m_CostumeLabel.text = string.Format(COSTUME_SCORE, m_NumberOfCostumesFound.ToString());
		m_SelbevelSnacksLabel.text = string.Format(SNACKS_SCORE, m_NumberOfSnacksFound.ToString());

		m_TotalSelbevelSnacksLabel.text = Singleton<ProgressionManager>.Instance.SelbevelSnacks.ToString();
	}

	public void ExitDailyRewards()
	{
		Close();
		LoadingWindow.m_NextScene = SceneID.ID.Navigation;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MysteryVanWindow);
	}
}
