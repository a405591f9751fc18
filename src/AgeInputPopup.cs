using DRAVATRO;
using TMPro;
using UnityEngine;

/// <summary>
/// Asks the player's age once, in the hub's place: digits on a keypad, then OK marks the player
/// under 13 or not, saves and opens the hub. An empty entry is refused: OK leaves it open.
/// </summary>
public class AgeInputPopup : BaseWindow
{
	/// <summary>
	/// Shows the digits typed so far.
	/// </summary>
	[Header("Age Input")]
	public TextMeshProUGUI m_InputLabel;

	public int m_MaxLength = 3;

	private string m_Input = string.Empty;

	public void OnClick_Number0() { AddDigit(0); }
	public void OnClick_Number1() { AddDigit(1); }
	public void OnClick_Number2() { AddDigit(2); }
	public void OnClick_Number3() { AddDigit(3); }
	public void OnClick_Number4() { AddDigit(4); }
	public void OnClick_Number5() { AddDigit(5); }
	public void OnClick_Number6() { AddDigit(6); }
	public void OnClick_Number7() { AddDigit(7); }
	public void OnClick_Number8() { AddDigit(8); }
	public void OnClick_Number9() { AddDigit(9); }

	public void OnClick_OK()
	{
		int _age;
		if (!int.TryParse(m_Input, out _age))
		{
			return;
		}
		Singleton<ProgressionManager>.Instance.IsUnder13 = _age < 13;
		Singleton<ProgressionManager>.Instance.IsAgeInputAsked = true;
		Singleton<SaveGameManager>.Instance.SaveAllData();
		Close();
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MysteryVanWindow);
	}

	/// <summary>
	/// Digits beyond the maximum length are ignored.
	/// </summary>
	private void AddDigit(int i_Digit)
	{
		if (m_Input.Length < m_MaxLength)
		{
			m_Input += i_Digit;
			m_InputLabel.text = m_Input;
		}
	}
}
