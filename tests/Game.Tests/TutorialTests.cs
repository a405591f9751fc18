using System.Linq;
using DRAVATRO;
using TMPro;
using TutorialSystem;
using UnityEngine;
using Xunit;

// The tutorials a new player meets in the first mystery's levels; then the manager's rules.
public class TutorialTests : GameTest
{
	static TutorialManager Tutorials { get { return TutorialManager.Instance; } }

	static HiddenObjectManager Game { get { return Object.FindObjectsOfType<HiddenObjectManager>().FirstOrDefault(); } }

	// At the hub (started or restarted), a location of the first mystery as the level map opens it.
	static void Play(string i_Type)
	{
		Assert.True(ToHub(), Launcher.Show());
		MysteryManager.Instance.UnlockAllMysteriesAndLevels();
		Mystery _mystery = OpenMystery();
		// A draw that lists the tutorial's ice-cream float on the tray (the level's own draw is random).
		UnityEngine.Random.InitState(2);
		_mystery.ContinueAtIndex(_mystery.Data.m_Minigames.FindIndex(m => m.m_Type == i_Type));
	}

	static string Shown() { return Launcher.Find("TutorialWindow/TextPanel/Text").GetComponent<TMP_Text>().text; }

	static bool Shows(string i_Path) { return Host.Find("Windows/TutorialWindow/" + i_Path).activeInHierarchy; }

	static bool AtState(TutorialType i_Type, int i_State, float i_Seconds = 5f)
	{
		return Until(() => Tutorials.IsTutorialPlaying(i_Type) && Tutorials.CurrentTutorial.CurrentState == i_State, i_Seconds);
	}

	// The first Hidden Object level's tutorial, step by step, as the player follows it.
	void FirstHiddenObjectTutorial()
	{
		Start();
		Play("HIDDEN_OBJECTS");
		Assert.True(AtState(TutorialType.HiddenObject1, 0, 20f), Launcher.Show());
		Assert.True(Until(() => IsOpen(WindowID.ID.TutorialWindow), 1f));
		// The finger is on the ice-cream float, lifted above the fade; a tap elsewhere does nothing.
		HiddenObject _float = Object.FindObjectsOfType<HiddenObject>().First(o => o.name == "item_icecreamfloat");
		Assert.True(Shows("Fade") && Shows("Finger"));
		Assert.Equal(_float.transform.position, Launcher.Find("TutorialWindow/Finger").transform.position);
		Assert.Contains(_float, Launcher.Find("TutorialWindow/Interactive").GetComponentsInChildren<HiddenObject>());
		Tap("TutorialWindow/Fade");
		Assert.Equal(0, Tutorials.CurrentTutorial.CurrentState);
		Host.Tap(_float.gameObject);
		// Its card leaves the tray; then the player finds one more object alone.
		Assert.True(AtState(TutorialType.HiddenObject1, 2), Launcher.Show());
		Assert.False(Shows("Fade") || Shows("Finger") || Shows("InputBlocker"));
		HiddenObject _next = Object.FindObjectsOfType<HiddenObject>().First(o => o.TrayItem != null && o.TrayItem.m_IsInTray && !o.IsFound);
		Host.Tap(_next.gameObject);
		if (_next.IsClue && Until(() => IsOpen(WindowID.ID.ShowLootPopup), 3f))
			Tap("ShowLootPopup/AcceptButton");
		Assert.True(Until(() => Tutorials.IsTutorialCompleted(TutorialType.HiddenObject1), 5f), Launcher.Show());
	}

	[Fact]
	public void TheFirstHiddenObjectLevelTeachesTheTapOnceAndIsSaved()
	{
		FirstHiddenObjectTutorial();
		Host.Focus(false);
		Host.Pause(true);
		Launcher.Start(Data);
		Play("HIDDEN_OBJECTS");
		Assert.True(Until(() => Game != null && Game.GameStarted, 20f), Launcher.Show());
		Until(() => false, 2f);
		Assert.True(Tutorials.IsTutorialCompleted(TutorialType.HiddenObject1));
		Assert.False(Tutorials.IsAnyTutorialPlaying());
	}

	// Right after it, the hint tutorial: the first hint, with no free one, goes through the buy popup.
	[Fact]
	public void TheFirstHintGoesThroughTheBuyPopupAsTheTutorialLeads()
	{
		FirstHiddenObjectTutorial();
		Assert.True(AtState(TutorialType.BuyHint, 0), Launcher.Show());
		Assert.Equal("Stuck? Tap the hint button and Fred will point out an object!", Shown());
		Assert.Equal(0, HintManager.Instance.RemainingHints);
		Tap("TutorialWindow/NextButton");
		Assert.True(AtState(TutorialType.BuyHint, 1));
		Assert.Equal(Launcher.Find("HiddenObjectHUDWindow/HintButton").transform.position, Launcher.Find("TutorialWindow/Finger").transform.position);
		Tap("HiddenObjectHUDWindow/HintButton");
		Assert.True(AtState(TutorialType.BuyHint, 2));
		Assert.True(IsOpen(WindowID.ID.BuyHintPopup));
		Assert.Equal("Hints cost Selbevel Snacks. Here are some to get you started!", Shown());
		Tap("TutorialWindow/NextButton");
		// The snacks given show, then the finger goes on the buy button.
		Assert.True(AtState(TutorialType.BuyHint, 4, 3f));
		Assert.Equal("3", Launcher.Find("BuyHintPopup/SnackPanelContainer/Snacks").GetComponent<TMP_Text>().text);
		Assert.Equal(Launcher.Find("BuyHintPopup/BuyButton").transform.position, Launcher.Find("TutorialWindow/Finger").transform.position);
		Tap("BuyHintPopup/BuyButton");
		Assert.True(Until(() => Tutorials.IsTutorialCompleted(TutorialType.BuyHint) && !IsOpen(WindowID.ID.TutorialWindow) && !IsOpen(WindowID.ID.BuyHintPopup), 3f), Launcher.Show());
		// The timer shows and runs; the snacks given are the player's.
		Assert.True(Until(() => Game.Timer.IsRunning, 1f));
		Assert.True(Host.Find("Windows/HiddenObjectHUDWindow/PauseButton").activeSelf);
		Assert.Equal(3, ProgressionManager.Instance.SelbevelSnacks);
	}

	// Each other playable minigame's first play starts its own tutorial, with its text.
	[Fact]
	public void EachMinigamesFirstPlayStartsItsOwnTutorial()
	{
		Start();
		foreach ((string _level, TutorialType _type, string _text) in new[] {
			("DOOR_SHUFFLE", TutorialType.CupsShuffleDoor, "Watch closely where each character hides!"),
			("PUZZLE", TutorialType.PuzzleSnap, "Drag the piece next to its neighbour!"),
			("SNACK_TIME", TutorialType.SnackTimeDangerousItem, "Swipe the bad snacks away!") })
		{
			Play(_level);
			Assert.True(AtState(_type, 0, 30f), _level + Launcher.Show());
			Assert.True(Until(() => IsOpen(WindowID.ID.TutorialWindow) && Shows("TextPanel"), 2f), _level);
			Assert.Equal(_text, Shown());
			Launcher.Start(Data);
		}
	}

	#region Rules

	// A requester whose tutorials have two steps, the second one final.
	class TwoSteps : ITutoriable
	{
		public void OnTutorial_Started(TutorialType i_Type) { }
		public void OnTutorial_NextState(TutorialType i_Type, TutorialState i_State) { i_State.m_FinalState = i_State.State == 1; }
		public void OnTutorial_Ended(TutorialType i_Type) { }
	}

	[Fact]
	public void OnlyTheCurrentStateOfThePlayingTutorialMovesItOnAndItsEndIsSaved()
	{
		Start(false);
		Assert.True(Until(() => TutorialManager.Exists() && WindowManager.Exists(), 5f));
		TwoSteps _requester = new TwoSteps();
		Tutorials.TryStartTutorial(_requester, TutorialType.PuzzleSnap);
		// A second tutorial waits for the first.
		Tutorials.TryStartTutorial(_requester, TutorialType.SnackTimeBox);
		Assert.True(Tutorials.IsTutorialPlaying(TutorialType.PuzzleSnap));

		Tutorials.TryCompleteState(TutorialType.PuzzleSnap, 1);
		Tutorials.TryCompleteState(TutorialType.SnackTimeBox, 0);
		Assert.Equal(0, Tutorials.CurrentTutorial.CurrentState);
		Tutorials.TryCompleteState(TutorialType.PuzzleSnap, 0);
		Tutorials.TryCompleteState(TutorialType.PuzzleSnap, 0);
		Assert.Equal(1, Tutorials.CurrentTutorial.CurrentState);
		Tutorials.TryCompleteState(TutorialType.PuzzleSnap, 1);
		Assert.True(Tutorials.IsTutorialCompleted(TutorialType.PuzzleSnap));
		Assert.True(Until(() => Tutorials.IsTutorialPlaying(TutorialType.SnackTimeBox), 1f));

		// Done, it is not offered again, even after the player leaves and comes back.
		Tutorials.TryStartTutorial(_requester, TutorialType.PuzzleSnap);
		Assert.False(Tutorials.IsTutorialPlaying(TutorialType.PuzzleSnap));
		Host.Focus(false);
		Host.Pause(true);
		Launcher.Start(Data);
		Until(() => false, 1f);
		Assert.True(Tutorials.IsTutorialCompleted(TutorialType.PuzzleSnap));
		Assert.False(Tutorials.IsTutorialCompleted(TutorialType.SnackTimeBox));
	}

	#endregion
}
