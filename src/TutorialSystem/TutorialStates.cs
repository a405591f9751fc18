namespace TutorialSystem
{
	/// <summary>
	/// Named tutorial state indices.
	/// </summary>
	public class TutorialStates
	{
		/// <summary>
		/// Clicked is the first state of a tutorial, the text step that a tap on its button ends.
		/// </summary>
		public enum ebutton
		{
			Clicked = 0
		}
	}
}
