/*
 * Marks a hidden object as a clue whose appearance and validity tables give 100 at every
 * difficulty, and turns finding it into an evidence presentation. On discovery, input is blocked,
 * listeners are told, flow is paused and a Hint animation plays. 0.75 seconds later the object
 * moves onto the UI layer, centred and doubled in size, and the loot popup opens with input
 * restored. Accepting the popup plays the EvidenceOUT animation.
 */
using System;
using System.Collections;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using Animator = UnityEngine.Animator;

public class ClueHiddenObject : HiddenObject
{
	public override System.Collections.Generic.Dictionary<MysteryUtility.eMinigameDifficulty, float> AppearanceRates
	{
		// Each get builds a new dictionary with 100 for EASY, MEDIUM and HARD; the setter discards
		// assigned values.
		get
		{
			System.Collections.Generic.Dictionary<MysteryUtility.eMinigameDifficulty, float> rates = new System.Collections.Generic.Dictionary<MysteryUtility.eMinigameDifficulty, float>();
			rates.Add(MysteryUtility.eMinigameDifficulty.EASY, 100f);
			rates.Add(MysteryUtility.eMinigameDifficulty.MEDIUM, 100f);
			rates.Add(MysteryUtility.eMinigameDifficulty.HARD, 100f);
			return rates;
		}
		set
		{
		}
	}

	public override System.Collections.Generic.Dictionary<MysteryUtility.eMinigameDifficulty, float> ValidityRates
	{
		get
		{
			System.Collections.Generic.Dictionary<MysteryUtility.eMinigameDifficulty, float> rates = new System.Collections.Generic.Dictionary<MysteryUtility.eMinigameDifficulty, float>();
			rates.Add(MysteryUtility.eMinigameDifficulty.EASY, 100f);
			rates.Add(MysteryUtility.eMinigameDifficulty.MEDIUM, 100f);
			rates.Add(MysteryUtility.eMinigameDifficulty.HARD, 100f);
			return rates;
		}
		set
		{
		}
	}
	public Action<ClueHiddenObject> OnClueFound;

	protected override void Start()
	{
		base.Start();
		m_IsClue = true;
	}

	protected override void PlayObjectFoundAnim()
	{
		WindowManager.Instance.ActivateInput(false);

		if (OnClueFound != null)
		{
			OnClueFound(this);
		}

		FlowManager.Instance.Pause();
		transform.position = new UnityEngine.Vector3(transform.position.x, transform.position.y, 0); // In case the prop is inside the house
		m_IsMoving = true;
		GetComponent<Animator>().SetTrigger("Hint");
		StartCoroutine(DelayCenterOnScreen());
	}

	private IEnumerator DelayCenterOnScreen()
	{
		yield return new UnityEngine.WaitForSeconds(0.75f);
		CenterOnScreen();
	}

	/// <summary>
	/// The UI layer and sorting order 1 draw the clue above the scene. Vector3.back places it at
	/// (0, 0, -1), and the scale is set to 2 whatever it was before.
	/// </summary>
	private void CenterOnScreen()
	{
		GenericFunctions.SetLayerRecursively(gameObject, "UI");
		GetComponentInChildren<UnityEngine.SpriteRenderer>().sortingOrder = 1;
		transform.position = UnityEngine.Vector3.back;
		transform.localScale = UnityEngine.Vector3.one * 2f;
		ShowEvidencePopup();
	}

	private void Animate()
	{
		m_Animator.SetTrigger("EvidenceIN");
	}

	private void ShowEvidencePopup()
	{
		// Input, blocked since PlayObjectFoundAnim, is turned back on so the popup can be
		// accepted.
		WindowManager.Instance.ActivateInput(true);
		Animate();

		WindowManager.Instance.AddWindow(WindowID.ID.ShowLootPopup, null);
		ShowLootPopup evidencePopUp = (ShowLootPopup)WindowManager.Instance.GetWindow(WindowID.ID.ShowLootPopup);

		AudioManager.Instance.Play(AudioID_Global.mg_hiddenobject_evidence_found);
		evidencePopUp.callback_Accept += OnLoot_Accept;

		VOManager.Instance.Play(AudioID_Global.vo_various_cluefound, VOManager.PlayMode.Queued);
	}

	private void OnLoot_Accept()
	{
		m_Animator.SetTrigger("EvidenceOUT");
	}
}
