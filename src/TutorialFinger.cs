/*
 * Tutorial pointer that passes named triggers to its Animator and plays the tutorial sound.
 */
using UnityEngine;

public class TutorialFinger : MonoBehaviour {

	[SerializeField] Animator m_Animator;

	public void Trigger(string i_Trigger) {
		m_Animator.SetTrigger(i_Trigger);
	}

	public void PlayTutorialSound() {
		DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_tutorial);
	}
}
