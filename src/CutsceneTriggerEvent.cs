/*
 * Serializable record pairing a cutscene asset name with a trigger type and a condition string.
 */
using DRAVATRO;
using UnityEngine;

[System.Serializable]
public class CutsceneTriggerEvent
{
	[File("Assets\\Prefabs\\Cutscenes\\", "asset", false, "_")]
	public string m_CutsceneName;
	[Enum(typeof(CutsceneTriggerType))]
	public string m_Trigger;
	public string m_Condition;
}
