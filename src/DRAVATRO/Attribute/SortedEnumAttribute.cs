using UnityEngine;

namespace DRAVATRO.Attribute
{
	/// <summary>
	/// Marks an enum field for a drawer that lists its names sorted.
	/// </summary>
	public class SortedEnumAttribute : PropertyAttribute
	{
		public bool m_Sorted;

		public SortedEnumAttribute(bool i_Sorted)
		{
			m_Sorted = i_Sorted;
		}
	}
}
