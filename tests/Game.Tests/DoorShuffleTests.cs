using System.Collections.Generic;
using System.Linq;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DoorShuffleTests : GameTest
{
	const string HUD = "CupsShuffleHUDWindow/BottomPanel/";

	CupsShuffleManager m_Game;
	readonly Queue<CupsShuffleCharacter> m_Asked = new Queue<CupsShuffleCharacter>();

	// From the hub, the level of that kind through the game's own calls (as the level map makes
	// them), until the countdown has run and the first round starts.
	void Play(string i_Type)
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		PlayLocation(i_Type);
		Started();
	}

	// Until the level's scene is loaded and its countdown has run.
	void Started()
	{
		CupsShuffleManager _old = m_Game;
		Assert.True(Until(() => (m_Game = Object.FindObjectsOfType<CupsShuffleManager>().FirstOrDefault(g => g != _old)) != null && m_Game.GameStarted, 15f), Launcher.Show());
		m_Game.OnNextCharacterChosen += c => m_Asked.Enqueue(c);
	}

	string Shown(string i_Path)
	{
		return Launcher.Find(i_Path).GetComponent<TextMeshProUGUI>().text;
	}

	// The player waits for the card naming the character to find, then taps the door it ran
	// behind (or, when i_Right says no, another door).
	void Answer(bool i_Right)
	{
		Assert.True(Until(() => m_Asked.Count > 0, 30f), Launcher.Show());
		CupsShuffleCharacter _character = m_Asked.Dequeue();
		Assert.Equal(LocalizationManager.Instance.GetString("id_Character_" + _character.name) + " ?", Shown(HUD + "CharacterCard/FaceText"));
		Until(() => false, 0.6f);
		// The first search opens the door tutorial on its tip: the player reads it and taps next.
		GameObject _next = Launcher.Find("TutorialWindow/NextButton");
		if (_next != null && _next.activeInHierarchy)
			Tap("TutorialWindow/NextButton");
		CupsShuffleDoor _door = i_Right ? _character.CurrentDoor : m_Game.Doors.First(d => !d.Characters.Contains(_character));
		Tap(Launcher.Path(_door.transform));
	}

	// Plays the level from the countdown on, finding every character asked for.
	void FindAll()
	{
		Assert.Equal("CupsShuffle", SceneManager.GetActiveScene().name);
		int _total = m_Game.TotalNumberOfCharactersToFind;
		for (int i = 0; i < _total; ++i)
			Answer(true);
		Assert.True(Until(() => m_Game.GameEnded, 10f));
		Assert.Equal(_total, m_Game.NumberOfCharactersFound);
	}

	// With all three stars won, playing the level again ends on the snack box, which adds snacks.
	[Fact]
	public void FindingEveryCharacterWinsTheThreeStarsThenAReplayEarnsTheSnackBox()
	{
		Play("DOOR_SHUFFLE");
		FindAll();
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 10f), Launcher.Show());
		Assert.Equal("Level completed!", Shown("ResultPopup/Title"));
		for (int i = 0; i < 3; ++i)
			Assert.True(Launcher.Find("ResultPopup/Stars/Star" + i + "/Earned").activeSelf);
		Assert.Equal("Find 4 characters", Shown("ResultPopup/Stars/Star1/Info"));
		Assert.True(MysteryManager.Instance.CurrentMystery.CurrentLocation.IsAllStarsUnlocked());

		int _snacks = ProgressionManager.Instance.SelbevelSnacks;
		Tap("ResultPopup/RestartButton");
		Started();
		FindAll();
		Assert.True(Until(() => IsOpen(WindowID.ID.SelbevelSnackBoxPopup), 5f), Launcher.Show());
		Assert.False(IsOpen(WindowID.ID.ResultPopup));
		Assert.Contains(ProgressionManager.Instance.SelbevelSnacks - _snacks, new[] { 25, 30, 35 });
		Tap("SelbevelSnackBoxPopup/BoxButton");
		Assert.True(Until(() => Shown("SelbevelSnackBoxPopup/Total") == ProgressionManager.Instance.SelbevelSnacks.ToString(), 2f));
	}

	[Fact]
	public void EachWrongDoorCostsALifeAndWithNoneLeftTheGameIsLost()
	{
		Play("DOOR_SHUFFLE");
		for (int i = 3; i > 0; --i)
		{
			Answer(false);
			Assert.True(Until(() => m_Game.CurrentLife == i - 1, 5f));
		}
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 10f), Launcher.Show());
		Assert.Equal("Level failed", Shown("ResultPopup/Title"));
		Assert.Equal(0, m_Game.NumberOfCharactersFound);
		Assert.False(MysteryManager.Instance.CurrentMystery.CurrentLocation.IsStarUnlocked(0));
	}

	[Fact]
	public void TheBatmanDoorShufflePlaysItsOwnSceneWithItsOwnData()
	{
		Play("BATMAN_DOOR_SHUFFLE");
		Assert.Equal("CupsShuffleBatman", SceneManager.GetActiveScene().name);
		Assert.Equal(8f, m_Game.RoundDuration);
		Assert.Equal(new[] { "Batman", "SelbevelDoo", "Shaggy" }, m_Game.RoundCharacters.Select(c => c.name));
		Answer(true);
		Assert.True(Until(() => m_Game.NumberOfCharactersFound == 1, 5f));
	}

	// Within a round the runners speed up and the runs come closer together; the next round
	// brings its own characters.
	[Fact]
	public void SpeedAndEventTimesFollowTheRoundProgressThenTheNextRoundHasItsCharacters()
	{
		Play("DOOR_SHUFFLE");
		Assert.Equal(0, m_Game.CurrentRoundIndex);
		Assert.Equal(6f, m_Game.CurrentCharacterSpeed, 1);
		Assert.InRange(m_Game.CurrentEventSpawnTime, 1.6f, 2.0f);
		Assert.True(Until(() => m_Game.Progress >= 1f, 12f));
		Assert.Equal(12f, m_Game.CurrentCharacterSpeed, 1);
		Assert.InRange(m_Game.CurrentEventSpawnTime, 0.4f, 0.8f);
		Assert.All(m_Game.RoundCharacters, c => Assert.True(c.HasRan));
		Answer(true);
		Assert.True(Until(() => m_Game.CurrentRoundIndex == 1, 5f));
		Assert.Equal(new[] { "Fred", "Daphne", "Velma", "Shaggy" }, m_Game.RoundCharacters.Select(c => c.name));
	}

	// The find-X star compares the number found with its goal: below it the star stays to win,
	// reaching it completes the star; a result below the goal disables it.
	[Fact]
	public void TheRoundStarCompletesFromItsGoalUpAndIsDisabledBelowIt()
	{
		CupsShuffleRoundStar _star = new GameObject("Star").AddComponent<CupsShuffleRoundStar>();
		_star.m_Operation = StarObjective.OperationType.MoreOrEqual;
		_star.Init(0, "4");
		_star.TryComplete("3");
		Assert.False(_star.Completed);
		_star.TryComplete("4");
		Assert.True(_star.Completed);

		CupsShuffleRoundStar _other = new GameObject("Star").AddComponent<CupsShuffleRoundStar>();
		_other.m_Operation = StarObjective.OperationType.MoreOrEqual;
		_other.Init(1, "4");
		_other.TryDisable("5");
		Assert.False(_other.Disabled);
		_other.TryDisable("3");
		Assert.True(_other.Disabled);
		_other.TryComplete("6");
		Assert.False(_other.Completed);
	}
}
