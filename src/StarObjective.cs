/*
 * A star objective that tests a string value against its argument with the configured operation.
 * It moves at most once, into either the completed or the disabled state, and raises the matching
 * event.
 */
using UnityEngine;

public class StarObjective : Evaluable<string> {

	public StarType m_Type;
	public Sprite m_Icon;
	public OperationType m_Operation;

	public System.Action<StarObjective> OnDisabled;
	public System.Action<StarObjective> OnCompleted;

	bool m_Disabled = false;
	bool m_Completed = false;

	private int m_Index = -1;
	private string m_Argument;
	public string Argument { get { return m_Argument; } }
	public int Index { get { return m_Index; } }
	public bool Disabled { get { return m_Disabled; } }
	public bool Completed { get { return m_Completed; } }

	public void Init(int i_Index, string i_Argument) {
		m_Index = i_Index;
		m_Argument = i_Argument;
	}

	public void TryComplete(string i_Value = "") {
		// An empty argument or an empty value skips the test and completes the star outright, as
		// TryComplete() with no value does.
		if (m_Argument == string.Empty || i_Value == string.Empty || Evaluate(m_Operation, i_Value, m_Argument)) {
			Complete();
		}
	}

	public void TryDisable(string i_Value = "") {
		// Disabling tests the operation returned by GetInvertOperation, with the same shortcut for
		// empty strings.
		if (m_Argument == string.Empty || i_Value == string.Empty ||Evaluate(GetInvertOperation(m_Operation), i_Value, m_Argument)) {
			Disable();
		}
	}

	public void Complete() {
		// Completed and disabled exclude each other: once either flag is set, both Complete and
		// Disable do nothing.
		if (!m_Disabled && !m_Completed) {
			m_Completed = true;
			OnCompleted?.Invoke(this);
		}
	}

	public void Disable() {
		if (!m_Disabled && !m_Completed) {
			m_Disabled = true;
			OnDisabled?.Invoke(this);
		}
	}

	public virtual string GetFormattedArgument(string i_Argument) {
		return i_Argument;
	}
}
