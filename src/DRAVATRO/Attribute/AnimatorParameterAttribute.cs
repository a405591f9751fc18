using UnityEngine;

namespace DRAVATRO.Attribute
{
	/// <summary>
	/// Marks a string field that holds the name of a parameter of the object's Animator, for a
	/// drawer.
	/// </summary>
	public class AnimatorParameterAttribute : PropertyAttribute
	{
	}
}
