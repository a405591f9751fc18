/*
 * Holds one mission's definition and progress: a target value, a comparison chosen by m_OBJECTIVE,
 * and a current value that each report either replaces or adds to. MissionManager copies these
 * through the copy constructor and moves them into and out of its pools. Each instance writes and
 * reads itself field by field through IDravatroSerializable, always in the same order.
 */
using System.IO;
using DRAVATRO.Serialization;

namespace DRAVATRO.Missions
{
	[System.Serializable]
	public class MissionInfo : IDravatroSerializable
	{
		#region Member variables
		/// <summary>
		/// The numeric values serve as indices into m_CMP and m_UnlockValue, so the order here must
		/// match the order of both arrays.
		/// </summary>
		public enum OBJECTIVE
		{
			MORE = 0,
			LESS = 1,
			EQUAL = 2,
			EQUAL_LESS = 3,
			EQUAL_MORE = 4,
		}

		private delegate bool Comparation(float i_Value, float i_Target);
		private delegate float Unlock(float i_FinalValue);

		public bool m_Unlocked;
		public bool m_Delete;
		public bool m_Incremantal;
		public int m_Index;
		public bool m_InUsed;
		public float m_InitialValue;
		public float m_CurrentValue;
		public int m_Reward;
		public MissionTypeID.ID m_Type;
		public MissionTierID.ID m_Tier;
		public bool m_Foldout = true;
		public string m_Name = string.Empty;
		public string m_Description = string.Empty;
		public float m_FinalFalue = 1f;
		public OBJECTIVE m_OBJECTIVE = OBJECTIVE.EQUAL;

		/// <summary>
		/// Each method name has two overloads; the delegate type picks the (float, float)
		/// comparison here and the single-float unlock value on the next line.
		/// </summary>
		private static Comparation[] m_CMP = new Comparation[] { MORE, LESS, EQUAL, EQUAL_LESS, EQUAL_MORE };
		/// <summary>
		/// Each entry gives a value that meets its objective: MORE with target 10 gives 11, LESS
		/// gives 9, and the three other objectives give 10.
		/// </summary>
		private static Unlock[] m_UnlockValue = new Unlock[] { MORE, LESS, EQUAL, EQUAL_LESS, EQUAL_MORE };
		#endregion

		#region Intialization
		public MissionInfo()
		{
		}

		/// <summary>
		/// Copies progress and the index as well, not just the definition.
		/// </summary>
		public MissionInfo(MissionInfo ao_SourceInfo)
		{
			m_Unlocked = ao_SourceInfo.m_Unlocked;
			m_Delete = ao_SourceInfo.m_Delete;
			m_Incremantal = ao_SourceInfo.m_Incremantal;
			m_Index = ao_SourceInfo.m_Index;
			m_InUsed = ao_SourceInfo.m_InUsed;
			m_Foldout = ao_SourceInfo.m_Foldout;
			m_Name = ao_SourceInfo.m_Name;
			m_Description = ao_SourceInfo.m_Description;
			m_InitialValue = ao_SourceInfo.m_InitialValue;
			m_FinalFalue = ao_SourceInfo.m_FinalFalue;
			m_CurrentValue = ao_SourceInfo.m_CurrentValue;
			m_Reward = ao_SourceInfo.m_Reward;
			m_OBJECTIVE = ao_SourceInfo.m_OBJECTIVE;
			m_Type = ao_SourceInfo.m_Type;
			m_Tier = ao_SourceInfo.m_Tier;
		}
		#endregion

		#region Properties
		private float Progression
		{
			// Example: initial 2, current 7, target 10 gives (7 - 2) / 10 = 0.5; the divisor is
			// the target, not the distance from the initial value.
			get { return (m_CurrentValue - m_InitialValue) / m_FinalFalue; }
		}
		#endregion

		#region Comparations
		private static bool MORE(float i_Value, float i_Target) { return i_Value > i_Target; }
		private static bool LESS(float i_Value, float i_Target) { return i_Value < i_Target; }
		private static bool EQUAL(float i_Value, float i_Target) { return i_Value == i_Target; }
		private static bool EQUAL_LESS(float i_Value, float i_Target) { return i_Value <= i_Target; }
		private static bool EQUAL_MORE(float i_Value, float i_Target) { return i_Value >= i_Target; }
		#endregion

		#region Unlock values
		private static float MORE(float i_FinalValue) { return i_FinalValue + 1f; }
		private static float LESS(float i_FinalValue) { return i_FinalValue - 1f; }
		private static float EQUAL(float i_FinalValue) { return i_FinalValue; }
		private static float EQUAL_LESS(float i_FinalValue) { return i_FinalValue; }
		private static float EQUAL_MORE(float i_FinalValue) { return i_FinalValue; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Once unlocked, a mission stays unlocked and returns true without changing its value.
		/// Example of an incremental EQUAL_MORE mission with target 5: current 3 plus a report of 2
		/// gives 5, which is at least 5, so it unlocks. EQUAL compares floats exactly.
		/// </summary>
		public bool UpdateValue(float i_Value)
		{
			if (m_Unlocked)
				return true;

			m_CurrentValue = m_Incremantal ? m_CurrentValue + i_Value : i_Value;
			m_Unlocked = m_CMP[(int)m_OBJECTIVE](m_CurrentValue, m_FinalFalue);
			return m_Unlocked;
		}

		/// <summary>
		/// Clears only the unlock flag and the current value; m_InUsed keeps its value.
		/// </summary>
		public void Reset()
		{
			m_Unlocked = false;
			m_CurrentValue = m_InitialValue;
		}

		/// <summary>
		/// For a non-incremental mission the chosen value replaces the current one; for example
		/// LESS with target 10 sets 9, and 9 &lt; 10 unlocks it. An incremental mission adds the
		/// value to its current one instead.
		/// </summary>
		public void ForceUnlock()
		{
			UpdateValue(m_UnlockValue[(int)m_OBJECTIVE](m_FinalFalue));
		}
		#endregion

		#region SaveGame
		/// <summary>
		/// Reads fields in exactly the order WriteBinary writes them, with the three enums stored
		/// as ints. m_Foldout is not stored, so it keeps its default value.
		/// </summary>
		public IDravatroSerializable ReadBinary(BinaryReader aInput)
		{
			int _value = 0;
			DravatroSerializer<bool>.Read(aInput, ref m_Unlocked);
			DravatroSerializer<bool>.Read(aInput, ref m_Delete);
			DravatroSerializer<bool>.Read(aInput, ref m_Incremantal);
			DravatroSerializer<bool>.Read(aInput, ref m_InUsed);
			DravatroSerializer<int>.Read(aInput, ref m_Index);
			DravatroSerializer<string>.Read(aInput, ref m_Name);
			DravatroSerializer<string>.Read(aInput, ref m_Description);
			DravatroSerializer<float>.Read(aInput, ref m_InitialValue);
			DravatroSerializer<float>.Read(aInput, ref m_FinalFalue);
			DravatroSerializer<float>.Read(aInput, ref m_CurrentValue);
			DravatroSerializer<int>.Read(aInput, ref m_Reward);
			DravatroSerializer<int>.Read(aInput, ref _value);
			m_OBJECTIVE = (OBJECTIVE)_value;
			DravatroSerializer<int>.Read(aInput, ref _value);
			m_Type = (MissionTypeID.ID)_value;
			DravatroSerializer<int>.Read(aInput, ref _value);
			m_Tier = (MissionTierID.ID)_value;
			return this;
		}

		public void WriteBinary(BinaryWriter aOutput)
		{
			DravatroSerializer<bool>.Write(aOutput, m_Unlocked);
			DravatroSerializer<bool>.Write(aOutput, m_Delete);
			DravatroSerializer<bool>.Write(aOutput, m_Incremantal);
			DravatroSerializer<bool>.Write(aOutput, m_InUsed);
			DravatroSerializer<int>.Write(aOutput, m_Index);
			DravatroSerializer<string>.Write(aOutput, m_Name);
			DravatroSerializer<string>.Write(aOutput, m_Description);
			DravatroSerializer<float>.Write(aOutput, m_InitialValue);
			DravatroSerializer<float>.Write(aOutput, m_FinalFalue);
			DravatroSerializer<float>.Write(aOutput, m_CurrentValue);
			DravatroSerializer<int>.Write(aOutput, m_Reward);
			DravatroSerializer<int>.Write(aOutput, (int)m_OBJECTIVE);
			DravatroSerializer<int>.Write(aOutput, (int)m_Type);
			DravatroSerializer<int>.Write(aOutput, (int)m_Tier);
		}
		#endregion
	}
}
