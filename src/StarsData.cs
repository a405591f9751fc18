/*
 * Singleton lookup from StarType to a StarObjective template, built on Awake from the serialized
 * array. Dictionary.Add throws if two entries share a type, and an unknown type returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarsData : DRAVATRO.Singleton<StarsData> {

	[SerializeField] private StarObjective[] m_Data = new StarObjective[0];

	Dictionary<StarType, StarObjective> m_Stars = new Dictionary<StarType, StarObjective>();

    public override void Awake() {
		base.Awake();

		for (int i = 0; i < m_Data.Length; i++) {
			m_Stars.Add(m_Data[i].m_Type, m_Data[i]);
		}
    }

	public StarObjective GetStarByType(StarType i_Type) {
		if (m_Stars.ContainsKey(i_Type)) {
			return m_Stars[i_Type];
		}
		return null;
	}
}
