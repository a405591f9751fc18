/*
 * Declares a callback type that takes a mission's name and description as strings.
 */
using UnityEngine;


namespace DRAVATRO.Missions
{
	public delegate void MissionCompleted(string i_Name, string i_Description);
}
