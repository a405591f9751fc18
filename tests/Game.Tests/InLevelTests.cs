/*
 * Drives the shipped Hidden Object level through simulated taps, key presses and focus changes,
 * then tests the hint purchase and flow pause rules on components created directly. The in-level
 * tests all reach play through TapLevel: tap the map's first node, wait for a popup, press its
 * Play, then wait until the level's timer runs. Results are read from shared singletons
 * (ProgressionManager, HintManager, FlowManager, MysteryManager) and from UI text. Each wait uses
 * Until with a timeout, and Launcher.Show() output is the failure message.
 */
using System.Linq;
using DRAVATRO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Hints, buying hints, pause, restart, quit and the snack-box replay, in the Hidden Object
// level of the shipped mystery; then the hint cost and the flow pause rules.
public class InLevelTests : GameTest
{
	/// <summary>
	/// Null before the level scene loads and after it unloads, which the restart and load waits
	/// rely on.
	/// </summary>
	static HiddenObjectManager Game { get { return Object.FindObjectsOfType<HiddenObjectManager>().FirstOrDefault(); } }

	static Mystery Mystery { get { return MysteryManager.Instance.CurrentMystery; } }

	static string Text(string i_Path) { return Launcher.Find(i_Path).GetComponent<TMPro.TMP_Text>().text; }

	/// <summary>
	/// Each shown hint puts one object in HintMode, so this count grows by one per hint used or
	/// bought.
	/// </summary>
	static int Hinted() { return Object.FindObjectsOfType<HiddenObject>().Count(o => o.HintMode); }

	// The map's first level, until its timer runs (through PreLocationPopup, or the box popup given).
	void PlayTheLevel()
	{
		ToTheMap();
		TapLevel(WindowID.ID.PreLocationPopup);
	}

	static void TapLevel(WindowID.ID i_Popup)
	{
		Tap("M01CampScareLocationSelector/Map/Content/Node0/LevelNode(Clone)");
		// The popup is passed in because a three-star level opens the snack box popup instead of
		// PreLocationPopup.
		Assert.True(Until(() => IsOpen(i_Popup), 5f), Launcher.Show());
		Tap(i_Popup + "/PlayButton");
		// The EventSystem is awaited too, because taps do nothing until it exists; the 15 s allows
		// for the scene load.
		Assert.True(Until(() => Game != null && Game.GameStarted && Game.Timer.IsRunning && UnityEngine.EventSystems.EventSystem.current != null, 15f), Launcher.Show());
	}

	#region Jobs

	[Fact]
	public void AHintShowsAnObjectAndLosesTheNoHintsStarThenHintsAreBoughtWithSnacksAtARisingCost()
	{
		PlayTheLevel();
		// The HUD count must match this value before any hint is used.
		int _free = HintManager.Instance.RemainingHints;
		Assert.Equal(_free.ToString(), Text("HiddenObjectHUDWindow/HintButton/HintAmount/Count"));
		Tap("HiddenObjectHUDWindow/HintButton");
		Assert.Equal(1, Hinted());
		Assert.True(Game.StarManager.Stars[StarType.NoHints][0].Disabled);
		Assert.Equal((_free - 1).ToString(), Text("HiddenObjectHUDWindow/HintButton/HintAmount/Count"));
		// Starts at 1 because one free hint is already spent, so this uses up the rest.
		for (int i = 1; i < _free; ++i)
			Tap("HiddenObjectHUDWindow/HintButton");

		// No free hint left: the next is bought.
		ProgressionManager.Instance.SelbevelSnacks = 12;
		// With 12 snacks, the first bought hint costs 10 and leaves 2, so the next, costing 15,
		// cannot be afforded.
		Tap("HiddenObjectHUDWindow/HintButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.BuyHintPopup), 3f), Launcher.Show());
		Assert.Equal("10", Text("BuyHintPopup/Cost"));
		Assert.Equal("12", Text("BuyHintPopup/SnackPanelContainer/Snacks"));
		// The flow stays stopped (0) while the buy popup is open and returns to 1 once it closes.
		Assert.Equal(0f, FlowManager.Instance.FlowTime);
		Tap("BuyHintPopup/BuyButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.BuyHintPopup) == null, 3f));
		Assert.Equal(2, ProgressionManager.Instance.SelbevelSnacks);
		Assert.Equal(_free + 1, Hinted());
		Assert.Equal(1f, FlowManager.Instance.FlowTime);

		// The next costs more; with too few snacks, Buy does nothing.
		Tap("HiddenObjectHUDWindow/HintButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.BuyHintPopup), 3f));
		Assert.Equal("15", Text("BuyHintPopup/Cost"));
		Tap("BuyHintPopup/BuyButton");
		// Checked at once with no wait: a failed buy leaves the popup open and the snacks and
		// hints unchanged.
		Assert.True(IsOpen(WindowID.ID.BuyHintPopup));
		Assert.Equal(2, ProgressionManager.Instance.SelbevelSnacks);
		Assert.Equal(_free + 1, Hinted());
		Tap("BuyHintPopup/CancelButton");
		// Cancel must both close the popup and let the timer run again.
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.BuyHintPopup) == null && Game.Timer.IsRunning, 3f));
	}

	[Fact]
	public void TheBackKeyPausesTheLevelAndResumeGoesOnWhereItWas()
	{
		PlayTheLevel();
		// Escape stands for the back key.
		Host.Key(KeyCode.Escape);
		Assert.True(Until(() => IsOpen(WindowID.ID.PausePopup), 2f), Launcher.Show());
		float _left = Game.Timer.TimeRemaining;
		// A condition that is never true just lets 2 seconds pass, so a running timer would
		// change.
		Until(() => false, 2f);
		Assert.Equal(_left, Game.Timer.TimeRemaining);
		Assert.Equal(FlowManager.PlayState.Paused, FlowManager.Instance.CurrentPlayState);

		Tap("PausePopup/ResumeButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.PausePopup) == null && Game.Timer.IsRunning, 2f));
		// Allows up to half a second to pass between the resume and this read.
		Assert.InRange(Game.Timer.TimeRemaining, _left - 0.5f, _left);
		Assert.Equal(1f, FlowManager.Instance.FlowTime);
	}

	[Fact]
	public void RestartReloadsTheLevelAndAConfirmedQuitReturnsToTheMapWithNothingWon()
	{
		PlayTheLevel();
		HiddenObjectManager _first = Game;
		Tap("HiddenObjectHUDWindow/PauseButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.PausePopup), 2f), Launcher.Show());
		Tap("PausePopup/RestartButton");
		// The old manager compares equal to null once Unity destroys it, which shows a new level
		// instance replaced it.
		Assert.True(Until(() => _first == null && Game != null && Game.GameStarted && Game.Timer.IsRunning, 15f), Launcher.Show());
		Assert.Equal("HiddenObjects", SceneManager.GetActiveScene().name);
		// Precision 0 compares whole seconds, so the fresh timer must be full.
		Assert.Equal(Game.Timer.TotalNumberOfSeconds, Game.Timer.TimeRemaining, 0);

		// Losing focus pauses too (once the level takes taps); Quit asks first.
		Assert.True(Until(() => UnityEngine.EventSystems.EventSystem.current != null, 3f));
		int _snacks = ProgressionManager.Instance.SelbevelSnacks;
		// Losing application focus is expected to open the same pause popup as the button.
		Host.Focus(false);
		Assert.True(Until(() => IsOpen(WindowID.ID.PausePopup), 2f), Launcher.Show());
		Tap("PausePopup/QuitButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.ConfirmationPopup), 2f), Launcher.Show());
		Assert.Equal(LocalizationManager.Instance.GetString(LocID.id_Quit_Title), Text("ConfirmationPopup/Title"));
		Tap("ConfirmationPopup/YesButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.M01CampScareLocationSelector), 15f), Launcher.Show());
		Assert.Equal("Navigation", SceneManager.GetActiveScene().name);
		Assert.False(Mystery.Locations[0].m_Completed);
		// Only the first three star slots are compared.
		Assert.Equal(new[] { 0, 0, 0 }, Mystery.Locations[0].m_Stars.Take(3));
		Assert.Equal(_snacks, ProgressionManager.Instance.SelbevelSnacks);
	}

	[Fact]
	public void AThreeStarLevelOffersTheSnackBoxReplayWhoseBoxAddsSnacksOnce()
	{
		ToTheMap();
		// The level was won with its three stars (HiddenObjectTests plays that).
		Mystery.Locations[0].m_Stars = new[] { 1, 1, 1, 0 };
		Mystery.Locations[0].m_Completed = true;
		TapLevel(WindowID.ID.SelbevelBoxAvailablePopup);
		Assert.True(Game.SelbevelSnackMode);
		int _snacks = ProgressionManager.Instance.SelbevelSnacks;

		// The box is under one of the objects: the player finds them until it shows.
		while (!IsOpen(WindowID.ID.SelbevelSnackBoxPopup))
		{
			// The next object to find is one still in the tray and not yet found.
			HiddenObject _next = Object.FindObjectsOfType<HiddenObject>().First(o => o.TrayItem != null && o.TrayItem.m_IsInTray && !o.IsFound);
			Tap("Hidden Objects Container/" + _next.name);
			// A clue opens a loot popup that has to be accepted before play goes on.
			if (_next.IsClue && Until(() => IsOpen(WindowID.ID.ShowLootPopup), 3f))
				Tap("ShowLootPopup/AcceptButton");
			// Waits for items to settle so the next tap lands on a still scene.
			Until(() => IsOpen(WindowID.ID.SelbevelSnackBoxPopup) || !Game.IsAnyItemMoving(), 3f);
		}
		SelbevelSnackBoxPopup _popup = (SelbevelSnackBoxPopup)WindowManager.Instance.GetWindow(WindowID.ID.SelbevelSnackBoxPopup);
		Assert.InRange(_popup.EarnedAmount, 25, 35);
		// The snacks are already added when the popup opens, before the box is tapped.
		Assert.Equal(_snacks + _popup.EarnedAmount, ProgressionManager.Instance.SelbevelSnacks);
		Tap("SelbevelSnackBoxPopup/BoxButton");
		Assert.True(Until(() => Host.Find("Windows/SelbevelSnackBoxPopup/NextButton").activeSelf, 5f), Launcher.Show());
		Assert.Equal("+ " + _popup.EarnedAmount, Text("SelbevelSnackBoxPopup/SnacksEarned"));
		// The location moves on to MINIGAME_FEEDBACK, so the map opens PreLocationPopup next time.
		Assert.Equal(Location.SelbevelSnackMode.MINIGAME_FEEDBACK, Mystery.Locations[0].m_SelbevelSnackMode);

		// Back on the map, the level opens its usual popup.
		Tap("SelbevelSnackBoxPopup/NextButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.M01CampScareLocationSelector)
			&& !Host.Find("Windows/M01CampScareLocationSelector/InputBlocker").activeSelf, 15f), Launcher.Show());
		Tap("M01CampScareLocationSelector/Map/Content/Node0/LevelNode(Clone)");
		Assert.True(Until(() => IsOpen(WindowID.ID.PreLocationPopup), 5f), Launcher.Show());
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.SelbevelBoxAvailablePopup));

		// The found box is saved: a new start keeps it.
		Host.Pause(true);
		// Starting again from saved data shows the box state was persisted.
		Launcher.Start(Data);
		Assert.True(Until(() => MysteryManager.Exists() && MysteryManager.Instance.IsInitialized() && SceneManager.GetActiveScene().name == "Navigation", 10f));
		MysteryManager.Instance.SelectMystery("M01CampScare");
		Assert.True(Mystery.Locations[0].IsSelbevelSnackModeCompleted());
	}

	#endregion

	#region Rules

	[Fact]
	public void EachBoughtHintCostsTheProgressionMoreUntilTheGameEnds()
	{
		Start(false);
		Assert.True(Until(() => ProgressionManager.Exists() && TutorialSystem.TutorialManager.Exists(), 5f));
		HintManager _hints = new GameObject("HintManager").AddComponent<HintManager>();
		Object.DontDestroyOnLoad(_hints.gameObject);
		// Sets private fields by reflection: 2 free hints, a first cost of 10 and 5 more per
		// purchase.
		foreach (var _f in new[] { ("m_NumberOfHints", 2), ("m_StartCost", 10), ("m_CostProgression", 5) })
			typeof(HintManager).GetField(_f.Item1, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(_hints, _f.Item2);
		TutorialSystem.TutorialManager.Instance.SkipTutorials();
		// One step lets the new HintManager start before its count is read.
		Host.Step();
		Assert.Equal(2, _hints.RemainingHints);
		ProgressionManager.Instance.SelbevelSnacks = 30;
		int _short = 0;
		_hints.OnNotEnoughSelbevelSnacks += () => _short++;

		// From 30 snacks, buys at 10 and then 15 leave 5, raise the cost to 20 and the hints from
		// 2 to 4.
		_hints.BuyHint();
		_hints.BuyHint();
		Assert.Equal(5, ProgressionManager.Instance.SelbevelSnacks);
		Assert.Equal(20, _hints.CurrentCost);
		Assert.Equal(4, _hints.RemainingHints);
		// At a cost of 20 with 5 snacks, the event fires once and nothing is spent or added.
		_hints.BuyHint();
		Assert.Equal(1, _short);
		Assert.Equal(5, ProgressionManager.Instance.SelbevelSnacks);
		Assert.Equal(4, _hints.RemainingHints);

		// The game's end puts the count and the cost back and drops the listeners.
		_hints.EndGame();
		// EndGame puts the cost back to 10 and the count back to 2, and clears the listener.
		Assert.Equal(10, _hints.CurrentCost);
		Assert.Equal(2, _hints.RemainingHints);
		Assert.Null(_hints.OnNotEnoughSelbevelSnacks);
	}

	[Fact]
	public void PauseStopsTheFlowAndResumeRestartsItEachCallingBackOnce()
	{
		FlowManager _flow = new GameObject("FlowManager").AddComponent<FlowManager>();
		int _paused = 0, _resumed = 0;
		_flow.OnPause += () => _paused++;
		_flow.OnResume += () => _resumed++;
		// Resuming a flow that is already playing raises no callback.
		_flow.Resume();
		Assert.Equal(0, _resumed);
		_flow.Pause();
		// A second Pause is ignored, so OnPause fires only once.
		_flow.Pause();
		Assert.Equal(0f, _flow.FlowTime);
		Assert.Equal(FlowManager.PlayState.Paused, _flow.CurrentPlayState);
		Assert.Equal(1, _paused);
		_flow.Resume();
		// Likewise, a second Resume adds no callback.
		_flow.Resume();
		Assert.Equal(1f, _flow.FlowTime);
		Assert.Equal(FlowManager.PlayState.Playing, _flow.CurrentPlayState);
		Assert.Equal(1, _resumed);
	}

	#endregion
}
