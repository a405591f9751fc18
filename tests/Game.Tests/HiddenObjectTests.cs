using System.Collections.Generic;
using System.Linq;
using DRAVATRO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Op = Evaluable<string>.OperationType;

// A Hidden Object level of the shipped mystery, played from the hub; then the star rules.
public class HiddenObjectTests : GameTest
{
	const string MYSTERY = "M01CampScare";

	static HiddenObjectManager Game { get { return Object.FindObjectsOfType<HiddenObjectManager>().FirstOrDefault(); } }

	static Mystery Mystery { get { return MysteryManager.Instance.CurrentMystery; } }

	// From the hub through the mystery's map to its Hidden Object level, until the tray is shown and
	// the timer runs. The player has been through the tutorials (see TutorialTests).
	void PlayTheLevel()
	{
		ToTheMap();
		Tap("M01CampScareLocationSelector/Map/Content/Node0/LevelNode(Clone)");
		Assert.True(Until(() => IsOpen(WindowID.ID.PreLocationPopup), 5f), Launcher.Show());
		Tap("PreLocationPopup/PlayButton");
		Assert.True(Until(() => Game != null && Game.GameStarted && Game.Timer.IsRunning && UnityEngine.EventSystems.EventSystem.current != null, 15f), Launcher.Show());
	}

	// The names on the tray's cards, as the player reads them.
	static List<string> Tray()
	{
		return Launcher.Find("HiddenObjectHUDWindow/Tray").GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToList();
	}

	// The scene's objects whose card is on the tray.
	static List<HiddenObject> Listed()
	{
		return Object.FindObjectsOfType<HiddenObject>().Where(o => o.TrayItem != null && o.TrayItem.m_IsInTray && !o.IsFound).ToList();
	}

	// Taps a listed object (a clue's popup is accepted); its card leaves the tray, and the found
	// object's flight to the tray ends before the player looks for the next.
	static void Find(HiddenObject i_Object)
	{
		string _name = LocalizationManager.Instance.GetString("id_" + i_Object.name);
		Tap("Hidden Objects Container/" + i_Object.name);
		if (i_Object.IsClue)
		{
			Assert.True(Until(() => IsOpen(WindowID.ID.ShowLootPopup), 3f));
			Tap("ShowLootPopup/AcceptButton");
		}
		Assert.True(Until(() => !Tray().Contains(_name) && !Game.IsAnyItemMoving(), 3f), _name);
	}

	#region Jobs

	[Fact]
	public void FindingEveryListedObjectWinsTheLevelWithItsStarsAndSnacks()
	{
		PlayTheLevel();
		List<string> _tray = Tray();
		Assert.Equal(5, _tray.Count);
		Assert.True(Listed().All(o => _tray.Contains(LocalizationManager.Instance.GetString("id_" + o.name))));
		int _snacks = ProgressionManager.Instance.SelbevelSnacks;

		// A snack that shows counts once, however often it is tapped.
		while (!Object.FindObjectsOfType<SelbevelSnackHiddenObject>().Any())
			Find(Listed()[0]);
		int _before = Game.SelbevelSnacksFound;
		SelbevelSnackHiddenObject _snack = Object.FindObjectsOfType<SelbevelSnackHiddenObject>().First();
		Host.Tap(_snack.gameObject);
		Host.Tap(_snack.gameObject);
		Assert.Equal(_before + 1, Game.SelbevelSnacksFound);

		while (Listed().Count > 0)
			Find(Listed()[0]);
		Assert.True(Game.AllHiddenObjectsFound());
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 10f), Launcher.Show());

		// Every star of the level is earned and shown; the level's snacks go to the player's total.
		Assert.Equal(new[] { 1, 1, 1 }, Mystery.CurrentLocation.m_Stars.Take(3));
		for (int i = 0; i < 3; ++i)
			Assert.True(Host.Find("Windows/ResultPopup/Stars/Star" + i + "/Earned").activeSelf);
		Assert.Equal(LocalizationManager.Instance.GetString(LocID.id_LevelCompleted), Launcher.Find("ResultPopup/Title").GetComponent<TMPro.TMP_Text>().text);
		int _found = Game.SelbevelSnacksFound;
		Assert.True(_found > 0);
		Assert.True(Until(() => ProgressionManager.Instance.SelbevelSnacks == _snacks + _found, 3f));
		Assert.Equal("+" + _found, Launcher.Find("ResultPopup/SnackPanel/Reward/RewardLabel").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal((_snacks + _found).ToString(), Launcher.Find("ResultPopup/SnackPanel/Snacks").GetComponent<TMPro.TMP_Text>().text);

		// Back on the map, which unlocks the next location.
		Tap("ResultPopup/NextButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.M01CampScareLocationSelector) && !Mystery.Locations[1].m_Locked, 10f), Launcher.Show());
		Assert.True(Mystery.Locations[0].m_Completed);

		// The player leaves the game (it saves) and comes back: the level's progress is kept.
		int _total = ProgressionManager.Instance.SelbevelSnacks;
		Host.Pause(true);
		Launcher.Start(Data);
		Assert.True(Until(() => MysteryManager.Exists() && MysteryManager.Instance.IsInitialized() && SceneManager.GetActiveScene().name == "Navigation", 10f));
		MysteryManager.Instance.SelectMystery(MYSTERY);
		Assert.True(Mystery.Locations[0].m_Completed);
		Assert.True(Enumerable.Range(0, 3).All(Mystery.Locations[0].IsStarUnlocked));
		Assert.False(Mystery.Locations[1].m_Locked);
		Assert.Equal(_total, ProgressionManager.Instance.SelbevelSnacks);
	}

	[Fact]
	public void ATapOnAnObjectNotOnTheTrayCostsThePenaltySeconds()
	{
		PlayTheLevel();
		List<string> _tray = Tray();
		HiddenObject _other = Object.FindObjectsOfType<HiddenObject>().First(o => o.TrayItem == null || !o.TrayItem.m_IsInTray);
		float _penalty = ((HiddenObjectsMinigameData)Mystery.CurrentMinigameData).PenaltyPerTapInSeconds;
		float _left = Game.Timer.TimeRemaining;

		Tap(Launcher.Path(_other.transform));
		// The tap's frame passes too.
		Assert.InRange(Game.Timer.TimeRemaining, _left - _penalty - Launcher.FRAME - 0.01f, _left - _penalty - Launcher.FRAME + 0.01f);
		Assert.Equal("-" + _penalty + "sec", Launcher.Find("HiddenObjectHUDWindow/Timer/Anchor/TimeLossText").GetComponent<TMPro.TMP_Text>().text);
		Assert.False(_other.IsFound);
		Assert.Equal(_tray, Tray());
	}

	[Fact]
	public void WhenTheTimeRunsOutTheTimeStarIsLostAndTheLevelGoesOn()
	{
		PlayTheLevel();
		int _timeStar = new[] { Mystery.CurrentLocation.Data.m_Star1, Mystery.CurrentLocation.Data.m_Star2, Mystery.CurrentLocation.Data.m_Star3 }
			.ToList().FindIndex(s => s.m_Type == StarType.TimeLimit.ToString());
		Assert.True(Until(() => Game.Timer.TimeRemaining == 0, Game.Timer.TotalNumberOfSeconds + 1));
		Assert.Equal("0:00", Launcher.Find("HiddenObjectHUDWindow/Timer/Anchor/TimeText").GetComponent<TMPro.TMP_Text>().text);
		Assert.True(Game.StarManager.Stars[StarType.TimeLimit][0].Disabled);

		while (Listed().Count > 0)
			Find(Listed()[0]);
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 10f), Launcher.Show());
		for (int i = 0; i < 3; ++i)
		{
			Assert.Equal(i == _timeStar ? 0 : 1, Mystery.CurrentLocation.m_Stars[i]);
			Assert.Equal(i != _timeStar, Host.Find("Windows/ResultPopup/Stars/Star" + i + "/Earned").activeSelf);
		}
	}

	[Fact]
	public void AClueOpensTheLootPopupAndPausesThePlayUntilAccepted()
	{
		PlayTheLevel();
		HiddenObject _clue = Listed().First(o => o.IsClue);
		Tap("Hidden Objects Container/" + _clue.name);
		Assert.True(Until(() => IsOpen(WindowID.ID.ShowLootPopup), 3f));
		Assert.Equal(LocalizationManager.Instance.GetString(LocID.id_NewEvidence), Launcher.Find("ShowLootPopup/Title").GetComponent<TMPro.TMP_Text>().text);
		float _left = Game.Timer.TimeRemaining;
		Until(() => false, 1f);
		Assert.Equal(_left, Game.Timer.TimeRemaining);

		Tap("ShowLootPopup/AcceptButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.ShowLootPopup) == null, 1f));
		Assert.True(Until(() => !Tray().Contains(LocalizationManager.Instance.GetString("id_" + _clue.name)), 1f));
		Assert.True(Until(() => Game.Timer.TimeRemaining < _left, 3f));
		Assert.False(Game.GameEnded);
	}

	#endregion

	#region Rules

	[Fact]
	public void AFoundObjectsCardIsReplacedByOneOfTheObjectsStillHiddenUntilNoneWaits()
	{
		PlayTheLevel();
		HiddenObject[] _toFind = Launcher.Find("Hidden Objects Container").GetComponentsInChildren<HiddenObject>();
		int _waiting = _toFind.Count(o => !o.TrayItem.m_IsInTray);
		Assert.Equal(Game.Loader.NumberOfObjectsToFind - 5, _waiting);
		for (int _found = 1; _found <= Game.Loader.NumberOfObjectsToFind - 1; ++_found)
		{
			List<string> _before = Tray();
			Find(Listed()[0]);
			List<string> _after = Tray();
			// Each card that appears names an object still hidden that was not listed.
			Assert.Equal(System.Math.Min(5, Game.Loader.NumberOfObjectsToFind - _found), _after.Count);
			foreach (string _name in _after.Except(_before))
				Assert.Contains(_toFind, o => !o.IsFound && LocalizationManager.Instance.GetString("id_" + o.name) == _name);
			Assert.Equal(_after.Count, Listed().Count);
		}
	}

	static T Star<T>(Op i_Operation, string i_Argument) where T : StarObjective
	{
		T _star = new GameObject(typeof(T).Name).AddComponent<T>();
		_star.m_Operation = i_Operation;
		_star.Init(0, i_Argument);
		return _star;
	}

	[Fact]
	public void TheTimeStarIsWonWithinItsSecondsAndLostPastThemOrWhenTheTimerEnds()
	{
		TimeLimitStar _late = Star<TimeLimitStar>(Op.LessOrEqual, "60");
		_late.TryComplete("61.5");
		Assert.False(_late.Completed);
		_late.TryComplete("59.5");
		Assert.True(_late.Completed);

		// Disabling takes the inverse comparison: more than the limit loses the star, for good.
		TimeLimitStar _lost = Star<TimeLimitStar>(Op.LessOrEqual, "60");
		_lost.TryDisable("30");
		Assert.False(_lost.Disabled);
		_lost.TryDisable("75");
		_lost.TryComplete("10");
		Assert.True(_lost.Disabled);
		Assert.False(_lost.Completed);

		// The timer's end reports no value: the star is lost whatever its limit.
		TimeLimitStar _ended = Star<TimeLimitStar>(Op.LessOrEqual, "60");
		_ended.TryDisable(string.Empty);
		Assert.True(_ended.Disabled);
	}

	[Fact]
	public void DifficultyAndCostumeStarsMatchTheirArgument()
	{
		CompleteDifficultyStar _hard = Star<CompleteDifficultyStar>(Op.Equal, "HARD");
		_hard.TryComplete("hard");
		_hard.TryComplete("EASY");
		Assert.False(_hard.Completed);
		_hard.TryComplete("HARD");
		Assert.True(_hard.Completed);

		// A costume star matches a part of the costume's name.
		CompleteCostumeStar _hat = Star<CompleteCostumeStar>(Op.Equal, "Hat");
		_hat.TryComplete("Boots");
		Assert.False(_hat.Completed);
		_hat.TryComplete("WizardHat");
		Assert.True(_hat.Completed);
	}

	[Fact]
	public void StarsWithoutArgumentCompleteOnAnyReportAndReportOnce()
	{
		int _completed = 0, _disabled = 0;
		StarObjective _level = Star<StarObjective>(Op.Equal, string.Empty);
		_level.OnCompleted += s => _completed++;
		_level.TryComplete("anything");
		_level.TryComplete(string.Empty);
		Assert.True(_level.Completed);
		Assert.Equal(1, _completed);

		// No hints: a hint used disables it, and a later win leaves it lost.
		StarObjective _noHints = Star<StarObjective>(Op.Equal, string.Empty);
		_noHints.OnDisabled += s => _disabled++;
		_noHints.TryDisable(string.Empty);
		_noHints.TryDisable(string.Empty);
		_noHints.TryComplete(string.Empty);
		Assert.Equal(1, _disabled);
		Assert.False(_noHints.Completed);
	}

	[Fact]
	public void EachComparisonInvertsToItsOppositeAndAnUnknownOneFails()
	{
		StarObjective _star = Star<StarObjective>(Op.Equal, "1");
		Assert.Equal(Op.NotEqual, _star.GetInvertOperation(Op.Equal));
		Assert.Equal(Op.Less, _star.GetInvertOperation(Op.MoreOrEqual));
		Assert.Equal(Op.LessOrEqual, _star.GetInvertOperation(Op.More));
		Assert.Equal(Op.More, _star.GetInvertOperation(Op.LessOrEqual));
		// A kind without its own comparisons passes every defined one.
		foreach (Op _op in System.Enum.GetValues(typeof(Op)))
			Assert.True(_star.Evaluate(_op, "1", "2"));
		Assert.False(_star.Evaluate((Op)0, "1", "1"));

		TimeLimitStar _time = Star<TimeLimitStar>(Op.LessOrEqual, "10");
		Assert.True(_time.Evaluate(Op.LessOrEqual, "10", "10"));
		Assert.False(_time.Evaluate(Op.More, "10", "10"));
		Assert.True(_time.Evaluate(Op.More, "10.5", "10"));
	}

	#endregion
}
