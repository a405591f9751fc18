/*
 * Step counter for one tutorial type. Start notifies the ITutoriable and moves to state 0. Each
 * completed state moves on to a new TutorialState with the next index unless the state is marked
 * final, and finishing notifies the ITutoriable and raises OnCompleted.
 */
namespace TutorialSystem {
	public class Tutorial {

		ITutoriable m_Tutoriable;
		TutorialType m_Type;
		int m_CurrentStateIndex = -1;
		TutorialState m_CurrentState;

		public System.Action OnStarted;
		public System.Action<TutorialState> OnNextState;
		public System.Action OnCompleted;

		public Tutorial(ITutoriable i_Tutoriable, TutorialType i_Type) {
			m_Tutoriable = i_Tutoriable;
			m_Type = i_Type;
		}

		public TutorialType TutorialType { get { return m_Type; } }
		public int CurrentState { get { return m_CurrentStateIndex; } }

		public void Start() {
			m_Tutoriable.OnTutorial_Started(m_Type);
			OnStarted?.Invoke();
			Next();
		}

		public void Next() {
			m_CurrentStateIndex++;
			TutorialState state = new TutorialState(m_CurrentStateIndex);
			m_CurrentState = state;
			m_Tutoriable.OnTutorial_NextState(m_Type, state);
			OnNextState?.Invoke(state);
		}

		public void CompleteState() {
			// m_CurrentState is set only by Next, so Start must have run before this.
			if (m_CurrentState.m_FinalState) {
				Complete();
			} else {
				Next();
			}
		}

		public void TryCompleteState(TutorialType i_Type, int i_State) {
			// Only a report matching this tutorial's type and current index moves it on, so late
			// or duplicate reports are ignored.
			if (m_Type == i_Type && m_CurrentStateIndex == i_State) {
				m_CurrentState.Complete();
				CompleteState();
			}
		}

		public void Complete() {
			m_Tutoriable.OnTutorial_Ended(m_Type);
			OnCompleted?.Invoke();
		}

		public void ForceComplete() {
			m_CurrentState.Complete();
			Complete();
		}
	}
}
