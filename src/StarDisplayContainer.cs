/*
 * Builds one StarUIDisplay for each star objective of a StarManager and places them on anchors in
 * the order the dictionary enumerates them. It keeps the displays in step through the stars'
 * completion and disable events, and each completion fires the "ShowStars" trigger again.
 */
using System.Collections.Generic;
using TutorialSystem;
using UnityEngine;
using UnityEngine.UI;

public class StarDisplayContainer : MonoBehaviour {

	[SerializeField] private StarUIDisplay m_StarUIDisplayPrefab;
	[SerializeField] private List<Transform> m_StarAnchors = new List<Transform>();

	private Animator m_Animator;
	private List<StarUIDisplay> m_StarDisplays = new List<StarUIDisplay>();

	public void Init(StarManager i_Manager) {
		m_StarDisplays = new List<StarUIDisplay>();
		int i = 0;
		foreach (List<StarObjective> stars in i_Manager.Stars.Values) {
			for (int j = 0; j < stars.Count; j++) {
				StarObjective star = stars[j];
				// The anchor index counts across all type lists, so there must be at least as many
				// anchors as stars.
				StarUIDisplay prefab = Instantiate(m_StarUIDisplayPrefab, m_StarAnchors[i]);
				prefab.SetComplete(false);
				prefab.SetIcon(star.m_Icon);
				m_StarDisplays.Add(prefab);
				if (star.Completed) {
					prefab.SetComplete();
				}
				star.OnDisabled += OnStarDisabled;
				star.OnCompleted += OnStarCompleted;
				i++;
			}
		}
		m_Animator = GetComponent<Animator>();
	}

	public void ShowStars() {
		if (m_Animator != null) {
			m_Animator.SetTrigger("ShowStars");
		}
	}

	private void OnStarDisabled(StarObjective i_Star) {
		// The display is found by the star's Index, not by the order it was created in, so the two
		// orders must agree.
		m_StarDisplays[i_Star.Index].Disable();
	}

	private void OnStarCompleted(StarObjective i_Star) {
		m_StarDisplays[i_Star.Index].SetComplete();
		m_Animator.SetTrigger("ShowStars");
	}
}
