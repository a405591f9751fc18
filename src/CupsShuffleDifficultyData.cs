/*
 * Turns a serialized list of difficulty settings into a lookup by level number. Awake copies each
 * entry into a dictionary keyed by Level. GetDifficultyInfo checks that dictionary first and then
 * scans the array, returning null when no entry matches. CupsShuffleDifficultyInfo carries the
 * tuning for one level: the range and progression curve of character speeds, and the range, margin
 * and curve of the time before each running event.
 */
using System.Collections.Generic;
using UnityEngine;

public class CupsShuffleDifficultyData : MonoBehaviour {
	[SerializeField]	private CupsShuffleDifficultyInfo[]	m_DifficultyInfos	= new CupsShuffleDifficultyInfo[0];

    private Dictionary<int, CupsShuffleDifficultyInfo>		m_Difficulties		= new Dictionary<int, CupsShuffleDifficultyInfo>();

	//------------------------------------------------------------------------//
	private void Awake() {
		for(int i = 0; i < m_DifficultyInfos.Length; i++) {
			// Dictionary.Add throws ArgumentException on a repeated Level, so every entry needs a
			// unique level.
			m_Difficulties.Add(m_DifficultyInfos[i].Level, m_DifficultyInfos[i]);
		}
	}

	//------------------------------------------------------------------------//
	public CupsShuffleDifficultyInfo GetDifficultyInfo(int i_Level) {
        if (m_Difficulties.ContainsKey(i_Level))
        {
            return m_Difficulties[i_Level];
        }

        // Fallback for levels not in the dictionary, for example when this is called before Awake
        // has filled it. The first array entry with a matching level wins.
        for (int i = 0; i < m_DifficultyInfos.Length; i++)
        {
            if (m_DifficultyInfos[i].Level == i_Level)
            {
                return m_DifficultyInfos[i];
            }
        }

        // Callers must handle null for an unknown level.
        return null;
    }
}

//------------------------------------------------------------------------//
[System.Serializable]
public class CupsShuffleDifficultyInfo {
	[Tooltip("Identifier of the difficulty")]
	[SerializeField] public		int						m_Level = -1;

	[Tooltip("Minimum running speed of the characters")]
	[SerializeField] public		float					m_MinCharacterSpeed = -1;
	[Tooltip("Maximum running speed of the characters")]
	[SerializeField] public		float					m_MaxCharacterSpeed = -1;
	[Tooltip("Progression curve of the characters speed")]
	[SerializeField] public		AnimationCurve			m_CharacterSpeedProgression;

	[Tooltip("Minimum time before starting a running event")]
	[SerializeField] public		float					m_MinEventTime = -1;
	[Tooltip("Maximum time before starting a running event")]
	[SerializeField] public		float					m_MaxEventTime = -1;
	[Tooltip("Time factor that tweaks the time it takes before starting a running event")]
	[SerializeField] public		float					m_EventTimeMargin = -1;
	[Tooltip("Progression curve of the event spawning time")]
	[SerializeField] public		AnimationCurve			m_EventSpeedProgression;

	public	int	Level						{ get { return m_Level;						} }

	public	float	MinimumCharacterSpeed	{ get { return m_MinCharacterSpeed;			} }
	public	float	MaximumCharacterSpeed	{ get { return m_MaxCharacterSpeed;			} }
	public	AnimationCurve	CharacterSpeedProgression { get { return m_CharacterSpeedProgression; } }

	/// <summary>
	/// Despite their names, MinimumEventSpeed and MaximumEventSpeed return the event time values,
	/// m_MinEventTime and m_MaxEventTime.
	/// </summary>
	public	float	MinimumEventSpeed		{ get { return m_MinEventTime;				} }
	public	float	MaximumEventSpeed		{ get { return m_MaxEventTime;				} }
	public	AnimationCurve	EventSpeedProgression { get { return m_EventSpeedProgression; } }
	public	float	EventTimeMargin			{ get { return m_EventTimeMargin;			} }
}
