/*
 * Gives a window a sort value: a fixed base for each named group, or m_Value when the group is
 * Custom.
 */
namespace DRAVATRO.Window
{
	[System.Serializable]
	public class Layer
	{
		public int m_Value;
		public Group m_Group = Group.Menu;

		public int Value
		{
			// Group indexes the base table, so Popup gives 65; m_Value is ignored unless Group is
			// Custom.
			get { return m_Group == Group.Custom ? m_Value : m_BaseGroupValues[(int)m_Group]; }
		}

		public static readonly int[] m_BaseGroupValues = new int[]{ 5, 35, 65, 95 };

		public enum Group
		{
			Background,
			Menu,
			Popup,
			Loading,

			Custom
		}
	}
}
