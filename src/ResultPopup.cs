/*
 * End-of-level result screen. Awake places a result character under m_CharacterTransform and hides
 * the reward pop-ups. Start plays the end-level audio and fills the balances and star goals for
 * the current mystery. Win or Lose then set the title and the character's mood; StarUnlocked and
 * OnSnacksShown play star sounds and start coroutines that add snacks and coins to
 * ProgressionManager. Each navigation button pools the character, closes and queues a scene
 * through LoadingWindow, and WindowClosed resumes the flow and stops the stinger.
 */
using System;
using System.Collections;
using CutsceneSystem;
using RenneVan;
using DRAVATRO;
using DRAVATRO.Audio;
using CostumeSystem;
using TMPro;
using UnityEngine;

public class ResultPopup : BaseWindow
{
	[Header("Result")]
	[SerializeField]
	private TextMeshProUGUI m_TitleLabel;

	[SerializeField]
	private TextMeshProUGUI m_SelbevelSnacksLabel;

	[SerializeField]
	private ResultStarDisplay[] m_StarDisplays = new ResultStarDisplay[0];

	[SerializeField]
	private Sprite m_CompleteStarSprite;

	[SerializeField]
	private Transform m_CharacterTransform;

	[SerializeField]
	[Header("Selbevel Snacks")]
	private Animator m_SnackPanelAnimator;

	[SerializeField]
	private Animator m_RewardAnimator;

	[SerializeField]
	private TextMeshProUGUI m_RewardLabel;

	[Header("Bonanza Coins")]
	[SerializeField]
	private Animator m_BonanzaPanelAnimator;

	[SerializeField]
	private Animator m_BonanzaRewardAnimator;

	[SerializeField]
	private TextMeshProUGUI m_BonanzaRewardLabel;

	[SerializeField]
	private TextMeshProUGUI m_BonanzaCoinsLabel;

	[Header("Bonus Fx Properties")]
	[SerializeField]
	private BlitBonusFx m_BlitBonusFx;

	[SerializeField]
	private ResourcesAsset m_BonusSnacksFx;

	/// <summary>
	/// Set through SetMinigame; it must be set before OnSnacksShown and PlayVO, which read it
	/// without a null check.
	/// </summary>
	protected Minigame m_Minigame;

	private CutsceneCharacter m_ResultCharacter;

	/// <summary>
	/// The character is set up in Awake so it exists as soon as the window is created, before Start
	/// and before Win or Lose.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		InitSelbevel();
		// Hidden until a reward sequence switches them on.
		m_RewardAnimator.gameObject.SetActive(false);
		m_BonanzaRewardAnimator.gameObject.SetActive(false);
	}

	private void Start()
	{
		Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_global_level_completed, null);
		// The level's music stops before the end-level stinger plays.
		Singleton<AudioManager>.Instance.Stop(LoadingWindow.m_CurrentMusic);
		Singleton<AudioManager>.Instance.Play(AudioID_Global.stinger_endlevel, null);
		// With no current mystery, the labels and stars keep their prefab content.
		if (Singleton<MysteryManager>.Instance.CurrentMystery != null)
		{
			MinigameDataWrapper currentMinigameDataWrapper = Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameDataWrapper;
			// Only three goals exist, so the loop below relies on there being at most three star
			// displays.
			StarInfo[] starGoals = new StarInfo[3] { currentMinigameDataWrapper.m_Star1, currentMinigameDataWrapper.m_Star2, currentMinigameDataWrapper.m_Star3 };
			m_SelbevelSnacksLabel.text = Singleton<ProgressionManager>.Instance.SelbevelSnacks.ToString();
			m_BonanzaCoinsLabel.text = Singleton<ProgressionManager>.Instance.BonanzaCoins.ToString();
			if (m_StarDisplays.Length > 0)
			{
				for (int i = 0; i < m_StarDisplays.Length; i++)
				{
					// Only unlocked stars have their animator object switched on; the goal text is
					// filled for every display.
					if (Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocation.IsStarUnlocked(i))
					{
						m_StarDisplays[i].m_Animator.gameObject.SetActive(true);
					}
					m_StarDisplays[i].m_Info.text = starGoals[i].GetDescription();
				}
			}
		}
	}

	public override bool OnBackButton()
	{
		// Back behaves like Next.
		OnClick_Next();
		return true;
	}

	public void StarUnlocked(int i_Star)
	{
		// Plays the sound only if the given star is unlocked at the current location.
		if (Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocation.IsStarUnlocked(i_Star))
		{
			Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_global_star_collected, null);
		}
	}

	/// <summary>
	/// During a minigame the character comes from the pool, picking Shaggy or Selbevel with equal
	/// chance, since Range(0, 2) gives 0 or 1; otherwise Selbevel is instantiated from cutscene
	/// resources.
	/// </summary>
	private void InitSelbevel()
	{
		if (MysteryManager.IsPlayingMinigame)
		{
			m_ResultCharacter = ((UnityEngine.Random.Range(0, 2) <= 0) ? Singleton<PoolManager>.Instance.GetObjectForType("Shaggy", false).GetComponent<CutsceneCharacter>() : Singleton<PoolManager>.Instance.GetObjectForType("SelbevelDoo", false).GetComponent<CutsceneCharacter>());
		}
		else
		{
			CutsceneCharacter character = Singleton<CutsceneManager>.Instance.Resources.GetCharacter("SelbevelDoo");
			m_ResultCharacter = UnityEngine.Object.Instantiate(character, m_CharacterTransform, true);
			// The copy keeps the asset's name, without "(Clone)", as PlayVO picks the voice by it.
			m_ResultCharacter.name = character.name;
		}
		// Moved to the UI layer so the UI camera renders it; RemoveSelbevel sets it back to Cutscene
		// before pooling.
		GenericFunctions.SetLayerRecursively(m_ResultCharacter.gameObject, "UI");
		// The parent is set while keeping the world position, then local position and scale are
		// reset, so pooled and instantiated characters end up in the same spot.
		m_ResultCharacter.transform.SetParent(m_CharacterTransform, true);
		m_ResultCharacter.transform.localPosition = new Vector3(0f, 0f, 0f);
		m_ResultCharacter.transform.localScale = new Vector3(1f, 1f, 1f);
		// Base pose; Win and Lose add the happy or sad variant later.
		m_ResultCharacter.SetTrigger("ResultScreen");
	}

	public virtual void SetMinigame(Minigame i_Minigame)
	{
		m_Minigame = i_Minigame;
	}

	public void Win()
	{
		PlayVO();
		m_ResultCharacter.SetTrigger("ResultScreen.Happy");
		m_TitleLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_LevelCompleted);
	}

	public void Lose()
	{
		m_ResultCharacter.SetTrigger("ResultScreen.Sad");
		m_TitleLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_LevelFailed);
	}

	private void PlayVO()
	{
		// SandwichTower and SnackTime get one voice set and every other minigame gets the speedrun
		// set; any character not named "SelbevelDoo" gets the Shaggy line.
		if (m_Minigame is SandwichTowerManager || m_Minigame is SnackTimeManager)
		{
			Singleton<VOManager>.Instance.Play((m_ResultCharacter.name != "SelbevelDoo") ? AudioID_Global.blcts_mg_Result_Shaggy_SnackTimeSandwichTower : AudioID_Global.blcts_mg_Result_Selbevel_SnackTimeSandwichTower);
		}
		else
		{
			Singleton<VOManager>.Instance.Play((m_ResultCharacter.name != "SelbevelDoo") ? AudioID_Global.blcts_mg_Result_Shaggy_Speedrun : AudioID_Global.blcts_mg_Result_Selbevel_Speedrun);
		}
	}

	/// <summary>
	/// The character goes back to the pool in every case, including the copy instantiated outside
	/// minigames; its layer goes back to Cutscene and its scale to one.
	/// </summary>
	private void RemoveSelbevel()
	{
		GenericFunctions.SetLayerRecursively(m_ResultCharacter.gameObject, "Cutscene");
		Singleton<PoolManager>.Instance.PoolObject(m_ResultCharacter.gameObject);
		m_ResultCharacter.transform.localScale = Vector3.one;
	}

	public void OnButton_Shown()
	{
		Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_button_appears, null);
	}

	public void OnSnacksShown()
	{
		// Snacks and coins run as separate coroutines at the same time; each one is skipped when
		// its count is zero or less.
		if (m_Minigame.SelbevelSnacksFound > 0)
		{
			StartCoroutine(PlayBonusSequence(m_Minigame.SelbevelSnacksFound));
		}
		if (m_Minigame.BonanzaCoinsFound > 0)
		{
			StartCoroutine(PlayBonanzaSequence(m_Minigame.BonanzaCoinsFound));
		}
	}

	private IEnumerator PlayBonusSequence(int i_SnacksEarned)
	{
		// A multiplier above 1 plays the bonus effect first: the fx appears 0.4 s after the blit
		// starts and is removed 2 s later, adding 2.4 s before the reward shows.
		float bonusSnacksMultiplier = Singleton<CostumeManager>.Instance.GetBonusValue(CostumeBonusType.IncreaseSelbevelSnacksReward, CostumeManager.BonusOperation.Multiplicative);
		if (bonusSnacksMultiplier > 1f)
		{
			m_BlitBonusFx.StartBlitAnimationIn();
			yield return new WaitForSeconds(0.4f);
			GameObject bonusSnacksFx = UnityEngine.Object.Instantiate(m_BonusSnacksFx.Load<GameObject>(), base.transform);
			bonusSnacksFx.transform.SetParent(base.transform);
			yield return new WaitForSeconds(2f);
			// The fx may already be gone, since Unity's null check is also true for destroyed
			// objects.
			if (bonusSnacksFx != null)
			{
				UnityEngine.Object.Destroy(bonusSnacksFx);
			}
			m_BlitBonusFx.StartBlitAnimationOut();
		}
		// The shown reward is rounded up: 5 snacks with a 1.5 multiplier gives 7.5, shown as "+8";
		// with no bonus the multiplier is 1 and 5 stays 5.
		m_RewardLabel.text = "+" + Mathf.CeilToInt(bonusSnacksMultiplier * i_SnacksEarned);
		m_RewardAnimator.gameObject.SetActive(true);
		m_RewardLabel.gameObject.SetActive(true);
		m_RewardAnimator.SetTrigger("SnacksEarned");
		Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_scoobysnack_score_increase, null);
		yield return new WaitForSeconds(0.6f);
		m_SnackPanelAnimator.SetTrigger("ExtraSnacks");
		Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_global_scoobysnack_collected, null);
		// The balance is raised 0.6 s after the pop-up, by the same rounded-up amount that was
		// shown.
		Singleton<ProgressionManager>.Instance.SelbevelSnacks += Mathf.CeilToInt(bonusSnacksMultiplier * i_SnacksEarned);
		m_SelbevelSnacksLabel.text = Singleton<ProgressionManager>.Instance.SelbevelSnacks.ToString();
	}

	private IEnumerator PlayBonanzaSequence(int i_CoinsEarned)
	{
		// Coins get no costume multiplier.
		m_BonanzaRewardLabel.text = "+" + i_CoinsEarned;
		m_BonanzaRewardAnimator.gameObject.SetActive(true);
		m_BonanzaRewardLabel.gameObject.SetActive(true);
		m_BonanzaRewardAnimator.SetTrigger("SnacksEarned");
		yield return new WaitForSeconds(0.6f);
		// The reward animator reuses the "SnacksEarned" trigger; only the panel trigger is
		// specific to coins.
		m_BonanzaPanelAnimator.SetTrigger("ExtraBonanzaCoins");
		Singleton<ProgressionManager>.Instance.BonanzaCoins += i_CoinsEarned;
		m_BonanzaCoinsLabel.text = Singleton<ProgressionManager>.Instance.BonanzaCoins.ToString();
	}

	public void OnClick_Costumes()
	{
		RemoveSelbevel();
		Close();
		// Records the mystery's selector window as the costume window's previous window, then
		// loads Navigation with the costume window.
		WindowID.ID selectorWindowId = (WindowID.ID)Enum.Parse(typeof(WindowID.ID), Singleton<MysteryManager>.Instance.CurrentMystery.Data.m_SelectorID);
		CostumeWindow.PREVIOUS_WINDOW = selectorWindowId;
		LoadingWindow.m_NextScene = SceneID.ID.Navigation;
		LoadingWindow.m_NextWindow = WindowID.ID.CostumeWindow;
		LoadingWindow.m_NextGameState = FlowManager.GameState.Menu;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
	}

	public void OnClick_Restart()
	{
		RemoveSelbevel();
		Close();
		// Restart reloads the current minigame's scene without setting m_NextWindow.
		LoadingWindow.m_NextScene = Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData.GetSceneID();
		LoadingWindow.m_NextGameState = FlowManager.GameState.Menu;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
	}

	public void OnClick_Next()
	{
		RemoveSelbevel();
		Close();
		WindowID.ID selectorWindowId = (WindowID.ID)Enum.Parse(typeof(WindowID.ID), Singleton<MysteryManager>.Instance.CurrentMystery.Data.m_SelectorID);
		LoadingWindow.m_NextScene = SceneID.ID.Navigation;
		LoadingWindow.m_NextWindow = selectorWindowId;
		LoadingWindow.m_NextGameState = FlowManager.GameState.Menu;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
	}

	protected override void WindowClosed()
	{
		base.WindowClosed();
		Singleton<FlowManager>.Instance.Resume();
		// The stinger started in Start is stopped, in case it is still playing.
		Singleton<AudioManager>.Instance.Stop(AudioID_Global.stinger_endlevel);
	}
}
