/*
 * Creates the current location's star objectives on Awake. For each slot up to
 * Location.STARS_PER_LEVEL that has a type, it instantiates the matching template from StarsData,
 * gives it its slot index and argument, groups it by type, and completes it if the location
 * already marks that slot unlocked. Other code then reports events by type through TryComplete and
 * TryDisable, and each completion is written back into the location's m_Stars array.
 */
using System.Collections.Generic;
using TutorialSystem;
using UnityEngine;

public class StarManager : MonoBehaviour {
	public Dictionary<StarType, List<StarObjective>> Stars { get { return m_Stars; } }
	Dictionary<StarType, List<StarObjective>> m_Stars = new Dictionary<StarType, List<StarObjective>>();


	private void Awake() {
		if (MysteryManager.Instance.CurrentMystery != null) {
			Location location = MysteryManager.Instance.CurrentMystery.CurrentLocation;
			StarInfo[] starsInfo = new StarInfo[] { location.Data.m_Star1, location.Data.m_Star2, location.Data.m_Star3 };
			for (int i = 0; i < Location.STARS_PER_LEVEL; i++) {
				if (starsInfo[i].m_Type != string.Empty) {
					// Enum.Parse throws on a name that is not a StarType member. Slots of type
					// None are skipped only after parsing.
					StarType starType = (StarType)System.Enum.Parse(typeof(StarType), starsInfo[i].m_Type);
					if (starType == StarType.None) {
						continue;
					}

					StarObjective star = Instantiate(StarsData.Instance.GetStarByType(starType), transform);
					star.Init(i, starsInfo[i].m_Argument);
					// This is subscribed before Complete below, so restoring an already unlocked
					// star also passes through OnStarCompleted, which then leaves the location
					// unchanged.
					star.OnCompleted += OnStarCompleted;
					star.OnDisabled += OnStarDisabled;

					if (!m_Stars.ContainsKey(star.m_Type)) {
						m_Stars[star.m_Type] = new List<StarObjective>();
					}
					m_Stars[star.m_Type].Add(star);

					if (MysteryManager.Instance.IsInitialized() && MysteryManager.Instance.CurrentMystery != null) {
						if (MysteryManager.Instance.CurrentMystery.CurrentLocation.IsStarUnlocked(i)) {
							star.Complete();
						}
					}
				}
			}
		}
	}

	public void TryDisable(StarType i_Type, string i_Value = "") {
		if (m_Stars.ContainsKey(i_Type)) {
			for (int i = 0; i < m_Stars[i_Type].Count; i++) {
				m_Stars[i_Type][i].TryDisable(i_Value);
			}
		}
	}

	public void TryComplete(StarType i_Type, string i_Value = "") {
		if (m_Stars.ContainsKey(i_Type)) {
			for (int i = 0; i < m_Stars[i_Type].Count; i++) {
				m_Stars[i_Type][i].TryComplete(i_Value);
			}
		}
	}

	/// <summary>
	/// A type with no stars counts as completed. Otherwise every star of that type must be
	/// completed.
	/// </summary>
	public bool IsStarCompleted(StarType i_Type) {
		bool completed = true;
		if (m_Stars.ContainsKey(i_Type)) {
			foreach(var star in m_Stars[i_Type]) {
				if(!star.Completed) {
					completed = false;
				}
			}
		}

		return completed;
	}

	/// <summary>
	/// Returns true when there are no stars at all.
	/// </summary>
	public bool AllStarsEarned() {
		foreach (List<StarObjective> stars in m_Stars.Values) {
			for (int j = 0; j < stars.Count; j++) {
				StarObjective star = stars[j];
				if (!star.Completed) {
					return false;
				}
			}
		}

		return true;
	}

	private void OnStarCompleted(StarObjective i_Star) {
		if (MysteryManager.Instance.CurrentMystery != null) {
			if (!MysteryManager.Instance.CurrentMystery.CurrentLocation.IsStarUnlocked(i_Star.Index)) {
				MysteryManager.Instance.CurrentMystery.CurrentLocation.m_Stars[i_Star.Index] = 1;
			}
		}
	}

	private void OnStarDisabled(StarObjective i_Star) {
	}
}
