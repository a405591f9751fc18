/*
 * Runs the HUD for a drag-and-place trap minigame. SetManager hooks the window to a
 * FredsTrapManager's events. On game start it builds one draggable object per blueprint entry,
 * shuffles them and feeds them one at a time into a tray container. While the plan is shown with
 * its countdown, the objects and the pause and hint buttons stay blocked. A released object goes
 * to the manager, which answers with a correct, incorrect or no-match event, and a wrong one is
 * flown back to the tray after one second. Win and timeout both stop input and hide the container.
 */
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.UI;
using RenneVan;
using TMPro;
using TutorialSystem;
using UnityEngine;
using UnityEngine.UI;

public class FredsTrapHUDWindow : MinigameHUDWindow
{
	/// <summary>
	/// ID of the axe blueprint object, which Init moves to the front of the queue while the hint
	/// tutorial is not completed.
	/// </summary>
	private const int AXE_ID = 0;
	public GameObject PlacedObject { get { return m_PlacedObjectsTransform.gameObject; } }
	public Tray	Tray { get { return m_Tray; } }
	public EventButton HintButton { get { return m_HintButton; } }
	public FredsTrapObject Axe { get { return m_Axe; } }

	[SerializeField]
	private FredsTrapObject				m_FredsTrapObjectPrefab;
	[SerializeField]
	private EventButton					m_PauseButton;
	[SerializeField]
	private Animator					m_PauseAnimator;
	[SerializeField]
	private TextMeshProUGUI				m_CountdownLabel;
	[SerializeField]
	private TrayItemContainer			m_ObjectContainer;
	[SerializeField]
	private Transform					m_PlacedObjectsTransform;
	[SerializeField]
	private List<GameObject>			m_Polaroids = new List<GameObject>();
	[SerializeField]
	private FredsTrapPlan				m_Plan;
	[SerializeField]
	private TextMeshProUGUI				m_TimeOutLabel;
	[SerializeField]
	private Animator					m_TimerAnimator;
	[SerializeField]
	private HiddenObjectTray			m_Tray;
	[SerializeField]
	private GameObject					m_TimerStarObject;
	/// <summary>
	/// Seconds remaining on the game timer at or below which the timer animator gets its NearEnd
	/// trigger, once per window.
	/// </summary>
	[SerializeField]
	private float						m_NearEndTime = 5.0f;

	[Header("FX")]
	[SerializeField]
	private ResourcesAsset				m_TimeLostFX;
	[SerializeField]
	private ResourcesAsset				m_CorrectPlaceFX;

	private FredsTrapManager m_Manager;

	/// <summary>
	/// Blueprint countdown in seconds, set from BlueprintShowTime when the plan appears and reduced
	/// each frame by deltaTime scaled by FlowTime.
	/// </summary>
	private float m_Time;

	/// <summary>
	/// Set to one second on each incorrect place and counted down in Update with plain deltaTime,
	/// without the FlowTime scale.
	/// </summary>
	private float m_WrongMatchTimer;
	private FredsTrapObject m_WrongMatchObject;
	/// <summary>
	/// Starts true so that Update runs no return-to-tray before the first wrong placement.
	/// </summary>
	private bool m_WrongMatchTimerEnded = true;

	private FredsTrapObject m_CurrentTakenObject;

	/// <summary>
	/// Objects still waiting to be fed to the tray; index 0 is the next one given to the container.
	/// </summary>
	private List<FredsTrapObject> m_Objects = new List<FredsTrapObject>();

	private bool m_NearEnd;
	/// <summary>
	/// Seconds-remaining mark for the time alert voice line.
	/// </summary>
	private float HURRY_UP_VO_TIME = 20f;

	private FredsTrapObject m_Axe;

	protected override void Awake()
	{
		base.Awake();

		m_Plan.gameObject.SetActive(false);
		m_Plan.OnShown += OnPlan_Shown;
		m_Plan.OnHidden +=  OnPlan_Hidden;

		m_TimeOutLabel.gameObject.SetActive(false);
		m_InputBlocker.SetActive(false);
		
		// Registers the correct-place FX with the pool, because OnObject_CorrectPlace later
		// fetches it from the pool by name.
		Singleton<PoolManager>.Instance.AddPrefabToPool(m_CorrectPlaceFX);
	}

	protected override void Update()
	{
		base.Update();

		m_Time -= Time.deltaTime * Singleton<FlowManager>.Instance.FlowTime;
		// Label shows the ceiling, so 3.2 seconds shows "4"; once the countdown passes zero the
		// label keeps its last value.
		if (m_Time > 0.0f)
		{
			m_CountdownLabel.text = Mathf.Ceil(m_Time).ToString();
		}

		if (m_Manager != null && m_Manager.GameStarted)
		{
			if (m_Timer.TimeRemaining <= m_NearEndTime && !m_NearEnd)
			{
				m_TimerAnimator.SetTrigger("NearEnd");
				m_NearEnd = true;
			}
			// The test holds for a one-second window: at 19.6 seconds remaining (19.6 <= 20 and
			// 19.6 > 19), the line starts on any frame where it is not already playing.
			if (m_Timer.TimeRemaining <= HURRY_UP_VO_TIME && m_Timer.TimeRemaining > HURRY_UP_VO_TIME - 1 && !Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.vo_fred_trap_timealtert))
			{
				Singleton<VOManager>.Instance.Play(AudioID_Global.vo_fred_trap_timealtert, VOManager.PlayMode.Interrupt);
			}
			
			if (m_WrongMatchObject != null && !m_WrongMatchTimerEnded)
			{
				m_WrongMatchTimer -= Time.deltaTime;
				if (m_WrongMatchTimer <= 0.0f)
				{
					// put back the object in the drawer
					PutObjectBackToTray();
					m_WrongMatchTimerEnded = true;
				}
			}
			// Runs every frame, with a null argument when nothing is being dragged.
			m_Manager.HighlightBestMatch(m_CurrentTakenObject);

			if (m_CurrentTakenObject != null)
			{
				// Keeps the manager's hint tutorial timer at zero for as long as an object is
				// being dragged.
				m_Manager.m_HintTutoTimer = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Must run before the game starts, because Init only runs through the OnGameStart subscription
	/// made here.
	/// </summary>
	public void SetManager(FredsTrapManager i_Manager)
	{
		m_Manager = i_Manager;
		SetMinigame(i_Manager);
		m_Plan.SetSprite(i_Manager.PlanSprite);
		i_Manager.SetTimer(m_Timer);
		if (i_Manager.StarManager.IsStarCompleted(StarType.TimeLimit) && m_TimerStarObject != null)
		{
			m_TimerStarObject.SetActive(false);
		}
		UpdateHintCount();

		i_Manager.OnGameStart += Init;
		i_Manager.OnObjectsShown += OnObjects_Shown;
		i_Manager.OnObjectsHidden += OnObjects_Hidden;
		i_Manager.OnCorrectPlace += OnObject_CorrectPlace;
		i_Manager.OnIncorrectPlace += OnObject_IncorrectPlace;
		i_Manager.OnNoMatch += OnObject_NoMatch;
		i_Manager.OnGameWin += OnWin;
		i_Manager.OnTimeOut += OnTimeOut;
		Singleton<HintManager>.Instance.OnHintShown += UpdateHintCount;
	}

	#region Private methods

	public void OnTutorialDone()
	{
		m_Plan.SetSprite(m_Manager.PlanSprite);
		m_Plan.SetColor(Color.white);
	}

	/// <summary>
	/// The default true blocks the objects and both buttons and plays the pause Out trigger; false
	/// undoes all three.
	/// </summary>
	private void BlockObjects(bool i_Block = true)
	{
		for (int i = 0; i < m_Objects.Count; ++i)
		{
			m_Objects[i].Blocked = i_Block;
		}

		m_PauseButton.disabled = i_Block;
		m_HintButton.disabled = i_Block;
		if (i_Block)
		{
			m_PauseAnimator.SetTrigger("Out");
		}
		else
		{
			m_PauseAnimator.SetTrigger("In");
		}
	}

	protected override void UpdateHintCount()
	{
		// Max stops a negative count from showing, while the panel is hidden only when the count
		// is exactly zero.
		m_HintCountLabel.text = Mathf.Max(0, Singleton<HintManager>.Instance.RemainingHints).ToString();
		m_HintAmountPanel.SetActive(Singleton<HintManager>.Instance.RemainingHints != 0);
	}

	private void DestroyAllObjects()
	{
		for (int i = 0; i < m_Objects.Count; ++i)
		{
			Destroy(m_Objects[i].gameObject);
		}
		m_Objects.Clear();	
	}
	
	/// <summary>
	/// Keeps the object's local rotation and scale across SetItem by saving them first and
	/// restoring them afterwards.
	/// </summary>
	private void RefreshTrayItem(FredsTrapObject i_Object)
	{
		Quaternion rotation = i_Object.transform.localRotation;
		Vector3 scale = i_Object.transform.localScale;
        m_ObjectContainer.SetItem(i_Object, true);
        i_Object.transform.localRotation = rotation;
        i_Object.transform.localScale = scale;        
	}

    #endregion

    /// <summary>
    /// Only the sign of the blueprint's SpriteScale is used here: SpriteScale (-2, 3) gives x = -1
    /// and y = 1, which mirrors the prefab scale horizontally; the full scale is applied in
    /// OnObject_Taken.
    /// </summary>
    private FredsTrapObject CreateDraggableObject(BlueprintObject i_BlueprintObject)
	{
		FredsTrapObject polaroid = Instantiate(m_FredsTrapObjectPrefab);
		polaroid.m_ID = i_BlueprintObject.m_ID;
		polaroid.SetSprite(i_BlueprintObject.PolaroidSprite);
		polaroid.transform.SetParent(m_Manager.transform);
		polaroid.transform.localPosition = Vector3.zero;
		polaroid.transform.localRotation = i_BlueprintObject.SpriteRotation;
        float x = i_BlueprintObject.SpriteScale.x > 0 ? 1 : -1;
        float y = i_BlueprintObject.SpriteScale.y > 0 ? 1 : -1;
        polaroid.transform.localScale = new Vector3(polaroid.transform.localScale.x * x, polaroid.transform.localScale.y * y, 1);
        
		polaroid.OnTaken += OnObject_Taken;
		polaroid.OnReleased += OnObject_Released;
		polaroid.m_TrayIndex = AXE_ID;

		return polaroid;
	}
	
	private void EndGame()
	{
		m_Timer.ShowTimer(false);
		m_PauseButton.disabled = true;
		m_HintButton.disabled = true;
		for (int i = 0; i < m_Objects.Count; ++i)
		{
			m_Objects[i].Blocked = true;
		}
		m_ObjectContainer.Hide();
	}

	/// <summary>
	/// Flies the wrongly placed object to the container anchor; OnObject_InTray finishes the return
	/// when the move ends.
	/// </summary>
	private void PutObjectBackToTray()
	{
		MoveTo moveTo = m_WrongMatchObject.GetComponent<MoveTo>();
		moveTo.GoalPosition = m_ObjectContainer.Anchor.transform.position;
		moveTo.Begin();
		moveTo.OnMoveEnded += OnObject_InTray;
	}

	/// <summary>
	/// Unhooks itself so each move fires once, then clears the match, drops the wrong-match
	/// reference and lifts the input blocker set in OnObject_IncorrectPlace.
	/// </summary>
	private void OnObject_InTray(MoveTo i_MovingItem)
	{
		i_MovingItem.OnMoveEnded -= OnObject_InTray;
		i_MovingItem.Stop();
		RefreshTrayItem(m_WrongMatchObject);
		m_WrongMatchObject.m_Match = null;
		m_WrongMatchObject = null;
		m_InputBlocker.SetActive(false);
	}

	/// <summary>
	/// Hooking FeedNextObject to the container's OnHidden makes each hide, such as the one after a
	/// correct place, bring in the next object. Every object also ends its drag when the timer
	/// ends.
	/// </summary>
	private void Init()
	{
		m_ObjectContainer.OnHidden += FeedNextObject;
		// create objects
		List<BlueprintObject> objectList = m_Manager.GetBlueprintObjectsList();
		for (int i = 0; i < objectList.Count; ++i)
		{
			FredsTrapObject polaroid = CreateDraggableObject(objectList[i]);
			m_Manager.Timer.OnTimerEnded += polaroid.OnDrag_EndForced;
			m_Objects.Add(polaroid);
		}
		
		// The shuffle runs first, so the axe step below is the only ordering that is forced.
		GenericFunctions.Shuffle(m_Objects);

		//In the first level, force the axe to the top of the tray if the player did not see it. 
		if (!Singleton<TutorialManager>.Instance.IsTutorialCompleted(TutorialType.FredsTrapHint))
		{
			// find it
			FredsTrapObject axe = null;
			for (int i = 0; i < m_Objects.Count; ++i)
			{
				axe = m_Objects[i];
				if (axe.m_ID == AXE_ID)
				{
					m_Axe = axe;
					break;
				}
			}
			//move it
			m_Objects.Remove(axe);
			m_Objects.Insert(0, axe); 
		}

		FeedNextObject();
		
		m_Tray.Show(true);
	}

	/// <summary>
	/// The parameter is unused; its default lets Init call this directly. When the queue is empty,
	/// only DeleteItem runs and nothing new is shown.
	/// </summary>
	private void FeedNextObject(TrayItemContainer i_Container = null)
	{
		m_ObjectContainer.DeleteItem();

		if (m_Objects.Count > 0)
		{
			// Hides decorative polaroid stacks as the queue runs low: with 2 objects left the
			// second one goes, and with 1 left the first one goes.
			if (m_Objects.Count == 2)
			{
				m_Polaroids[1].SetActive(false);
			}
			else if (m_Objects.Count == 1)
			{
				m_Polaroids[0].SetActive(false);
			}
			m_ObjectContainer.SetItem(m_Objects[0], true);
			m_Objects.RemoveAt(0);
            m_ObjectContainer.Show();
		}
	}

	private void OnObjects_Shown()
	{
		if (Singleton<TutorialManager>.Instance.IsAnyTutorialPlaying())
		{
			m_Plan.SetColor(Color.black);
		}
		// Restarts the countdown and blocks input for the whole time the plan is visible.
		m_Time = m_Manager.BlueprintShowTime;
		BlockObjects();

		m_Plan.gameObject.SetActive(true);
		m_Plan.SetTrigger("IN");
		Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_fredstrap_blueprint_in);
	}

	private void OnPlan_Shown()
	{
		m_CountdownLabel.gameObject.SetActive(true);
	}

	private void OnObjects_Hidden()
	{
		m_CountdownLabel.gameObject.SetActive(false);

		m_Plan.SetTrigger("OUT");
		Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_fredstrap_blueprint_out);
	}
	
	/// <summary>
	/// While the hint tutorial is incomplete, objects stay blocked and the plan stays active;
	/// OnClick_Hint force-completes that tutorial.
	/// </summary>
	private void OnPlan_Hidden()
	{
		if (!Singleton<TutorialManager>.Instance.IsTutorialCompleted(TutorialType.FredsTrapHint))
		{
			return;
		}
		BlockObjects(false);
		m_Plan.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Reparents the object to the placed-objects transform and swaps the polaroid sprite for the
	/// real sprite at blueprint scale while it is dragged.
	/// </summary>
	private void OnObject_Taken(FredsTrapObject i_Object)
	{
		i_Object.transform.SetParent(m_PlacedObjectsTransform);
		i_Object.Animator.SetTrigger("TrapIN");
		BlueprintObject blueprint = m_Manager.GetBlueprintObjectByID(i_Object.m_ID);
		i_Object.Image.sprite = blueprint.RealSprite;
		//Scale with physics units of the collider
		i_Object.Image.rectTransform.sizeDelta = new Vector3(i_Object.Image.sprite.bounds.size.x * 100, i_Object.Image.sprite.bounds.size.y * 100); 
		i_Object.transform.localScale = blueprint.SpriteScale;
		m_CurrentTakenObject = i_Object;
	}
	
	/// <summary>
	/// Ignores releases when no take was recorded. With time left, it places the object and
	/// restores its polaroid look and size; after time runs out, it only hides the dragged object.
	/// </summary>
	private void OnObject_Released(FredsTrapObject i_Object)
	{
		if (m_CurrentTakenObject == null)
		{
			return;
		}

		if (m_Manager.Timer.TimeRemaining > 0.0f)
		{
			m_Manager.PlaceObject(i_Object); // results in the event OnCorrectPlace, OnNoMatch or OnIncorrectPlace
			BlueprintObject blueprint = m_Manager.GetBlueprintObjectByID(i_Object.m_ID);
			i_Object.Image.sprite = blueprint.PolaroidSprite;
			i_Object.Image.rectTransform.sizeDelta = new Vector3(256, 256); //Scale same than polaroid sprite scaling
			i_Object.transform.localScale = Vector3.one;
			m_CurrentTakenObject = null;
  		}
   		else
   		{
   			m_CurrentTakenObject.gameObject.SetActive(false);
   		}
   }
	
	/// <summary>
	/// Plays the voice line on about half of the correct places. Hiding the container raises
	/// OnHidden, which feeds the next object.
	/// </summary>
	private void OnObject_CorrectPlace(FredsTrapObject i_Object)
	{
		if (Random.Range(0.0f, 1.0f) < 0.5f)
		{
			Singleton<VOManager>.Instance.Play(AudioID_Global.vo_fred_trap_correct, VOManager.PlayMode.Interrupt);
		}

		GameObject particles = Singleton<PoolManager>.Instance.GetObjectForType(m_CorrectPlaceFX.GetName(), false);
		particles.transform.SetParent(transform);
		particles.transform.position = i_Object.transform.position;
		particles.transform.localScale = Vector3.one;

		m_Objects.Remove(i_Object);

		m_ObjectContainer.DeleteItem();
		m_ObjectContainer.Hide();
	}
	
	/// <summary>
	/// Snaps the object onto the matched Place and starts the one-second wait that Update turns
	/// into a return to the tray, blocking input until the object arrives.
	/// </summary>
	private void OnObject_IncorrectPlace(FredsTrapObject i_Object)
	{
		if (Random.Range(0.0f, 1.0f) < 0.5f)
		{
			Singleton<VOManager>.Instance.Play(AudioID_Global.vo_fred_trap_incorrect, VOManager.PlayMode.Interrupt);
		}

		i_Object.transform.position = (i_Object.m_Match as Place).transform.position;
		i_Object.Animator.SetTrigger("TrapWrong");
		m_TimerAnimator.SetTrigger("Loss");
		m_WrongMatchTimer = 1.0f;
		m_WrongMatchTimerEnded = false;
		m_WrongMatchObject = i_Object;
		m_InputBlocker.SetActive(true);
		
		// Spawn FX
		if (m_TimeLostFX != null)
		{
			GameObject fxObject = m_TimeLostFX.Instantiate<GameObject>(m_Timer.transform, true);
			fxObject.transform.localPosition = Vector3.zero;
		}
	}
	
	private void OnObject_NoMatch(FredsTrapObject i_Object)
	{
		RefreshTrayItem(i_Object);
	}
	
	private void OnWin()
	{
		EndGame();
	}
	
	/// <summary>
	/// Unhooks the feeder first so that the container hide in EndGame does not feed another object.
	/// </summary>
	private void OnTimeOut()
    {
        m_ObjectContainer.OnHidden -= FeedNextObject;
		EndGame();
		m_TimeOutLabel.gameObject.SetActive(true);
	}


	#region UI inputs

	/// <summary>
	/// With zero hints it opens the buy popup, and a purchase adds one hint and shows it; otherwise
	/// it completes the hint tutorial and shows a hint.
	/// </summary>
	public void OnClick_Hint()
	{
		if (Singleton<HintManager>.Instance.RemainingHints == 0)
		{
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.BuyHintPopup);
			BuyHintPopup window = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.BuyHintPopup) as BuyHintPopup;
			window.Init(Singleton<HintManager>.Instance.CurrentCost);
			window.OnBought += OnAcceptBuyingHint;
		}
		else
		{
			Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.FredsTrapHint, (int)TutorialStates.ebutton.Clicked);
			Singleton<TutorialManager>.Instance.ForceCompleteTutorial(TutorialType.FredsTrapHint);
			Singleton<HintManager>.Instance.ShowHint();
		}
	}

	private void OnAcceptBuyingHint()
	{
		Singleton<HintManager>.Instance.BuyHint(1);
		Singleton<HintManager>.Instance.ShowHint();
	}


	private void OnTuto_Resume()
	{
		Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.FredsTrapHint, (int)TutorialStates.ebutton.Clicked);
	}

	#endregion
}
