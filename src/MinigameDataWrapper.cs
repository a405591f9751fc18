/*
 * Serializable entry in a mystery's minigame list. It holds the minigame type as a string limited
 * to eMinigameType names, its MinigameData, three star goals, three probability weights whose
 * defaults sum to 1.0, and cutscene triggers.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MinigameDataWrapper 
{
    [Enum(typeof(MysteryUtility.eMinigameType))]
    public string m_Type;

    public MinigameData m_Minigame;
    public int m_ListIndex = -1;

    public StarInfo m_Star1 = new StarInfo();
    public StarInfo m_Star2 = new StarInfo();
    public StarInfo m_Star3 = new StarInfo();

    [UnityEngine.Range(0.0f, 1.0f)]
    public float m_ProbabilitiesOf10 = 0.3f;

    [UnityEngine.Range(0.0f, 1.0f)]
    public float m_ProbabilitiesOf20 = 0.5f;

    [UnityEngine.Range(0.0f, 1.0f)]
    public float m_ProbabilitiesOf30 = 0.2f;

    [SerializeField]
    public List<CutsceneTriggerEvent> m_CutsceneTriggers = new List<CutsceneTriggerEvent>();
}
