/*
 * Runs the flashlight variant of the hidden object minigame, where a battery gauge drains while
 * the player searches and collected batteries refill it. Init takes the gauge timer from the
 * flashlight HUD window, and InitTimer starts it with the battery time that FetchAttributes reads
 * from the minigame data. LoadObjects asks the BatteryLoader for batteries and wires their found
 * callback and visibility check. A found battery sends a trail effect to the flashlight handle;
 * its arrival pauses the gauge, and Update refills it until it is nearly full. Update also starts
 * the battery tutorial once the gauge is low and an unfound battery is visible.
 */
using System;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using TutorialSystem;
using Light = UnityEngine.Light;
using Transform = UnityEngine.Transform;

public class FlashlightSearchManager : HiddenObjectManager, ITutoriable
{
	[UnityEngine.SerializeField]
	private BatteryLoader m_BatteryLoader;
	public BatteryLoader BatteryLoader
	{
		get
		{
			return this.m_BatteryLoader;
		}
	}
	[UnityEngine.SerializeField]
	private UnityEngine.Light m_Light;
	[UnityEngine.SerializeField]
	private UnityEngine.Transform m_BatteryTrailGoal;
	[UnityEngine.SerializeField]
	private UnityEngine.Material m_EvidenceMaterial;
	[UnityEngine.SerializeField, UnityEngine.Header("FX")]
	private ResourcesAsset m_BatteryTrailFXPrefab;
	private Timer m_BatteryGauge;
	private Battery m_TutorialBattery;
	/// <summary>
	/// Set when a battery's trail effect reaches the flashlight handle and cleared when
	/// UpdateRefill sees the gauge near full; while it is set, Update refills every frame.
	/// </summary>
	private bool m_RefillGauge;
	/// <summary>
	/// Gauge progress at or below which the battery tutorial may start. Init resets it to 0.67, so
	/// a value set in the Inspector does not survive Init.
	/// </summary>
	public float m_BatteryTutorialShowPercent = 0.670000017f;
	private System.Collections.Generic.List<Battery> m_Batteries;
	[UnityEngine.SerializeField]
	private float m_BatteryTime = 30f;
	/// <summary>
	/// Negative, as the gauge takes added charge as negative seconds: -10 adds 10 seconds of charge per second.
	/// </summary>
	[UnityEngine.SerializeField]
	private float m_RefillSpeed = -10f;
	protected override DRAVATRO.WindowID.ID GetWindowID()
	{
		return DRAVATRO.WindowID.ID.FlashlightSearchHUDWindow;
	}

	protected override void Update()
	{
		base.Update();
		this.CheckToStartTutorial();
		if (this.m_RefillGauge)
		{
			this.UpdateRefill();
		}
	}
	public override void Init()
	{
		base.Init();
		this.m_BatteryTutorialShowPercent = 0.670000017f;
		base.IsFlashLight = true;
		FlashlightSearchHUDWindow flashlightSearchHUDWindow = (FlashlightSearchHUDWindow)DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.GetWindow(DRAVATRO.WindowID.ID.FlashlightSearchHUDWindow);
		this.m_BatteryGauge = flashlightSearchHUDWindow.BatteryGauge;
		flashlightSearchHUDWindow.SetLight(this.m_Light);
		// Hides the light silently until StartGame shows it with sound.
		this.ShowFlashlight(false, false);
	}
	public override void InitTimer()
	{
		base.InitTimer();
		// Runs after base.InitTimer and uses m_BatteryTime, which FetchAttributes may have
		// replaced with the level's BatteryTimeInSeconds.
		this.m_BatteryGauge.StartTimer(this.m_BatteryTime);
	}
	public void ShowFlashlight(bool i_Activate = true, bool i_PlaySound = true)
	{
		FlashlightSearchHUDWindow flashlightSearchHUDWindow = (FlashlightSearchHUDWindow)DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.GetWindow(DRAVATRO.WindowID.ID.FlashlightSearchHUDWindow);

		if (flashlightSearchHUDWindow != null)
		{
			flashlightSearchHUDWindow.ShowLight(i_Activate);
		}
		this.m_Light.gameObject.SetActive(i_Activate);
		if (i_PlaySound)
		{
			if (i_Activate)
			{
				DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_flashlight_light_on, null);
				// Returning here keeps the light-off sound from playing after the light-on sound.
				return;
			}
			DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_flashlight_light_off, null);
		}
	}
	protected override void LoadObjects()
	{
		base.LoadObjects();
		if (this.BatteryLoader != null)
		{
			// Batteries are loaded after the base objects and wired through FeedBatteries before
			// play.
			this.m_Batteries = this.BatteryLoader.LoadBatteries();
			this.FeedBatteries(this.m_Batteries);
		}
	}
	protected override void PlayIdleVO()
	{
		VOManager.Instance.Play(RenneVan.AudioID_Global.vo_various_flashlight_idle, VOManager.PlayMode.Ignorable);
	}
	private void FeedBatteries(System.Collections.Generic.List<Battery> i_Batteries)
	{
		var hiddenObjectHUDWindow = WindowManager.Instance.GetWindow(this.CurrentWindowID) as HiddenObjectHUDWindow;
		for (int i = 0; i < i_Batteries.Count; i++)
		{
			// Init activates the battery so its tap handler accepts taps. The found callback and
			// the HUD's visibility test are assigned here because Battery.OnTap calls both without
			// checks.
			i_Batteries[i].Init();
			i_Batteries[i].OnBatteryFound += new Battery.BatteryFound(this.OnBatteryFound);
			i_Batteries[i].IsVisible = hiddenObjectHUDWindow.IsObjectVisible;
		}
	}
	public override void OnTutorial_Started(TutorialSystem.TutorialType i_Type)
	{
		base.OnTutorial_Started(i_Type);
		FlowManager.Instance.Pause();
		FlashlightSearchHUDWindow flashlightSearchHUDWindow = (FlashlightSearchHUDWindow)WindowManager.Instance.GetWindow(WindowID.ID.FlashlightSearchHUDWindow);
		if (flashlightSearchHUDWindow)
		{
			flashlightSearchHUDWindow.FlashlightHandle.m_HandleLock = true;
			// Locks the flashlight handle one unit below the tutorial battery and keeps the
			// handle's own z.
			flashlightSearchHUDWindow.FlashlightHandle.transform.position = new UnityEngine.Vector3(this.m_TutorialBattery.transform.position.x, this.m_TutorialBattery.transform.position.y - 1f, flashlightSearchHUDWindow.FlashlightHandle.transform.position.z);
		}
	}
	public override void OnTutorial_NextState(TutorialSystem.TutorialType i_Type, TutorialSystem.TutorialState i_State)
	{
		base.OnTutorial_NextState(i_Type, i_State);
		if (i_Type != TutorialSystem.TutorialType.FlashLightBattery)
		{
			return;
		}
		// Only state 0 of the battery tutorial is configured. It becomes the final state, showing
		// the battery tutorial text and a tapping finger over m_TutorialBattery;
		// Battery.OnTapTutorial completes it.
		if (i_State.State != 0)
		{
			return;
		}
		i_State.m_FinalState = true;
		i_State.m_Text = $"{LocID.id_Tutorial_FlashlightBattery}";
		TutorialInteractiveItem tutorialInteractiveItem = new TutorialInteractiveItem(this.m_TutorialBattery.gameObject);
		i_State.m_InteractiveItems.Add(tutorialInteractiveItem);
		tutorialInteractiveItem.m_Convert = true;
		tutorialInteractiveItem.m_FingerType = TutorialInteractiveItem.FingerType.Finger;
		tutorialInteractiveItem.m_AnimationTrigger = "Tap";
	}
	public override void OnTutorial_Ended(TutorialSystem.TutorialType i_Type)
	{
		base.OnTutorial_Ended(i_Type);
		FlowManager.Instance.Resume();
		FlashlightSearchHUDWindow flashlightSearchHUDWindow = (FlashlightSearchHUDWindow)WindowManager.Instance.GetWindow(WindowID.ID.FlashlightSearchHUDWindow);
		if (flashlightSearchHUDWindow)
		{
			flashlightSearchHUDWindow.FlashlightHandle.m_HandleLock = false;
		}
	}
	private void CheckToStartTutorial()
	{
		FlashlightSearchHUDWindow flashlightSearchHUDWindow = (FlashlightSearchHUDWindow)WindowManager.Instance.GetWindow(this.CurrentWindowID);
		if (!flashlightSearchHUDWindow || this.GameEnded)
		{
			return;
		}
		bool tutorialBatteryFound = false;
		// Picks the first visible, unfound battery in list order as the tutorial target, chosen
		// again every frame while the tutorial is incomplete.
		if (!TutorialManager.Instance.IsTutorialCompleted(TutorialType.FlashLightBattery))
		{
			int i = 0;
			while (i < this.m_Batteries.Count)
			{
				Battery battery = this.m_Batteries[i];
				if (flashlightSearchHUDWindow.IsObjectVisible(battery.gameObject) && !battery.IsFound)
				{
					this.m_TutorialBattery = battery;
					tutorialBatteryFound = true;
					break;
				}
				i++;
			}
		}
		// Starts only when the gauge is at or below the threshold (for example progress 0.6
		// against 0.67), the tutorial is not already playing and a target battery was found this
		// frame.
		if (this.m_BatteryGauge.Progress <= this.m_BatteryTutorialShowPercent && !TutorialManager.Instance.IsTutorialPlaying(TutorialType.FlashLightBattery) && tutorialBatteryFound)
		{
			this.StartTutorial();
		}
	}
	private void OnBatteryFound(Battery i_Battery)
	{
		// Finding any battery disables the NoBattery star; OnWin tries to complete that star
		// afterwards.
		this.StarManager.TryDisable(StarType.NoBattery, string.Empty);
		var fx = m_BatteryTrailFXPrefab.Instantiate<UnityEngine.GameObject>();
		fx.transform.position = i_Battery.transform.position;

		var window = WindowManager.Instance.GetWindow(WindowID.ID.FlashlightSearchHUDWindow) as FlashlightSearchHUDWindow;

		// The trail effect flies from the battery to the flashlight handle's current position, and
		// refilling starts only when it arrives.
		var moveTo = fx.GetComponent<MoveTo>();
		moveTo.GoalPosition = window.FlashlightHandle.transform.position;
		moveTo.OnMoveEnded += this.DelayRefillGauge;
		moveTo.Begin();
	}

	private void DelayRefillGauge(MoveTo i_MovingItem)
	{
		// Unsubscribing first keeps a reused MoveTo from starting another refill, and pausing the
		// gauge stops it draining during the refill.
		i_MovingItem.OnMoveEnded -= this.DelayRefillGauge;
		this.m_RefillGauge = true;
		DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_flashlight_halo_expanded, null);
		this.m_BatteryGauge.Pause();
	}

	private void UpdateRefill()
	{
		// The negative product is passed each frame: at 60 frames per second, -10 × 0.0167 gives
		// about -0.17 seconds per frame.
		this.m_BatteryGauge.ForceAddSecondsToTimer(this.m_RefillSpeed * UnityEngine.Time.deltaTime);
		// 0.99 stops just short of full. If the HUD window is missing, the flag stays set and the
		// check repeats next frame while the gauge stays paused.
		if (this.m_BatteryGauge.Progress >= 0.99f)
		{
			FlashlightSearchHUDWindow flashlightSearchHUDWindow = (FlashlightSearchHUDWindow)DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.GetWindow(this.CurrentWindowID);
			if (flashlightSearchHUDWindow != null)
			{
				flashlightSearchHUDWindow.OnGauge_Refill();
				this.m_RefillGauge = false;
				this.m_BatteryGauge.Resume();
			}
		}
	}

	public override void StartGame()
	{
		base.StartGame();
		this.ShowFlashlight(true, true);
	}

	public override void StartTutorial()
	{
		TutorialManager.Instance.TryStartTutorial(this, TutorialType.FlashLightBattery);
	}
	public override void OnOutroStarted()
	{
		base.OnOutroStarted();
		this.ShowFlashlight(false, true);
		DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Stop(RenneVan.AudioID_Global.mg_flashlight_battery_low);
		// A battery tutorial still playing when the outro starts is force-completed.
		if (DRAVATRO.Singleton<TutorialSystem.TutorialManager>.Instance.IsTutorialPlaying(TutorialSystem.TutorialType.FlashLightBattery))
		{
			DRAVATRO.Singleton<TutorialSystem.TutorialManager>.Instance.ForceCompleteTutorial(TutorialSystem.TutorialType.FlashLightBattery);
		}
	}
	protected override void FetchAttributes()
	{
		base.FetchAttributes();
		if (DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery != null && DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData != null && DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData is FlashlightSearchMinigameData)
		{
			FlashlightSearchMinigameData flashlightSearchMinigameData = (FlashlightSearchMinigameData)DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData;
			this.m_BatteryTime = flashlightSearchMinigameData.BatteryTimeInSeconds;
		}
	}
	/// <summary>
	/// Empty override, so the base hint timer update does not run in this minigame.
	/// </summary>
	public override void UpdateHintTimer()
	{
	}
	/// <summary>
	/// Empty override, so the base timer-ended handling does not run here.
	/// </summary>
	protected override void OnTimerEnded()
	{
		
	}

	public override void OnWin()
	{
		base.OnWin();
		this.StarManager.TryComplete(StarType.NoBattery, string.Empty);
	}

	protected override void OnClueTapped(ClueHiddenObject i_ClueHiddenObject)
	{
		base.OnClueTapped(i_ClueHiddenObject);
		// Found clues switch to m_EvidenceMaterial after the base handling.
		i_ClueHiddenObject.Material = this.m_EvidenceMaterial;
	}

	protected override void OnCutsceneOpened()
	{
		base.OnCutsceneOpened();
		ShowFlashlight(false, false);
	}

	protected override void OnCutsceneCompleted()
	{
		base.OnCutsceneCompleted();
		ShowFlashlight();
	}
	protected override void OnPause()
	{
		base.OnPause();
		// Stops the gauge from draining while the game is paused; OnResume restarts it.
		this.m_BatteryGauge.Pause();
	}

	protected override void OnResume()
	{
		base.OnResume();
		this.m_BatteryGauge.Resume();
	}
}
