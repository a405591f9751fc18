using System.IO;
using System.Linq;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Snack Time, location 4 of M01CampScare.
public class SnackTimeTests : GameTest
{
	const int LOCATION = 4;

	// The start to the hub, then the mystery's bundle and data, as the mystery selector loads them.
	void Hub()
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		OpenMystery();
	}

	SnackTimeManager Play()
	{
		Hub();
		return Launch();
	}

	// Into the level through the game's own calls (as the level map does), until play runs.
	SnackTimeManager Launch()
	{
		Mystery().Locations[LOCATION].m_Locked = false;
		Mystery().ContinueAtIndex(LOCATION);
		SnackTimeManager _manager = null;
		Assert.True(Until(() => (_manager = Object.FindObjectsOfType<SnackTimeManager>().FirstOrDefault()) != null
			&& _manager.GameStarted && WindowManager.Instance.GetWindow(WindowID.ID.CountdownWindow) == null, 20f), Launcher.Show());
		return _manager;
	}

	static Mystery Mystery() { return MysteryManager.Instance.CurrentMystery; }

	static string Text(string i_Path) { return Launcher.Find(i_Path).GetComponent<TMP_Text>().text; }

	static Snack OnBelt(bool i_Bad, Snack i_Except = null, float i_PastX = -100f)
	{
		return Object.FindObjectsOfType<Snack>().FirstOrDefault(s => s.m_BadItem == i_Bad && s.transform.parent != null && !s.IsBoxed
			&& s != i_Except && s.transform.position.x > i_PastX);
	}

	// Swipes each bad snack riding a belt off the screen, as a player does.
	static void SwipeBadSnacks(Snack i_Except = null)
	{
		foreach (Snack _bad in Object.FindObjectsOfType<Snack>().Where(s => s.m_BadItem && s.transform.parent != null && s != i_Except).ToList())
			Host.Drag(_bad.gameObject, new Vector2(960, 540), new Vector2(1900, 1060), 2);
	}

	// Lets the belt carry the snack to its character; what eating it did to the count.
	static int Eat(SnackTimeManager i_Manager, Snack i_Snack)
	{
		Snack.SnackEaten _game = i_Snack.OnSnackEaten;
		int? _change = null;
		i_Snack.OnSnackEaten = s => { int _before = i_Manager.SnacksEaten; _game(s); _change = i_Manager.SnacksEaten - _before; };
		Assert.True(Until(() => { SwipeBadSnacks(i_Snack); return _change != null; }, 15f));
		i_Snack.OnSnackEaten = _game;
		return _change.Value;
	}

	static void BackToTheMap()
	{
		Tap("ResultPopup/NextButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.M01CampScareLocationSelector), 10f), Launcher.Show());
		Assert.Equal("Navigation", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ARoundFeedsTheGoodSnacksAndIsWonWithItsStarsWhenTimeRunsOut()
	{
		SnackTimeManager _manager = Play();
		int _snacks = ProgressionManager.Instance.SelbevelSnacks;
		Assert.Equal("00", Text("SnackTimeHUDWindow/Score/ScoreText"));
		Assert.Equal("0:30", Text("SnackTimeHUDWindow/Timer/Anchor/TimeText"));
		// The bad snacks are swiped away; the good ones ride the belts to the characters, who eat them.
		Assert.True(Until(() => { SwipeBadSnacks(); return Text("SnackTimeHUDWindow/Score/ScoreText") == "01"; }, 10f));
		int _eaten = 0;
		Assert.True(Until(() => { SwipeBadSnacks(); _eaten = System.Math.Max(_eaten, _manager.SnacksEaten); return IsOpen(WindowID.ID.ResultPopup); }, 40f));
		Assert.True(_eaten >= 20, "eaten " + _eaten);
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.SnackTimeHUDWindow));
		Assert.Equal("Level completed!", Text("ResultPopup/Title"));
		Assert.Equal("Eat 20 good snacks", Text("ResultPopup/Stars/Star1/Info"));
		for (int i = 0; i < 3; ++i)
		{
			Assert.True(Mystery().CurrentLocation.IsStarUnlocked(i), "star " + i);
			Assert.True(Launcher.Find("ResultPopup/Stars/Star" + i + "/Earned").activeInHierarchy);
		}
		// Snack Time finds no Selbevel snacks: the result shows the player's count unchanged.
		Until(() => false, 1f);
		Assert.Equal(_snacks.ToString(), Text("ResultPopup/SnackPanel/Snacks"));
		Assert.True(Mystery().CurrentLocation.m_Completed);
		Assert.True(File.Exists(Path.Combine(Data, "savegame", "MysteryManager.svg")));
		BackToTheMap();
	}

	[Fact]
	public void AReplayWithAllThreeStarsEndsOnTheSnackBoxThatAddsSnacks()
	{
		Hub();
		for (int i = 0; i < 3; ++i)
			Mystery().Locations[LOCATION].m_Stars[i] = 1;
		Launch();
		int _snacks = ProgressionManager.Instance.SelbevelSnacks;
		Assert.True(Until(() => { SwipeBadSnacks(); return IsOpen(WindowID.ID.SelbevelSnackBoxPopup); }, 40f));
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.ResultPopup));
		Tap("SelbevelSnackBoxPopup/BoxButton");
		Assert.True(Until(() => Launcher.Find("SelbevelSnackBoxPopup/NextButton").activeInHierarchy, 5f));
		int _added = ProgressionManager.Instance.SelbevelSnacks - _snacks;
		Assert.Contains(_added, new[] { 25, 30, 35 });
		Assert.Equal("+ " + _added, Text("SelbevelSnackBoxPopup/SnacksEarned"));
		Assert.Equal(1, Mystery().CurrentLocation.m_SelbevelSnackMode);
		Tap("SelbevelSnackBoxPopup/NextButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.M01CampScareLocationSelector), 10f), Launcher.Show());
	}

	[Fact]
	public void EatingMoreBadSnacksThanAllowedLosesTheRound()
	{
		Play();
		// The first bad snack to reach the tutorial trigger stops the belts until it is swiped away.
		Assert.True(Until(() => IsOpen(WindowID.ID.TutorialWindow), 10f));
		Assert.Equal("Swipe the bad snacks away!", Text("TutorialWindow/TextPanel/Text"));
		Snack _swiped = Launcher.Find("TutorialWindow/Interactive").GetComponentInChildren<Snack>();
		SwipeBadSnacks();
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow) == null, 3f));
		// The swiped snack left its tray as any swiped snack does: no belt brings it to be eaten.
		Assert.DoesNotContain(Object.FindObjectsOfType<TrayItemContainer>(), c => c.Item == _swiped);
		// Then nothing is swiped: the fourth bad snack eaten (the loader allows three) fails the round.
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 30f));
		Assert.Equal("Level failed", Text("ResultPopup/Title"));
		Assert.NotEqual("0:00", Text("SnackTimeHUDWindow/Timer/Anchor/TimeText"));
		Assert.False(Mystery().CurrentLocation.m_Completed);
		for (int i = 0; i < 3; ++i)
			Assert.False(Mystery().CurrentLocation.IsStarUnlocked(i), "star " + i);
		BackToTheMap();
	}

	[Fact]
	public void AGoodSnackCountsUpWhileABadOrStillBoxedOneCountsDownAndBreaksNoHit()
	{
		SnackTimeManager _manager = Play();
		SnackBox _box = Resources.Load<SnackBox>("SnackTime/SnackBox");
		Snack _snack = null;
		Assert.True(Until(() => (_snack = OnBelt(false)) != null, 10f));
		Assert.Equal(1, Eat(_manager, _snack));
		Assert.Equal("01", Text("SnackTimeHUDWindow/Score/ScoreText"));

		// A boxed snack the player taps open is good again.
		Assert.True(Until(() => { SwipeBadSnacks(); return (_snack = OnBelt(false)) != null; }, 10f));
		_snack.PutIntoBox(_box);
		Host.Step(Launcher.FRAME);
		Tap(Launcher.Path(_snack.Box.transform));
		Assert.True(Until(() => !_snack.IsBoxed && _snack.GetComponentInChildren<SnackBox>() == null, 1f));
		Assert.Equal(1, Eat(_manager, _snack));
		Assert.False(_manager.StarManager.Stars[StarType.NoHit][0].Disabled);

		// Eaten still in its box (boxed past the tutorial trigger), a good snack counts as bad.
		Assert.True(Until(() => { SwipeBadSnacks(); return (_snack = OnBelt(false, null, 2.5f)) != null; }, 10f));
		_snack.PutIntoBox(_box);
		Assert.Equal(-1, Eat(_manager, _snack));
		Assert.True(_manager.StarManager.Stars[StarType.NoHit][0].Disabled);

		// Once the first bad snack is swiped in its tutorial, a bad snack eaten counts down.
		Assert.True(Until(() => IsOpen(WindowID.ID.TutorialWindow) && TutorialSystem.TutorialManager.Instance.IsTutorialPlaying(TutorialSystem.TutorialType.SnackTimeDangerousItem), 15f));
		SwipeBadSnacks();
		Assert.True(Until(() => (_snack = OnBelt(true)) != null, 15f));
		Assert.Equal(-1, Eat(_manager, _snack));
		Assert.Equal(_manager.SnacksEaten.ToString("00"), Text("SnackTimeHUDWindow/Score/ScoreText"));
	}

	[Fact]
	public void TheEatGoodSnacksStarNeedsTheLevelsCountAndNoHitIsLostForGood()
	{
		Hub();
		MinigameDataWrapper _data = Mystery().Locations[LOCATION].Data;
		Assert.Equal(new[] { "CompleteLevel", "EatGoodSnacks", "NoHit" }, new[] { _data.m_Star1.m_Type, _data.m_Star2.m_Type, _data.m_Star3.m_Type });

		// As the round's end reports them: the count of snacks eaten, nothing for NoHit.
		foreach (var _case in new[] { ("19", false), ("-3", false), ("20", true), ("33", true) })
		{
			StarObjective _star = Object.Instantiate(StarsData.Instance.GetStarByType(StarType.EatGoodSnacks));
			_star.Init(1, _data.m_Star2.m_Argument);
			_star.TryComplete(_case.Item1);
			Assert.True(_star.Completed == _case.Item2, _case.Item1);
		}
		StarObjective _noHit = Object.Instantiate(StarsData.Instance.GetStarByType(StarType.NoHit));
		_noHit.Init(2, _data.m_Star3.m_Argument);
		_noHit.TryDisable(string.Empty);
		_noHit.TryComplete(string.Empty);
		Assert.False(_noHit.Completed);
	}
}
