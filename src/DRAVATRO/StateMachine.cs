using System;
using System.Collections.Generic;

namespace DRAVATRO
{
	/// <summary>
	/// States are integers, each with LOAD (enter), UNLOAD (exit), UPDATE and FIXED_UPDATE
	/// callbacks. The owner drives it by calling OnUpdate once a frame.
	/// SetState only records the request: the change happens at the start of the next OnUpdate,
	/// where UNLOAD of the old state runs, then LOAD of the new one, then its UPDATE. So a state
	/// may call SetState from its own LOAD callback and still finish that callback first. The last
	/// request of a frame wins, and a request for the current state cancels a pending change and
	/// re-enters nothing. ForceSetState changes at once (UNLOAD, then LOAD), even to the current
	/// state, and drops any pending request.
	/// Before the first change there is no state: CurrentState is NO_STATE and no callback runs.
	/// FIXED_UPDATE callbacks are kept with their state; no owner drives a fixed step, so nothing
	/// runs them.
	/// </summary>
	public class StateMachine
	{
		#region Types
		public enum CallbackType
		{
			LOAD,
			UNLOAD,
			UPDATE,
			FIXED_UPDATE,
		}
		#endregion

		#region Member variables
		public const int NO_STATE = -1;

		/// <summary>
		/// One slot per CallbackType for each state.
		/// </summary>
		private Dictionary<int, Action[]> m_States = new Dictionary<int, Action[]>();
		private int m_CurrentState = NO_STATE;
		private int m_NextState = NO_STATE;
		private bool m_HasNextState = false;
		#endregion

		#region Properties
		public int CurrentState
		{
			get { return m_CurrentState; }
		}
		#endregion

		#region Public Methods
		public void AddState(int i_State)
		{
			if (!m_States.ContainsKey(i_State))
			{
				m_States.Add(i_State, new Action[Enum.GetValues(typeof(CallbackType)).Length]);
			}
		}

		/// <summary>
		/// Several callbacks of one type on one state all run, in the order they were added. A
		/// state not added yet is added.
		/// </summary>
		public void AddCallback(int i_State, CallbackType i_Type, Action i_Callback)
		{
			AddState(i_State);
			m_States[i_State][(int)i_Type] += i_Callback;
		}

		public void SetState(int i_State)
		{
			if (i_State == m_CurrentState)
			{
				m_HasNextState = false;
				return;
			}

			m_NextState = i_State;
			m_HasNextState = true;
		}

		public void ForceSetState(int i_State)
		{
			m_HasNextState = false;
			ChangeState(i_State);
		}

		public void OnUpdate()
		{
			if (m_HasNextState)
			{
				m_HasNextState = false;
				ChangeState(m_NextState);
			}

			Run(m_CurrentState, CallbackType.UPDATE);
		}
		#endregion

		#region Private Methods
		private void ChangeState(int i_State)
		{
			int l_Previous = m_CurrentState;
			Run(l_Previous, CallbackType.UNLOAD);

			m_CurrentState = i_State;
			Run(i_State, CallbackType.LOAD);
		}

		private void Run(int i_State, CallbackType i_Type)
		{
			Action[] l_Callbacks;
			if (m_States.TryGetValue(i_State, out l_Callbacks))
			{
				Action l_Callback = l_Callbacks[(int)i_Type];
				if (l_Callback != null)
				{
					l_Callback();
				}
			}
		}
		#endregion
	}
}
