/*
 * Runs the daily reward doors. Start builds an eight-entry reward list, shuffles it and hooks
 * every child RewardDoor. Each tap pays out the reward at the front of the list and removes it, so
 * rewards come out in shuffled order whichever door is tapped. Once fewer than seven rewards
 * remain and none is a monster, monsters are added and the list is reshuffled. Revealing a monster
 * starts QuitDailyRewards, which credits snacks, flies them to the counter, and then shows the box
 * popup or returns to navigation.
 */
using CutsceneSystem;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class DailyRewardsManager : Minigame
{
    public enum eRewardType
	{
		SELBEVEL_SNACK,
		SELBEVEL_BOX,
		CHARACTER,
		MONSTER,
	}

	/// <summary>
	/// Total captured in Start so OnFXDone can show how many snacks this session added.
	/// </summary>
	private int m_InitialNumberOfSelbevelSnacks = 0;

	[Header("Reward Probabilities")]
	[Range(0.0f, 1.0f)] [SerializeField] private float m_ProbabilityOfSelbevelBox = 0.25f;
	[Range(0.0f, 1.0f)] [SerializeField] private float m_ProbabilityOfCharacter = 0.4f;
	[Range(0.0f, 1.0f)]
	[SerializeField] private float m_ProbabilityOfAdditionalMonster = 0.05f;

	[SerializeField] private ResourcesAsset m_BackgroundSprite = null;
	[SerializeField] private SpriteRenderer m_BackgroundRenderer = null;
	[SerializeField] private FadeTo m_Title = null;
	/// <summary>
	/// Doors not yet opened; a door is removed when tapped.
	/// </summary>
	private List<RewardDoor> m_Doors = new List<RewardDoor>();
	/// <summary>
	/// Pending rewards; index 0 is paid out on the next tap.
	/// </summary>
	private List<eRewardType> m_Rewards = new List<eRewardType>();

	[SerializeField] private ResourcesAsset m_VillainFoundFX = null;

	[SerializeField] private GameObject m_VillainFoundFXCanvas = null;

	[SerializeField] private ResourcesAsset m_SelbevelTrailFX = null;
	[SerializeField] private Transform m_TrailFXAnchor;

	[SerializeField] private TextMeshProUGUI m_TotalSelbevelSnacksText = null;
	[SerializeField] private TextMeshProUGUI m_SelbevelSnacksEarnedText = null;
	[SerializeField] private Animator m_SnacksEarnedAnimator;


	[Header("Character Prefabs :")]
	[SerializeField] private List<GameObject> m_Characters = new List<GameObject>();
	[Header("Monster Prefabs :")]
	[SerializeField] private List<GameObject> m_Monsters = new List<GameObject>();

	[Header("Selbevel Snack/Box prefabs :")]
	[SerializeField] private GameObject m_SelbevelSnack;
	[SerializeField] private GameObject m_SelbevelBox;
	/// <summary>
	/// Decides whether QuitDailyRewards ends on the box popup instead of navigation.
	/// </summary>
	private bool m_EarnedSelbevelBox = false;
	/// <summary>
	/// Once set, Escape no longer triggers a quit during the end sequence.
	/// </summary>
	private bool m_GameOver = false;
	/// <summary>
	/// Visual children of spawned snacks, later flown to the counter and hidden.
	/// </summary>
	private List<GameObject> m_EarnedSelbevelSnacks = new List<GameObject>();

	protected override void Start()
    {
		InitRewards();
		InitDoors();

		m_BackgroundRenderer.sprite = m_BackgroundSprite.Load<Sprite>();
		m_BackgroundRenderer.size = new Vector2(20f, 14f);

		m_TotalSelbevelSnacksText.text = Singleton<ProgressionManager>.Instance.SelbevelSnacks.ToString();

		// Pre-pools five of each effect so GetObjectForType can hand them out later.
		Singleton<PoolManager>.Instance.AddPrefabToPool(m_SelbevelTrailFX, null, 5);
		Singleton<PoolManager>.Instance.AddPrefabToPool(m_VillainFoundFX, null, 5);

		m_InitialNumberOfSelbevelSnacks = Singleton<ProgressionManager>.Instance.SelbevelSnacks;
	}

	protected override void Update()
	{
		// Quit mode if escape is pressed
		if ( Input.GetKeyDown( KeyCode.Escape ) && !m_GameOver)
		{
			LoadingWindow.m_NextScene = SceneID.ID.Navigation;
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MysteryVanWindow);
		}
	}
	/// <summary>
	/// The character loop stops at the first failed roll, at 8 entries, or when every character
	/// prefab has an entry. Example: probability 0.4, three characters, rolls 0.1, 0.3, 0.7 give
	/// two characters; a box roll of 0.2 adds a box; five snacks bring the total to 8.
	/// </summary>
	private void InitRewards()
	{
		// Characters
		for (int i = 0; Random.Range(0f, 1f) < m_ProbabilityOfCharacter && m_Rewards.Count < 8 && i < m_Characters.Count; i++)
			m_Rewards.Add(eRewardType.CHARACTER);

		// Selbevel Box
		if (Random.Range(0f, 1f) < m_ProbabilityOfSelbevelBox && m_Rewards.Count < 8)
			m_Rewards.Add(eRewardType.SELBEVEL_BOX);

		// Selbevel Snacks
		while (m_Rewards.Count < 8)
			m_Rewards.Add(eRewardType.SELBEVEL_SNACK);
	}

	/// <summary>
	/// One monster is guaranteed, and each extra needs another successful roll, capped at 100
	/// entries; the shuffle mixes them among the remaining rewards.
	/// </summary>
	private void InitMonsters()
	{
		// One monster
		m_Rewards.Add(eRewardType.MONSTER);

		// Additional monsters ?
		while (Random.Range(0f, 1f) < m_ProbabilityOfAdditionalMonster && m_Rewards.Count < 100)
			m_Rewards.Add(eRewardType.MONSTER);

		m_Rewards.Shuffle();
	}

	private void InitDoors()
	{
		m_Doors = GetComponentsInChildren<RewardDoor>().ToList();

		// Shuffled so the payout order does not follow the order in which rewards were added.
		m_Rewards.Shuffle();

		for (int i = 0; i < m_Doors.Count; ++i)
		{
			m_Doors[i].OnDoorTap += OnDoorTap;
		}
	}

	private void OnDoorTap(RewardDoor i_Door)
	{
		Singleton<AudioManager>.Instance.Play(AudioID_Global.daily_door_open);

		// Unsubscribing, together with RewardDoor clearing its own delegate, makes each door pay
		// out only once.
		i_Door.OnDoorTap -= OnDoorTap;
		m_Doors.Remove(i_Door);

		// Get earned reward
		EarnReward(m_Rewards[0], i_Door.transform.position);

		// Remove reward from pool
		m_Rewards.RemoveAt(0);

		// With eight starting rewards, this first holds after the second tap (6 left), so a
		// monster can appear from the third door onward.
		if (!m_Rewards.Contains( eRewardType.MONSTER ) && m_Rewards.Count < 7)
			InitMonsters();
	}

	/// <summary>
	/// Searches direct children only and returns the first name match, or null.
	/// </summary>
	private GameObject GetChildByName(GameObject i_Parent, string i_Name)
	{
		for (int i = 0; i < i_Parent.transform.childCount; i++)
		{
			if (i_Parent.transform.GetChild(i).name == i_Name)
				return i_Parent.transform.GetChild(i).gameObject;
		}
		return null;
	}

	private void EarnReward(eRewardType i_RewardType, Vector3 i_Position)
	{
		switch (i_RewardType)
		{
			case eRewardType.SELBEVEL_SNACK:
				Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_global_scoobysnack_collected);

				GameObject selbevelSnack = GameObject.Instantiate(m_SelbevelSnack);

				selbevelSnack.transform.position = i_Position;
				m_EarnedSelbevelSnacks.Add(GetChildByName(selbevelSnack, "Visual"));
				break;
			case eRewardType.SELBEVEL_BOX:
				Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_global_scoobysnack_collected);

				GameObject selbevelBox = GameObject.Instantiate(m_SelbevelBox);

				selbevelBox.transform.position = i_Position;
				m_EarnedSelbevelBox = true;
				break;
			case eRewardType.CHARACTER:
				// The chosen prefab is removed so no character appears twice; InitRewards adds at
				// most m_Characters.Count character entries, so the list has an entry for each
				// one.
				int rdmCharacterIndex = Random.Range(0, m_Characters.Count);

				GameObject character = GameObject.Instantiate(m_Characters[rdmCharacterIndex]);
				m_Characters.RemoveAt(rdmCharacterIndex);
				character.SetLayerRecursively("Default");
				character.transform.position = i_Position + Vector3.down;
				character.GetComponent<CutsceneCharacter>().Visual.transform.localScale = Vector3.one;
				break;
			case eRewardType.MONSTER:
				Singleton<AudioManager>.Instance.Play(AudioID_Global.daily_door_content_monster);

				// The pooled effect is parented under the canvas, and zeroed offsets make its
				// edges sit on its anchors.
				GameObject foundFX = Singleton<PoolManager>.Instance.GetObjectForType(m_VillainFoundFX.GetName(), false);
				foundFX.transform.localScale = Vector3.one;
				foundFX.GetComponent<RectTransform>().SetParent(m_VillainFoundFXCanvas.transform);
				foundFX.GetComponent<RectTransform>().offsetMax = Vector2.zero;
				foundFX.GetComponent<RectTransform>().offsetMin = Vector2.zero;

				GameObject monster = GameObject.Instantiate(m_Monsters[Random.Range(0, m_Monsters.Count)]);
				monster.SetLayerRecursively("Default");
				monster.transform.position = i_Position;

				// Any monster ends the session.
				StartCoroutine(QuitDailyRewards());
				break;
		}
	}

	private void ShowSelbevelBoxPopup()
	{
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.SelbevelSnackBoxPopup);
		m_Title.GoalAlpha = 0f;
		m_Title.Begin();

		// The popup gets a reference back to this minigame after it is added.
		var selbevelPopup = (SelbevelSnackBoxPopup)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.SelbevelSnackBoxPopup);
		if (selbevelPopup != null)
		{
			selbevelPopup.m_Minigame = this;
		}
	}

	private void StartFXTrail(GameObject i_FXedObject)
	{
		// The trail is attached just behind the snack, the snack's MoveTo sends it to the anchor,
		// and the parent animator plays OUT.
		GameObject trailFX = Singleton<PoolManager>.Instance.GetObjectForType(m_SelbevelTrailFX.GetName(), false);
		trailFX.transform.SetParent(i_FXedObject.transform);
		trailFX.transform.localPosition = Vector3.back;

		MoveTo moveTo = i_FXedObject.GetComponent<MoveTo>();
		moveTo.GoalPosition = m_TrailFXAnchor.position + Vector3.back;
		moveTo.Begin();

		i_FXedObject.GetComponentInParent<Animator>().SetTrigger("OUT");	
	}

	private void OnFXDone()
	{
		m_TotalSelbevelSnacksText.text = Singleton<ProgressionManager>.Instance.SelbevelSnacks.ToString();

		// Snacks were already added in QuitDailyRewards. Example: 10 at Start plus 3 earned shows
		// a total of 13 and "+ 3".
		m_SelbevelSnacksEarnedText.text = "+ " + (Singleton<ProgressionManager>.Instance.SelbevelSnacks - m_InitialNumberOfSelbevelSnacks).ToString();
		m_SnacksEarnedAnimator.SetTrigger("SnacksEarned");
		Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_scoobysnack_score_increase);

		for (int i = 0; i < m_EarnedSelbevelSnacks.Count; ++i)
		{
			m_EarnedSelbevelSnacks[i].SetActive(false);
		}
	}

	/// <summary>
	/// Marks the game over, records the login time and refreshes the notification, then blocks
	/// input. After 1.5 s each earned snack flies and adds one to the total. After 0.9 s the labels
	/// update, and after 0.75 s input returns before the box popup or the navigation scene.
	/// </summary>
	private IEnumerator QuitDailyRewards()
	{
		m_GameOver = true;

		Singleton<ProgressionManager>.Instance.LastLogin = System.DateTime.Now;
		Singleton<NotificationManager>.Instance.RefreshDailyNotification();
		Singleton<WindowManager>.Instance.ActivateInput( false );
		yield return new WaitForSeconds(1.5f);
		for (int i = 0; i < m_EarnedSelbevelSnacks.Count; ++i)
		{
			StartFXTrail(m_EarnedSelbevelSnacks[i]);
			++Singleton<ProgressionManager>.Instance.SelbevelSnacks;
		}
		if (m_EarnedSelbevelSnacks.Count > 0)
        {
			Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_movement_scoobysnack_to_score);

		}

		yield return new WaitForSeconds( 0.9f );
		OnFXDone();
		yield return new WaitForSeconds( 0.75f );
		Singleton<WindowManager>.Instance.ActivateInput( true );
		if ( m_EarnedSelbevelBox )
		{
			ShowSelbevelBoxPopup();
			// Stops here so navigation is not queued while the box popup is open.
			yield break;
		}

		LoadingWindow.m_NextScene = SceneID.ID.Navigation;
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MysteryVanWindow);
	}
}
