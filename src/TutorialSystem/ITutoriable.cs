/*
 * Declares three tutorial callbacks, for start, each next state and end, each taking a
 * TutorialType.
 */
namespace TutorialSystem
{
	public interface ITutoriable
	{
		void OnTutorial_Started(TutorialType i_Type);

		void OnTutorial_NextState(TutorialType i_Type, TutorialState i_State);

		void OnTutorial_Ended(TutorialType i_Type);
	}
}
