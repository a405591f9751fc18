/*
 * Runs a hidden-object round: it loads candidate objects, draws the ones to find by difficulty
 * weights, puts their cards in a HUD tray and counts finds until the round is won. A state object
 * set through ChangeState gets OnExecute every frame, while object, tray and timer events drive
 * the game through the handler methods. Init must run before the HUD, Tray and Timer properties or
 * object loading are used, because it adds the HUD window they read from. Snacks, bonanza coins,
 * hints, stars and the scripted tutorial steps all read and change the same lists of current and
 * unused objects.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using TutorialSystem;
using CutsceneSystem;
using DRAVATRO;
using RenneVan;

public class HiddenObjectManager : Minigame, IHintable, ITutoriable
{
	public MysteryUtility.eMinigameDifficulty m_CurrentDifficultyLevel;

	/// <summary>
	/// Objects the player must find this round; FeedHiddenObjects puts each one's tray item in the
	/// tray and hooks its found, bad-tap and tray events.
	/// </summary>
	private List<HiddenObject> m_CurrentHiddenObjects = new List<HiddenObject>();
	/// <summary>
	/// Loaded objects not drawn for this round; they stay in the scene, and a tap on one still
	/// costs time through OnHiddenObjectBadTap.
	/// </summary>
	private List<HiddenObject> m_UnusedHiddenObjects = new List<HiddenObject>();

	/// <summary>
	/// Default round length and bad-tap penalty; FetchAttributes can replace both from mystery
	/// data.
	/// </summary>
	public float m_NumberOfSecondsOnTimer = 30;
	public float m_SecondsToAddPerBadTap = 3;
	public float m_SecondsToRemovePerBattery = 5;

	[Range(0, 10)]
	public int m_NumberOfHiddenSnacksFirstTime = 4;
	[Range(0, 10)]
	public int m_NumberOfHiddenSnacksSecondTime = 2;
	[Range(0, 10)]
	public int m_NumberOfBonanzaCoins = 2;

	private WindowID.ID m_CurrentWindowID;
	private HiddenObjectHUDWindow m_HiddenObjectHUD;
	private HiddenObjectTray m_Tray;
	private Timer m_Timer;
	private Transform m_HiddenObjectContainer;

	[SerializeField]
	private HiddenObjectLoader m_HiddenObjectLoader;
	[SerializeField]
	private Transform m_InteractiveItemTransform;

	[SerializeField]
	private ResourcesAsset m_HintFX;
	[SerializeField]
	private ResourcesAsset m_ObjectFoundBigFX;
	[SerializeField]
	private ResourcesAsset m_ObjectFoundSmallFX;
	[SerializeField]
	private GameObject m_HiddenSelbevelSnack;
	[SerializeField]
	private GameObject m_HiddenBonanzaCoin;

	/// <summary>
	/// Starts as a start state so the first ChangeState has a state to exit.
	/// </summary>
	private HiddenObjectGameState m_CurrentState = new HiddenObjectStartState();
	private int m_NumberOfObjectsFound;
	/// <summary>
	/// Seconds, scaled by FlowTime, since the last find, bad tap or hint button blink;
	/// UpdateHintTimer blinks the hint button when it reaches 8.
	/// </summary>
	private float m_HintTutoTimer = 0;
	private const float TUTORIAL_FX_WAIT_TIME = 0.7f;

	/// <summary>
	/// True from the moment a clue is found until its tray item finishes removing and OnClueFound
	/// runs.
	/// </summary>
	private bool m_ClueHighlighted = false;
	public bool IsFlashLight
	{
		get;
		protected set;
	}

	/// <summary>
	/// Characters of animated triggers, hidden during filtering and shown again by ShowCharacters.
	/// </summary>
	private List<GameObject> m_CharactersToActivate = new List<GameObject>();

	/// <summary>
	/// Last AnimatedTrigger seen while filtering; when set, StartTutorial also starts the
	/// interactive item tutorial.
	/// </summary>
	private HiddenObject m_InteractiveItem = null;
	/// <summary>
	/// Tray card whose Animator a tutorial step turned off; OnTutorial_Ended turns it back on.
	/// </summary>
	private GameObject m_TempTutoObject = null;

	private bool m_SkipHintTuto = false;
	/// <summary>
	/// Set when the object found during the first tutorial is a clue; tutorial step 3 then leaves
	/// input unblocked.
	/// </summary>
	private bool m_TutoObjWasClue = false;

	private Transform m_SnackPanel;

	public bool SkipHintTuto
	{
		get
		{
			return m_SkipHintTuto;
		}
		set
		{
			m_SkipHintTuto = value;
		}
	}

	public HiddenObjectLoader Loader
	{
		get
		{
			return m_HiddenObjectLoader;
		}
	}

	public HiddenObjectTray Tray
	{
		get
		{
			return m_Tray;
		}
	}

	public Timer Timer
	{
		get
		{
			return m_Timer;
		}
	}

	/// <summary>
	/// Fetches the HUD window lazily by CurrentWindowID and caches it, so it only works once Init
	/// has added that window.
	/// </summary>
	public HiddenObjectHUDWindow HUD
	{
		get
		{
			if (m_HiddenObjectHUD == null)
			{
				m_HiddenObjectHUD = (HiddenObjectHUDWindow)WindowManager.Instance.GetWindow(CurrentWindowID);
			}
			return m_HiddenObjectHUD;
		}
	}

	public int NumberOfObjectsFound
	{
		get
		{
			return m_NumberOfObjectsFound;
		}
	}

	public WindowID.ID CurrentWindowID
	{
		get
		{
			return m_CurrentWindowID;
		}
	}

	public bool ClueHighlighted
	{
		get
		{
			return m_ClueHighlighted;
		}
	}

	/// <summary>
	/// True when any current object not yet found is in hint mode; UpdateHintTimer uses this to
	/// hold back the hint button blink during a hint.
	/// </summary>
	public bool IsHintActive()
	{
		bool found = false;
		foreach (HiddenObject obj in m_CurrentHiddenObjects)
		{
			if (!obj.IsFound && obj.HintMode)
			{
				found = true;
				break;
			}
		}

		return found;
	}

	protected override void Start()
	{
		base.Start();
		IsFlashLight = false;
		// Entering the load state first calls OnExit on the initial start state.
		ChangeState(new HiddenObjectLoadState());
	}

	protected override void Update()
	{
		base.Update();
		// The current state's per-frame work runs after the base update.
		m_CurrentState.OnExecute();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Checks WindowManager.Exists before touching Instance to remove the HUD window added in
		// Init.
		if (WindowManager.Exists())
		{
			WindowManager.Instance.RemoveWindow(m_CurrentWindowID);
		}
	}

	/// <summary>
	/// The old state's OnExit runs before the new state is stored, then the new state's OnEnter
	/// receives this manager.
	/// </summary>
	public void ChangeState(HiddenObjectGameState nextState)
	{
		m_CurrentState.OnExit();
		m_CurrentState = nextState;
		m_CurrentState.OnEnter(this);
	}

	/// <summary>
	/// Order matters here: the window must be added before HUD is read, and the tray and timer must
	/// be set before LoadObjects inserts tray items. The three FX prefabs are pooled for the hint
	/// and found effects used later.
	/// </summary>
	public virtual void Init()
	{
		m_CurrentWindowID = GetWindowID();
		WindowManager.Instance.AddWindow(m_CurrentWindowID);

		HUD.SetManager(this);
		m_Tray = HUD.Tray;
		m_Tray.OnContainerHidden += OnCard_Cleared;

		m_Timer = HUD.Timer;
		// Shows the bad-tap penalty, e.g. a penalty of 3 gives "-3sec".
		m_Timer.TimeLossText.text = "-" + m_SecondsToAddPerBadTap + "sec";
		m_Timer.OnTimerEnded += OnTimerEnded;

		// check whether to show the timer if it's the first time that the player plays with this minigame
		if (!TutorialManager.Instance.IsTutorialCompleted(TutorialType.BuyHint))
		{
			m_Timer.ShowTimer(false);
		}

		LoadObjects();

		HintManager.Instance.SetHintableObject(this);

		PoolManager.Instance.AddPrefabToPool(m_HintFX);
		PoolManager.Instance.AddPrefabToPool(m_ObjectFoundBigFX);
		PoolManager.Instance.AddPrefabToPool(m_ObjectFoundSmallFX);
	}

	/// <summary>
	/// Starts the timer with the configured length, which a TimeLimit star may have set in
	/// FetchAttributes, and pauses it at once; StartGame resumes it.
	/// </summary>
	public virtual void InitTimer()
	{
		Timer.StartTimer(m_NumberOfSecondsOnTimer);
		Timer.Pause();
	}

	public override void StartGame()
	{
		base.StartGame();
		m_Tray.Show(true);

		Timer.Resume();
	}

	/// <summary>
	/// The first tutorial is always attempted; the interactive item tutorial only when filtering
	/// found an AnimatedTrigger, which its setup in OnTutorial_NextState depends on.
	/// </summary>
	public virtual void StartTutorial()
	{
		TutorialManager.Instance.TryStartTutorial(this, TutorialType.HiddenObject1);

		// start interactive item tutorial
		if (m_InteractiveItem != null)
		{
			TutorialManager.Instance.TryStartTutorial(this, TutorialType.InteractiveItem);
		}
	}

	/// <summary>
	/// Activates each stored character and fires its "IdleIn" trigger, then sets the list to null,
	/// so this runs once per loaded round.
	/// </summary>
	public void ShowCharacters()
	{
		for (int i = 0; i < m_CharactersToActivate.Count; i++)
		{
			m_CharactersToActivate[i].SetActive(true);
			m_CharactersToActivate[i].GetComponent<CutsceneCharacter>().SetTrigger("IdleIn");
		}
		m_CharactersToActivate = null;
	}

	/// <summary>
	/// Subclasses can override this to use a different HUD window.
	/// </summary>
	protected virtual WindowID.ID GetWindowID()
	{
		return WindowID.ID.HiddenObjectHUDWindow;
	}

	/// <summary>
	/// Loads objects for the current difficulty, then in SelbevelSnackMode gives one random current
	/// object a snack box; otherwise AddHiddenSelbevelSnacks spreads snacks and coins.
	/// </summary>
	protected virtual void LoadObjects()
	{
		List<HiddenObject> loadedObjects = Loader.LoadHiddenObjects(m_CurrentDifficultyLevel);
		FeedHiddenObjects(loadedObjects);
		if (SelbevelSnackMode)
		{
			// The int overload of Random.Range excludes the maximum, so the index runs from 0 to
			// Count-1.
			int spawnSnackIndex = UnityEngine.Random.Range(0, m_CurrentHiddenObjects.Count);
			m_CurrentHiddenObjects[spawnSnackIndex].GiveSelbevelSnackBox();
		}
		else
		{
			AddHiddenSelbevelSnacks();
		}
	}

	/// <summary>
	/// i_HiddenObjects is changed in place: after FilterHiddenObjects it holds only the unused
	/// objects, and the current ones are appended to it later.
	/// </summary>
	protected void FeedHiddenObjects(List<HiddenObject> i_HiddenObjects)
	{
		// Same list instance, so the AddRange below also extends the caller's list.
		List<HiddenObject> allHiddenObjects = i_HiddenObjects;

		if (m_HiddenObjectContainer == null)
		{
			// Created once, parented under the manager at the world origin; every current object
			// is moved under it.
			m_HiddenObjectContainer = new GameObject().transform;
			m_HiddenObjectContainer.SetParent(transform);
			m_HiddenObjectContainer.name = "Hidden Objects Container";
			m_HiddenObjectContainer.position = Vector3.zero;
		}

		FilterHiddenObjects(i_HiddenObjects);

		// set animated triggers at the end of the list.
		List<HiddenObject> animatedTriggerList = new List<HiddenObject>();
		// Runs after filtering, so it collects only AnimatedTrigger objects left unused.
		for (int j = 0; j < i_HiddenObjects.Count; j++)
		{
			if (i_HiddenObjects[j] is AnimatedTrigger)
			{
				animatedTriggerList.Add(i_HiddenObjects[j]);
			}
		}

		HiddenObject currentObj;
		for (int i = 0; i < m_CurrentHiddenObjects.Count; i++)
		{
			currentObj = m_CurrentHiddenObjects[i];
			currentObj.Init();
			// Every current object is fed the small found FX name; clues are fed the big FX name
			// after it.
			currentObj.FeedFXName(m_ObjectFoundSmallFX.GetName());
			currentObj.transform.SetParent(m_HiddenObjectContainer);
			// Two found handlers: the count and win logic, and the first tutorial's step check.
			currentObj.OnHiddenObjectFound += OnHiddenObjectFound;
			currentObj.OnHiddenObjectFound += OnTutorialObjectFound;

			if (currentObj is ClueHiddenObject)
			{
				// For a clue, OnClueFound runs when its tray card finishes leaving, clearing the
				// highlight and resuming the flow.
				currentObj.TrayItem.OnTrayItemDoneRemoving += OnClueFound;
				currentObj.FeedFXName(m_ObjectFoundBigFX.GetName());
				// listen to the clue's event
				((ClueHiddenObject)currentObj).OnClueFound += OnClueTapped;
			}

			currentObj.OnHiddenObjectBadTap += OnHiddenObjectBadTap;
			// When any card finishes removing, RefillTray clears it from the tray.
			currentObj.TrayItem.OnTrayItemDoneRemoving += RefillTray;
			m_Tray.InsertItemIntoTray(m_CurrentHiddenObjects[i].TrayItem);
		}

		// allHiddenObjects now holds the unused objects followed by the current ones, and each
		// leftover animated trigger receives it by ref in Setup.
		allHiddenObjects.AddRange(m_CurrentHiddenObjects);

		for (int i = 0; i < animatedTriggerList.Count; i++)
		{
			animatedTriggerList[i].Setup(ref allHiddenObjects);
		}
	}

	protected override void PlayIdleVO()
	{
		VOManager.Instance.Play(AudioID_Global.vo_various_hog_idle);
	}

	protected virtual void OnCutsceneOpened()
	{
	}

	public bool AllHiddenObjectsFound()
	{
		// Compares finds with the loader's target count, the value FilterHiddenObjects passes to
		// ClampLoadValues when the draw cannot fill it.
		return m_NumberOfObjectsFound == Loader.NumberOfObjectsToFind;
	}

	public void Reset()
	{
		// Clears the count and the tray, then destroys the game objects in both lists and empties
		// them.
		m_NumberOfObjectsFound = 0;
		m_Tray.Cleanup();
		for (int i = 0; i < m_CurrentHiddenObjects.Count; i++)
		{
			Destroy(m_CurrentHiddenObjects[i].gameObject);
		}
		m_CurrentHiddenObjects.Clear();
		for (int i = 0; i < m_UnusedHiddenObjects.Count; i++)
		{
			Destroy(m_UnusedHiddenObjects[i].gameObject);
		}
		m_UnusedHiddenObjects.Clear();
	}

	public bool IsAnyItemMoving()
	{
		for (int i = 0; i < m_CurrentHiddenObjects.Count; i++)
		{
			if (m_CurrentHiddenObjects[i].IsMoving)
			{
				return true;
			}
		}
		return false;
	}

	public virtual void OnOutroStarted()
	{
	}

	public bool CanShowHint()
	{
		// Candidates are current objects that are not found, not already in hint mode, and whose
		// tray item is in the tray; OnShowHint uses the same filter.
		List<HiddenObject> objects = new List<HiddenObject>(m_CurrentHiddenObjects);

		for (int i = 0; i < m_CurrentHiddenObjects.Count; i++)
		{
			if (m_CurrentHiddenObjects[i].IsFound || m_CurrentHiddenObjects[i].HintMode || !m_CurrentHiddenObjects[i].TrayItem.m_IsInTray)
			{
				objects.Remove(m_CurrentHiddenObjects[i]);
			}
		}

		if (objects.Count > 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// base.OnWin runs first; the rest runs only if the game has not ended. The TimeLimit star is
	/// tried while the timer still has progress, with the elapsed time as its argument, and NoHints
	/// only if no hint was used, before the outro state and EndGame.
	/// </summary>
	public override void OnWin()
	{
		base.OnWin();

		if (!GameEnded)
		{
			if (m_Timer.Progress > 0)
			{
				StarManager.TryComplete(StarType.TimeLimit, m_Timer.TimeElapsed.ToString());
			}

			if (!HintManager.Instance.HasBeenUsed)
			{
				StarManager.TryComplete(StarType.NoHints, string.Empty);
			}

			ChangeState(new HiddenObjectOutroState());

			EndGame();
		}
	}

	/// <summary>
	/// Replaces inspector values with the current minigame data: hidden-object data sets the
	/// penalty and the snack and coin counts, flashlight data only the penalty. A TimeLimit star on
	/// the location sets the timer length from its argument, e.g. "45" gives 45 seconds. Nothing
	/// changes without a current mystery and minigame data.
	/// </summary>
	protected override void FetchAttributes()
	{
		base.FetchAttributes();

		if (MysteryManager.Instance.CurrentMystery != null && MysteryManager.Instance.CurrentMystery.CurrentMinigameData != null)
		{
			if (MysteryManager.Instance.CurrentMystery.CurrentMinigameData is HiddenObjectsMinigameData)
			{
				HiddenObjectsMinigameData data = (HiddenObjectsMinigameData)MysteryManager.Instance.CurrentMystery.CurrentMinigameData;
				m_SecondsToAddPerBadTap = data.PenaltyPerTapInSeconds;
				m_NumberOfHiddenSnacksFirstTime = data.NumberOfHiddenSelbevelSnacksFirstTime;
				m_NumberOfHiddenSnacksSecondTime = data.NumberOfHiddenSelbevelSnacksSecondTime;
				m_NumberOfBonanzaCoins = data.NumberOfHiddenBonanzaCoins;
			}
			else if (MysteryManager.Instance.CurrentMystery.CurrentMinigameData is FlashlightSearchMinigameData)
			{
				FlashlightSearchMinigameData data = (FlashlightSearchMinigameData)MysteryManager.Instance.CurrentMystery.CurrentMinigameData;
				m_SecondsToAddPerBadTap = data.PenaltyPerTapInSeconds;
			}

			StarInfo timeStar = MysteryManager.Instance.CurrentMystery.CurrentLocation.GetStarByType(StarType.TimeLimit);
			if (timeStar != null)
			{
				m_NumberOfSecondsOnTimer = (float)Convert.ToDouble(timeStar.m_Argument);
			}
		}
	}

	/// <summary>
	/// Adds scaled frame time on each call; at 8 seconds, if the HUD exists and no hint is active,
	/// it blinks the hint button and restarts. While a hint is active the count keeps growing, so
	/// the blink comes on the first call after the hint ends.
	/// </summary>
	public virtual void UpdateHintTimer()
	{
		m_HintTutoTimer += Time.deltaTime * FlowManager.Instance.FlowTime;

		// show the blinking light
		if (m_HintTutoTimer >= 8f && HUD != null && !IsHintActive())
		{
			HUD.ShowHintButtonFX(m_HintFX);
			m_HintTutoTimer = 0;
		}
	}

	/// <summary>
	/// Unsubscribes itself from the cutscene completion event, then shows the tray directly if it
	/// exists.
	/// </summary>
	protected virtual void OnCutsceneCompleted()
	{
		CutsceneManager.Instance.OnCutsceneComplete -= OnCutsceneCompleted;

		if (m_Tray != null)
		{
			m_Tray.DirectShow();
		}
	}

	protected virtual void OnTimerEnded()
	{
		// The TimeLimit star is disabled only if the timer ends after the game has started.
		if (GameStarted)
		{
			StarManager.TryDisable(StarType.TimeLimit, string.Empty);
		}
	}

	protected override void OnPause()
	{
		base.OnPause();
		// The timer follows the minigame's pause and resume.
		m_Timer.Pause();
	}

	protected override void OnResume()
	{
		base.OnResume();
		m_Timer.Resume();
	}

	/// <summary>
	/// Empty hook for subclasses, called when a clue raises OnClueFound.
	/// </summary>
	protected virtual void OnClueTapped(ClueHiddenObject i_ClueHiddenObject)
	{
	}

	/// <summary>
	/// Resets the hint and idle VO countdowns, counts the find and flags a clue highlight. Outside
	/// SelbevelSnackMode it calls OnWin when the count reaches the target and returns true only
	/// then; in that mode it only reveals a snack box the object carries.
	/// </summary>
	private bool OnHiddenObjectFound(HiddenObject i_HiddenObject)
	{
		bool found = false;

		m_HintTutoTimer = 0;
		m_TimeUntilVO = TIME_BETWEEN_VOS;

		m_NumberOfObjectsFound++;

		if (i_HiddenObject is ClueHiddenObject)
		{
			m_ClueHighlighted = true;
		}

		if (!SelbevelSnackMode)
		{
			if (AllHiddenObjectsFound())
			{
				found = true;
				OnWin();
			}
		}
		else
		{
			if (i_HiddenObject.HasSelbevelSnackBox)
			{
				RevealSelbevelSnackBox();
			}
		}

		return found;
	}

	private void OnClueFound(HiddenObjectTrayItem i_HiddenObjectTrayItem)
	{
		FlowManager.Instance.Resume();
		m_ClueHighlighted = false;
	}

	/// <summary>
	/// Ignored once the game has ended; otherwise it restarts the hint countdown, adds the penalty
	/// seconds to the timer and animates the hint button. It is hooked on unused objects too, so
	/// taps on objects not in the tray also cost time.
	/// </summary>
	private void OnHiddenObjectBadTap(HiddenObject i_HiddenObject)
	{
		if (!GameEnded)
		{
			m_HintTutoTimer = 0;
			m_Timer.AddSecondsToTimer(m_SecondsToAddPerBadTap);
			HUD.AnimateHintButton();
		}
	}

	/// <summary>
	/// Clears a card that finished removing; OnCard_Cleared, hooked to the tray's OnContainerHidden
	/// in Init, removes the item and refills the tray.
	/// </summary>
	private void RefillTray(HiddenObjectTrayItem i_TrayItem)
	{
		m_Tray.ClearCard(i_TrayItem);
	}

	private void OnCard_Cleared(TrayItem i_Item)
	{
		m_Tray.RemoveFromTray(i_Item);
		m_Tray.Refill();
	}

	/// <summary>
	/// Returns the first current non-clue object whose card is in the tray, or null.
	/// </summary>
	private HiddenObject GetFirstObjectInTrayNotClue()
	{
		for (int i = 0; i < m_CurrentHiddenObjects.Count; i++)
		{
			if (m_CurrentHiddenObjects[i].TrayItem.m_IsInTray && !(m_CurrentHiddenObjects[i] is ClueHiddenObject))
			{
				return m_CurrentHiddenObjects[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Moves the objects for this round from i_HiddenObjects into the current list and leaves the
	/// rest in it. Clues are always taken; animated triggers are recorded but stay in the pool.
	/// Objects with a rate of 100 are taken while there is room, and the rest are drawn by weight
	/// until the loader's target is reached.
	/// </summary>
	private void FilterHiddenObjects(List<HiddenObject> i_HiddenObjects)
	{
		float totalValidityRate = 0;

		for (int i = i_HiddenObjects.Count - 1; i >= 0; i--)
		{
			// Clue item ignores difficulty rates. It is always in the pool
			if (i_HiddenObjects[i] is ClueHiddenObject)
			{
				AddHiddenObjectToCurrent(i_HiddenObjects[i]);
				i_HiddenObjects.RemoveAt(i);
			}

			// Animated trigger ignores difficulty rates. Will be shown always even if losses a difficutly check for normal hiddenobj
			else if (i_HiddenObjects[i] is AnimatedTrigger)
			{
				m_InteractiveItem = i_HiddenObjects[i];
				// Store the character to remove its RenderCaches to show it in the tutorial
				GameObject character = ((AnimatedTrigger)m_InteractiveItem).Character;
				if (character != null)
				{
					character.SetActive(false);
					m_CharactersToActivate.Add(character);
				}
			}
		}

		// Loops backwards so RemoveAt keeps the indices not yet visited valid. Once the target is
		// reached, objects rated 100 join the weighted pool like the others.
		for (int i = i_HiddenObjects.Count - 1; i >= 0; i--)
		{
			// If an element has 100% validity rate then add directly to m_currentHiddenObjects. Avoid infinite loop when normal and hard aren't setup
			if (i_HiddenObjects[i].ValidityRates[m_CurrentDifficultyLevel] == 100 && m_CurrentHiddenObjects.Count < Loader.NumberOfObjectsToFind)
			{
				AddHiddenObjectToCurrent(i_HiddenObjects[i]);
				i_HiddenObjects.RemoveAt(i);
			}
			else
			{
				totalValidityRate += i_HiddenObjects[i].ValidityRates[m_CurrentDifficultyLevel];
			}
		}

		// prevent infinite loop
		while (m_CurrentHiddenObjects.Count < Loader.NumberOfObjectsToFind)
		{
			// Weighted draw that walks from the last index: with rates A 50, B 30, C 20 at indices
			// 0 to 2, a total of 100 and a roll of 35, C leaves 15, B takes it below zero, so B is
			// taken and the total drops to 70.
			float randomNumber = UnityEngine.Random.Range(0.0f, totalValidityRate );
			bool added = false;
			for (int i = i_HiddenObjects.Count - 1; i >= 0; i--)
			{
				randomNumber -= i_HiddenObjects[i].ValidityRates[m_CurrentDifficultyLevel];

				if (randomNumber < 0)
				{
					AddHiddenObjectToCurrent(i_HiddenObjects[i]);
					totalValidityRate -= i_HiddenObjects[i].ValidityRates[m_CurrentDifficultyLevel];
					i_HiddenObjects.RemoveAt(i);
					// Resetting to the remaining total keeps the rest of this pass from dropping
					// below zero, so normally one object is added per pass.
					randomNumber = totalValidityRate;
					added = true;
				}
			}

			// No pick happens when the weights run out, e.g. a total of 0 gives a roll of 0 and
			// nothing drops below zero; the loader then gets the count actually reached and the
			// loop stops.
			if (!added)
			{
				Loader.ClampLoadValues(m_CurrentHiddenObjects.Count);
				break;
			}
		}

		// Leftover objects become unused: they get the same visibility and texture reset as
		// current ones, plus the bad-tap penalty hook.
		for (int i = 0; i < i_HiddenObjects.Count; i++)
		{
			i_HiddenObjects[i].IsVisible = HUD.IsObjectVisible;
			i_HiddenObjects[i].ResetTexture();
			m_UnusedHiddenObjects.Add(i_HiddenObjects[i]);
			i_HiddenObjects[i].OnHiddenObjectBadTap += OnHiddenObjectBadTap;
		}
	}

	/// <summary>
	/// Applies the HUD's visibility setting and resets the texture before the object joins the
	/// round.
	/// </summary>
	private void AddHiddenObjectToCurrent(HiddenObject i_AddedObject)
	{
		i_AddedObject.IsVisible = HUD.IsObjectVisible;
		i_AddedObject.ResetTexture();
		m_CurrentHiddenObjects.Add(i_AddedObject);
	}

	private void AddHiddenSelbevelSnacks()
	{
		// Shuffling first spreads the rewards over random objects. During a bonanza event whose
		// coins this location has not earned, the first m_NumberOfBonanzaCoins objects get coin
		// prefabs; the next numberOfSnacks objects get snacks, skipping indices past the end.
		// Example: 2 coins and 4 snacks use indices 0 to 1 for coins and 2 to 5 for snacks.
		GenericFunctions.Shuffle(m_CurrentHiddenObjects);
		// SelbevelSnackMode is checked before this method is called, so only the first-time count is
		// used here.
		int numberOfSnacks = SelbevelSnackMode ? m_NumberOfHiddenSnacksSecondTime : m_NumberOfHiddenSnacksFirstTime;

		int numberOfBonanzaCoins = 0;
		if (CostumeBonanzaManager.IsDuringBonanzaEvent() && !MysteryManager.Instance.CurrentMystery.CurrentLocation.m_BonanzaCoinsEarned)
		{
			numberOfBonanzaCoins = m_NumberOfBonanzaCoins;
			for (int i = 0; i < m_NumberOfBonanzaCoins; i++)
			{
				m_CurrentHiddenObjects[i].FeedHiddenSelbevelSnackPrefab(m_HiddenBonanzaCoin);
				m_CurrentHiddenObjects[i].OnSelbevelSnackSpawned += OnSelbevelSnackSpawned;
			}
		}

		for (int i = numberOfBonanzaCoins; i < numberOfSnacks + numberOfBonanzaCoins; i++)
		{
			if (i < m_CurrentHiddenObjects.Count)
			{
				// Avoid double selbevel Snacks if Clue is present
				if (m_CurrentHiddenObjects[i].IsClue)
				{
					m_CurrentHiddenObjects[0].FeedHiddenSelbevelSnackPrefab(m_HiddenSelbevelSnack);
				}
				else
				{
					m_CurrentHiddenObjects[i].FeedHiddenSelbevelSnackPrefab(m_HiddenSelbevelSnack);
					m_CurrentHiddenObjects[i].OnSelbevelSnackSpawned += OnSelbevelSnackSpawned;
				}
			}
		}
	}

	/// <summary>
	/// Searches only current objects by GameObject name and returns null if none matches; the
	/// tutorials then skip or end their step.
	/// </summary>
	public HiddenObject GetHiddenObjectByName(string i_Name)
	{
		for (int i = 0; i < m_CurrentHiddenObjects.Count; i++)
		{
			if (m_CurrentHiddenObjects[i].name == i_Name)
			{
				return m_CurrentHiddenObjects[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Routes the spawned reward's OnEarned to the coin or the snack counter by currency type; if
	/// the round has already ended, the reward is told at once through OnEndLevel.
	/// </summary>
	private void OnSelbevelSnackSpawned(SelbevelSnackHiddenObject i_Snack)
	{
		if (i_Snack.m_CurrencyType == CostumeData.CostumeCurrency.BonanzaCoins)
		{
			i_Snack.OnEarned += OnBonanzaCoinFound;
		}
		else
		{
			i_Snack.OnEarned += OnSelbevelSnackFound;
		}

		if (GameEnded)
		{
			i_Snack.OnEndLevel();
		}
	}

	private void OnSelbevelSnackFound(int i_Amount)
	{
		// Adds the earned amount; a random roll below 0.25 plays the found VO, about one time in
		// four.
		m_SelbevelSnacksFound += i_Amount;

		if (UnityEngine.Random.Range(0f, 1f) < 0.25f)
		{
		    VOManager.Instance.Play(AudioID_Global.vo_selbevel_snackfound);
		}
	}

	private void OnBonanzaCoinFound(int i_Amount)
	{
		// Same as the snack handler, but adds to the bonanza coin counter.
		m_BonanzaCoinsFound += i_Amount;

		if (UnityEngine.Random.Range(0f, 1f) < 0.25f)
		{
		    VOManager.Instance.Play(AudioID_Global.vo_selbevel_snackfound);
		}
	}

	void IHintable.OnShowHint()
	{
		// Picks a random candidate with the same filter as CanShowHint; hint mode starts only if
		// that object is active, but the NoHints star is disabled whenever a candidate exists.
		List<HiddenObject> objects = new List<HiddenObject>(m_CurrentHiddenObjects);

		for (int i = 0; i < m_CurrentHiddenObjects.Count; i++)
		{
			if (m_CurrentHiddenObjects[i].IsFound || m_CurrentHiddenObjects[i].HintMode || !m_CurrentHiddenObjects[i].TrayItem.m_IsInTray)
			{
				objects.Remove(m_CurrentHiddenObjects[i]);
			}
		}

		if (objects.Count > 0)
		{
			int randomIndex = UnityEngine.Random.Range(0, objects.Count);

			if (objects[randomIndex].IsActive)
			{
				objects[randomIndex].StartHintMode(m_HintFX);
			}

			StarManager.TryDisable(StarType.NoHints, string.Empty);
		}
	}

	#region Tutorials

	/// <summary>
	/// Pauses the flow for the tutorial and, if the tutorial window exists, hooks its resume event
	/// to OnTutorial_Resume.
	/// </summary>
	public virtual void OnTutorial_Started(TutorialType i_Type)
	{
		TutorialWindow tutorialWindow = (TutorialWindow)WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow);
		if (tutorialWindow != null)
		{
			tutorialWindow.OnResume += OnTutorial_Resume;
		}

		FlowManager.Instance.Pause();
	}

	/// <summary>
	/// Sets up each tutorial step as it begins; the click, found and delayed handlers below move
	/// the steps on through TryCompleteState.
	/// </summary>
	public virtual void OnTutorial_NextState(TutorialType i_Type, TutorialState i_State)
	{
		if (i_Type == TutorialType.HiddenObject1)
		{
			switch (i_State.State)
			{
				case 0:
					VOManager.Instance.Play(AudioID_Global.vo_fred_tutorial_finditems, VOManager.PlayMode.Interrupt);
					HUD.EnablePauseButton(false);
					// The step is built around this named object; without it the whole first
					// tutorial is forced complete.
					HiddenObject hiddenObject = GetHiddenObjectByName("item_icecreamfloat");
					if (hiddenObject != null)
					{
						TutorialInteractiveItem tutorialInteractiveItem1 = new TutorialInteractiveItem(hiddenObject.gameObject);
						i_State.m_InteractiveItems.Add(tutorialInteractiveItem1);

						// Simple animation trigger "Tap" for the counter
						tutorialInteractiveItem1.m_Convert = true;
						tutorialInteractiveItem1.m_AnimationTrigger = "Tap";

						if (hiddenObject.TrayItem != null)
						{
							// The card container is two parents above the tray item; its Animator
							// is turned off while it is highlighted, and m_TempTutoObject keeps it
							// so it can be turned back on.
							TutorialInteractiveItem tutorialInteractiveItem2 = new TutorialInteractiveItem(hiddenObject.TrayItem.transform.parent.parent.gameObject);
							tutorialInteractiveItem2.m_Convert = true;
							tutorialInteractiveItem2.Item.GetComponent<Animator>().enabled = false;
							i_State.m_InteractiveItems.Add(tutorialInteractiveItem2);
							m_TempTutoObject = tutorialInteractiveItem2.Item;
						}

						// Never end the first part of the first tutorial automatically
						hiddenObject.OnHiddenObjectFound += OnFirstItemClick;

						// Shows the tray on a later frame.
						StartCoroutine(DelayDirectShow());
					}
					else
					{
						TutorialManager.Instance.ForceCompleteTutorial(TutorialType.HiddenObject1);
					}
					break;
				case 1:
					HiddenObject hiddenObjectInArmChair = GetHiddenObjectByName("item_icecreamfloat");
					if (hiddenObjectInArmChair != null)
					{
						TutorialInteractiveItem tutorialInteractiveItem3 = new TutorialInteractiveItem(hiddenObjectInArmChair.gameObject);
						i_State.m_InteractiveItems.Add(tutorialInteractiveItem3);

						tutorialInteractiveItem3.m_Convert = true;
					}

					// Turns the card animators back on and waits for a tray container to hide
					// before the tutorial moves on.
					ReanimateContainers();
					m_Tray.OnContainerHidden += OnTutorialItem_Click;
					break;
				case 2:
					ReanimateContainers();
					// Step 2 keeps its items, uses no fade and does not block input, so taps reach
					// the scene.
					i_State.m_Fading = false;
					i_State.m_UseAlternateFade = false;
					i_State.m_BlockInputs = false;
					i_State.m_KeepItems = true;
					break;
				case 3:
					i_State.m_FinalState = true;
					i_State.m_Fading = false;
					i_State.m_UseAlternateFade = false;
					// The final step blocks input unless the object found was a clue.
					i_State.m_BlockInputs = !m_TutoObjWasClue;
					break;
				default:
					break;
			}
		}
		// Hint tutorial
		if (i_Type == TutorialType.BuyHint)
		{
			switch (i_State.State)
			{
				case 0:
					if (!SkipHintTuto)
					{
						i_State.m_NextButton = true;
						i_State.m_Text = LocID.id_Tutorial_Hints.ToString();
					}
					else
					{
						// in the cases that we skip the hint tutorial, we will complete all the partial steps and simulate that the player didn't get 
						TutorialManager.Instance.TryCompleteState(TutorialType.BuyHint, 0);
					}
					break;
				case 1:
					if (!SkipHintTuto)
					{
						VOManager.Instance.Play(AudioID_Global.vo_fred_tutorial_hints, VOManager.PlayMode.Interrupt);

						TutorialInteractiveItem tutorialInteractiveItem = new TutorialInteractiveItem(HUD.HintButton.gameObject);
						i_State.m_InteractiveItems.Add(tutorialInteractiveItem);
						// The hint button gets the "ReverseTap" animation.
						tutorialInteractiveItem.m_AnimationTrigger = "ReverseTap";
					}
					break;
				case 2:
					BuyHintPopup buyHintPopup = (BuyHintPopup)WindowManager.Instance.GetWindow(WindowID.ID.BuyHintPopup);
					// Item for the blink effect of the get button
					TutorialInteractiveItem tutorialInteractiveItem1 = new TutorialInteractiveItem(buyHintPopup.BuyButton.gameObject);
					i_State.m_InteractiveItems.Add(tutorialInteractiveItem1);
					// Item to tutorialize the snack panel
					Transform snackPanel = GenericFunctions.FindNode(buyHintPopup.transform, "SnackPanelContainer");
					TutorialInteractiveItem tutorialInteractiveItem2 = new TutorialInteractiveItem(snackPanel.gameObject);
					i_State.m_InteractiveItems.Add(tutorialInteractiveItem2);

					i_State.m_NextButton = true;
					i_State.m_Text = LocID.id_Tutorial_HintsSnacks.ToString();

					buyHintPopup.WantSnackBlink = true;
					buyHintPopup.Init(3);
					break;
				case 3:
					i_State.m_KeepItems = true;

					BuyHintPopup buyHintPopup2 = (BuyHintPopup)WindowManager.Instance.GetWindow(WindowID.ID.BuyHintPopup);
					m_SnackPanel = GenericFunctions.FindNode(buyHintPopup2.transform, "SnackPanelContainer");

					TutorialInteractiveItem tutorialInteractiveItem4 = new TutorialInteractiveItem(m_SnackPanel.gameObject);
					i_State.m_InteractiveItems.Add(tutorialInteractiveItem4);

					Transform snacksEarnedLabel = GenericFunctions.FindNode(m_SnackPanel.transform, "SnacksEarnedLabel");

					// Animation for the label
					Animator snacksEarnedAnimator = snacksEarnedLabel.GetComponentInChildren<Animator>();
					snacksEarnedAnimator.SetTrigger("SnacksEarned");

					// OnGiftSnacksAnimDone is called by name after 1.5 seconds and completes step
					// 3.
					Invoke("OnGiftSnacksAnimDone", 1.5f);
					break;
				case 4:
					i_State.m_FinalState = true;

					m_Timer.ShowTimer(true);
					HUD.EnablePauseButton(true);

					// Force to 3 snacks for giving timer
					ProgressionManager.Instance.SelbevelSnacks = 3;

					BuyHintPopup buyHintPopup3 = (BuyHintPopup)WindowManager.Instance.GetWindow(WindowID.ID.BuyHintPopup);
					buyHintPopup3.WantSnackBlink = false;
					// The buy button calls OnBuyHint_Click by name, which completes the final
					// step.
					buyHintPopup3.BuyButton.RegisterEvent(gameObject, "OnBuyHint_Click");
					buyHintPopup3.Init(3);

					TutorialInteractiveItem tutorialInteractiveItem5 = new TutorialInteractiveItem(m_SnackPanel.gameObject);
					i_State.m_InteractiveItems.Add(tutorialInteractiveItem5);
					TutorialInteractiveItem tutorialInteractiveItem6 = new TutorialInteractiveItem(buyHintPopup3.BuyButton.gameObject);
					i_State.m_InteractiveItems.Add(tutorialInteractiveItem6);

					i_State.m_FinalState = true;

					tutorialInteractiveItem6.m_AnimationTrigger = "Tap";
					break;
				default:
					break;
			}
		}
		// Interactive item tutorial
		if (i_Type == TutorialType.InteractiveItem && i_State.State == 0)
		{
			// Bring forward the interactive item
			HiddenObject obj = m_InteractiveItem;
			// m_InteractiveItem is set whenever this tutorial runs, since StartTutorial checks it;
			// SetParent with true keeps its world position.
			if (m_InteractiveItemTransform != null)
			{
				m_InteractiveItem.transform.SetParent(m_InteractiveItemTransform, true);
			}

			TutorialInteractiveItem tutorialInteractiveItem1 = new TutorialInteractiveItem(obj.gameObject);
			i_State.m_InteractiveItems.Add(tutorialInteractiveItem1);
			i_State.m_FinalState = true;

			// Simple animation trigger "Tap" for the counter
			tutorialInteractiveItem1.m_Convert = true;
			tutorialInteractiveItem1.m_AnimationTrigger = "Tap";

			// The named object's card gets the same highlight handling as in the first tutorial.
			HiddenObject animatedObjectInFrog = GetHiddenObjectByName("item_frog");
			if (animatedObjectInFrog != null)
			{
				TutorialInteractiveItem tutorialInteractiveItem2 = new TutorialInteractiveItem(animatedObjectInFrog.TrayItem.transform.parent.parent.gameObject);
				tutorialInteractiveItem2.Item.GetComponent<Animator>().enabled = false;
				i_State.m_InteractiveItems.Add(tutorialInteractiveItem2);
				m_TempTutoObject = tutorialInteractiveItem2.Item;
			}

			obj.OnHiddenObjectFound += onTutorialInteractiveItem_Click;

			StartCoroutine(DelayDirectShow());
		}
	}

	/// <summary>
	/// Runs when the tutorial window resumes and tries to complete hint tutorial steps 0 and 2.
	/// </summary>
	public void OnTutorial_Resume()
	{
		TutorialManager.Instance.TryCompleteState(TutorialType.BuyHint, 0);
		TutorialManager.Instance.TryCompleteState(TutorialType.BuyHint, 2);
	}

	/// <summary>
	/// Resumes the flow paused in OnTutorial_Started. After the interactive item tutorial it
	/// re-enables the hint button and the stored card animator and removes the tray hook; after the
	/// first tutorial it chains into the hint tutorial unless that is skipped.
	/// </summary>
	public virtual void OnTutorial_Ended(TutorialType i_Type)
	{
		FlowManager.Instance.Resume();

		if (i_Type == TutorialType.InteractiveItem)
		{
			// enable hint button again
			HUD.HintButton.disabled = false;
			if (m_TempTutoObject != null)
			{
				m_TempTutoObject.GetComponent<Animator>().enabled = true;
			}

			m_Tray.OnContainerHidden -= OnTutorialItem_Click;
		}

		if (i_Type == TutorialType.HiddenObject1 && !SkipHintTuto)
		{
			TutorialManager.Instance.TryStartTutorial(this, TutorialType.BuyHint);
		}
	}

	IEnumerator DelayDirectShow()
	{
		// WaitForSeconds(0) still yields, so DirectShow runs on a later frame.
		yield return new WaitForSeconds(0);
		Tray.DirectShow();
	}

	/// <summary>
	/// Enables every Animator on each current tray item and its parents, inactive ones included,
	/// which restores animators turned off for highlighting.
	/// </summary>
	void ReanimateContainers()
	{
		Animator[] anim = new Animator[4];

		for (int i = 0; i < m_CurrentHiddenObjects.Count; i++)
		{
			if (m_CurrentHiddenObjects[i].TrayItem != null)
			{
				anim = m_CurrentHiddenObjects[i].TrayItem.GetComponentsInParent<Animator>(true);

				for (int j = 0; j < anim.Length; j++)
				{
					if (anim[j] != null)
					{
						anim[j].enabled = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Completes step 0 of the first tutorial when its object is found, and returns false.
	/// </summary>
	private bool OnFirstItemClick(HiddenObject i_Object)
	{
		TutorialManager.Instance.TryCompleteState(TutorialType.HiddenObject1, 0);
		return false;
	}

	/// <summary>
	/// Hooked on every current object: notes whether the found object is a clue and tries to
	/// complete step 2 of the first tutorial.
	/// </summary>
	private bool OnTutorialObjectFound(HiddenObject i_Object)
	{
		if (i_Object.IsClue)
		{
			m_TutoObjWasClue = true;
		}
		TutorialManager.Instance.TryCompleteState(TutorialType.HiddenObject1, 2);
		return false;
	}

	private void OnTutorialItem_Click(TrayItem i_Item)
	{
		StartCoroutine(WaitAndStartState());
	}

	/// <summary>
	/// Waits TUTORIAL_FX_WAIT_TIME, 0.7 seconds, then tries the listed steps in this order.
	/// </summary>
	IEnumerator WaitAndStartState()
	{
		yield return new WaitForSeconds(TUTORIAL_FX_WAIT_TIME);

		TutorialManager.Instance.TryCompleteState(TutorialType.HiddenObject1, 3);
		TutorialManager.Instance.TryCompleteState(TutorialType.HiddenObject2, 1);
		TutorialManager.Instance.TryCompleteState(TutorialType.HiddenObject1, 1);
	}

	private void OnGiftSnacksAnimDone()
	{
		TutorialManager.Instance.TryCompleteState(TutorialType.BuyHint, 3);
	}

	private void OnBuyHint_Click()
	{
		TutorialManager.Instance.TryCompleteState(TutorialType.BuyHint, 4);
	}

	/// <summary>
	/// Completes the single step of the interactive item tutorial when that item is found.
	/// </summary>
	private bool onTutorialInteractiveItem_Click(HiddenObject i_Object)
	{
		TutorialManager.Instance.TryCompleteState(TutorialType.InteractiveItem, 0);
		return false;
	}

	#endregion
}
