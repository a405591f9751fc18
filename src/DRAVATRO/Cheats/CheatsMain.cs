/*
 * Declares DrawCheats, a parameterless callback type that returns a bool.
 */
using UnityEngine;

namespace DRAVATRO.Cheats
{
	public delegate bool DrawCheats();
}
