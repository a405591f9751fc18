using DRAVATRO;
using TMPro;
using UnityEngine;

/// <summary>
/// Parental gate before leaving the game: shows random digits spelled out in words and asks for
/// them on a keypad. The right digits then OK close it and run callback_Success once the window
/// is destroyed; wrong digits, cancel or back close it and nothing runs.
/// </summary>
public class AgeGatePopup : BaseWindow
{
	public delegate void m_CallbackEnd();

	/// <summary>
	/// Shows the digits to type, in words (id_External_Number0 to id_External_Number9).
	/// </summary>
	[Header("Age Gate")]
	public TextMeshProUGUI m_CodeLabel;

	/// <summary>
	/// Shows the digits typed so far.
	/// </summary>
	public TextMeshProUGUI m_InputLabel;

	public int m_CodeLength = 3;

	public m_CallbackEnd callback_Success;

	private string m_Code = string.Empty;
	private string m_Input = string.Empty;
	private bool m_Passed;

	private void Start()
	{
		string _words = string.Empty;
		for (int i = 0; i < m_CodeLength; ++i)
		{
			int _digit = Random.Range(0, 10);
			m_Code += _digit;
			_words += (i > 0 ? " " : string.Empty) + Singleton<LocalizationManager>.Instance.GetString((LocID)((int)LocID.id_External_Number0 + _digit));
		}
		m_CodeLabel.text = _words;
		m_InputLabel.text = m_Input;
	}

	private void OnDestroy()
	{
		if (m_Passed && callback_Success != null)
		{
			callback_Success();
		}
		callback_Success = null;
	}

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
		m_Passed = m_Input == m_Code;
		Close();
	}

	public void OnClick_Cancel()
	{
		Close();
	}

	/// <summary>
	/// Digits beyond the code's length are ignored.
	/// </summary>
	private void AddDigit(int i_Digit)
	{
		if (m_Input.Length < m_CodeLength)
		{
			m_Input += i_Digit;
			m_InputLabel.text = m_Input;
		}
	}
}
