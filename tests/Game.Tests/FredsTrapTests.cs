using System.Linq;
using DRAVATRO;
using TMPro;
using TutorialSystem;
using UnityEngine;
using Xunit;

public class FredsTrapTests : GameTest
{
	const string MYSTERY = "M01CampScare";
	const string HUD = "Windows/FredsTrapHUDWindow/";

	FredsTrapManager m_Game;

	// From the hub, the trap location through the game's own calls (as the level map makes them),
	// until its blueprint is shown. Free hints come once the hint-buying tutorial is done.
	void Play(bool i_FreeHints = false)
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 20f), Launcher.Show());
		if (i_FreeHints)
			TutorialManager.Instance.ForceCompleteTutorial(TutorialType.BuyHint);
		PlayLocation("TRAP");
		Blueprint();
	}

	// The blueprint shows with its countdown while the clock waits, then goes.
	void Blueprint()
	{
		FredsTrapManager _old = m_Game;
		Assert.True(Until(() => (m_Game = Object.FindObjectsOfType<FredsTrapManager>().FirstOrDefault(g => g != _old)) != null
			&& Launcher.Find(HUD + "Plan/Countdown") != null && Launcher.Find(HUD + "Plan/Countdown").activeInHierarchy, 15f), Launcher.Show());
		Assert.Equal("5", Shown(HUD + "Plan/Countdown"));
		Assert.True(Until(() => !Launcher.Find(HUD + "Plan/Countdown").activeInHierarchy, 6f));
		Assert.True(m_Game.GameStarted);
		Assert.InRange(m_Game.Timer.TimeRemaining, 29.8f, 30f);
	}

	string Shown(string i_Path)
	{
		return Launcher.Find(i_Path).GetComponent<TMP_Text>().text;
	}

	// The part on top of the tray, once the tray holds one.
	FredsTrapObject Top()
	{
		Assert.True(Until(() => m_Game.HUD.Tray.GetComponentInChildren<TrayItemContainer>().Item != null, 5f), Launcher.Show());
		return (FredsTrapObject)m_Game.HUD.Tray.GetComponentInChildren<TrayItemContainer>().Item;
	}

	BlueprintObject PlaceOf(FredsTrapObject i_Part, bool i_Right = true)
	{
		return m_Game.GetBlueprintObjectsList().First(b => (b.m_ID == i_Part.m_ID) == i_Right && b.Hidden.activeSelf);
	}

	// The player drags the part from the tray to that point of the scene and lets go.
	void Drop(FredsTrapObject i_Part, Vector3 i_World)
	{
		Vector3 _to = WindowManager.Instance.UICamera.WorldToViewportPoint(i_World);
		Host.Drag(i_Part.gameObject, new Vector2(960, 100), new Vector2(_to.x * Screen.width, _to.y * Screen.height), 5);
		Host.Step(Launcher.FRAME);
	}

	// On the first play the drag tutorial opens; the player reads it and places the axe.
	void Tutorial()
	{
		Assert.True(Until(() => IsOpen(WindowID.ID.TutorialWindow), 5f), Launcher.Show());
		Until(() => false, 0.6f);
		Assert.Equal("Drag each part of the trap onto its place!", Shown("TutorialWindow/TextPanel/Text"));
		Tap("TutorialWindow/NextButton");
		FredsTrapObject _axe = Top();
		Assert.Equal(0, _axe.m_ID);
		Drop(_axe, PlaceOf(_axe).transform.position);
		Assert.True(Until(() => !IsOpen(WindowID.ID.TutorialWindow), 2f));
		Assert.True(Launcher.Find("FredsTrapManager/Axe/Found").activeSelf);
	}

	void PlaceAll()
	{
		while (!m_Game.GameEnded)
		{
			FredsTrapObject _part = Top();
			Drop(_part, PlaceOf(_part).transform.position);
		}
	}

	[Fact]
	public void BuildingTheTrapInTimeWinsItsStarsThenAReplayEarnsTheSnackBox()
	{
		Play();
		Tutorial();

		// A part dropped on another part's place snaps there, costs five seconds, then goes back.
		FredsTrapObject _part = Top();
		BlueprintObject _wrong = PlaceOf(_part, false);
		float _time = m_Game.Timer.TimeRemaining;
		Drop(_part, _wrong.transform.position);
		Assert.Equal(_wrong.transform.position, _part.transform.position);
		Assert.InRange(_time - m_Game.Timer.TimeRemaining, 5f, 5.5f);
		Transform _tray = m_Game.HUD.Tray.GetComponentInChildren<TrayItemContainer>().Anchor;
		Assert.True(Until(() => _part.transform.parent == _tray, 3f));
		Assert.True(_wrong.Hidden.activeSelf);
		// One let go away from every place goes straight back.
		Drop(_part, new Vector3(0, -4, 0));
		Assert.Equal(_tray, _part.transform.parent);

		PlaceAll();
		Assert.True(m_Game.GetBlueprintObjectsList().All(b => b.transform.Find("Found").gameObject.activeSelf));
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 5f), Launcher.Show());
		Assert.Equal("Level completed!", Shown("ResultPopup/Title"));
		for (int i = 0; i < 3; ++i)
			Assert.True(Launcher.Find("ResultPopup/Stars/Star" + i + "/Earned").activeSelf);
		Assert.Equal("Finish in less than 20 seconds", Shown("ResultPopup/Stars/Star1/Info"));
		Assert.True(MysteryManager.Instance.CurrentMystery.CurrentLocation.IsAllStarsUnlocked());

		// With every star won, the replay (no tutorial now) ends on the snack box.
		int _snacks = ProgressionManager.Instance.SelbevelSnacks;
		Tap("ResultPopup/RestartButton");
		Blueprint();
		Assert.True(Until(() => !Launcher.Find(HUD + "Plan").activeSelf, 1f));
		PlaceAll();
		Assert.True(Until(() => IsOpen(WindowID.ID.SelbevelSnackBoxPopup), 5f), Launcher.Show());
		Tap("SelbevelSnackBoxPopup/BoxButton");
		Assert.True(Until(() => Shown("SelbevelSnackBoxPopup/Total") == ProgressionManager.Instance.SelbevelSnacks.ToString(), 3f));
		Assert.Contains(ProgressionManager.Instance.SelbevelSnacks - _snacks, new[] { 25, 30, 35 });
	}

	[Fact]
	public void WhenTimeRunsOutBeforeTheTrapIsBuiltTheLevelIsLost()
	{
		Play();
		Tutorial();
		Assert.True(Until(() => Launcher.Find(HUD + "TimeOut").activeSelf, 31f));
		Assert.True(m_Game.GameEnded);
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 3f), Launcher.Show());
		Assert.Equal("Level failed", Shown("ResultPopup/Title"));
		Assert.False(MysteryManager.Instance.CurrentMystery.CurrentLocation.IsStarUnlocked(0));
		Assert.False(Launcher.Find("FredsTrapManager/Rope/Found").activeSelf);
	}

	// A hint shows the blueprint again, with the clock held, and costs the no-hints star.
	[Fact]
	public void AHintShowsTheBlueprintAgainAndCostsTheNoHintsStar()
	{
		Play(true);
		Tutorial();
		Assert.Equal("3", Shown(HUD + "HintButton/HintAmount/Count"));
		Tap(HUD + "HintButton");
		Assert.Equal("2", Shown(HUD + "HintButton/HintAmount/Count"));
		Assert.True(Until(() => Launcher.Find(HUD + "Plan/Countdown").activeInHierarchy, 1f));
		float _time = m_Game.Timer.TimeRemaining;
		Assert.True(Until(() => !Launcher.Find(HUD + "Plan").activeSelf, 6f));
		Assert.InRange(_time - m_Game.Timer.TimeRemaining, 0f, 0.2f);
		PlaceAll();
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 5f), Launcher.Show());
		Assert.Equal("Level completed!", Shown("ResultPopup/Title"));
		Assert.True(Launcher.Find("ResultPopup/Stars/Star1/Earned").activeSelf);
		Assert.False(Launcher.Find("Windows/ResultPopup/Stars/Star2/Earned").activeSelf);
	}

	// A place's pull on a part (the best pull takes the part): full on the place, falling off in a
	// straight line to none at the snap distance; a built place pulls no more.
	[Fact]
	public void APlacePullsAPartLessTheFartherItIsAndNotOnceBuilt()
	{
		string _bundle = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Assets", "ServerData", "123456", "android", MYSTERY.ToLower());
		GameObject _axe = AssetBundle.LoadFromFileAsync(_bundle).assetBundle.LoadAsset<GameObject>("Assets/Prefabs/FredsTrap/Levels/M01FredsTrap/Axe.prefab");
		Place _place = Object.Instantiate(_axe).GetComponent<Place>();
		_place.Init(0, 0.5f, null);
		FredsTrapObject _part = new GameObject("Part").AddComponent<FredsTrapObject>();
		float[] _pulls = new[] { 0f, 0.25f, 0.5f, 1f }.Select(d =>
		{
			_part.transform.position = _place.transform.position + new Vector3(0.6f * d, 0.8f * d, 5f);
			return _place.Match(_part);
		}).ToArray();
		Assert.Equal(new[] { 1f, 0.5f, 0f, 0f }, _pulls.Select(w => (float)System.Math.Round(w, 3)));
		_part.transform.position = _place.transform.position;
		_place.Complete();
		Assert.Equal(0f, _place.Match(_part));
		Assert.True(_place.transform.Find("Found").gameObject.activeSelf);
	}
}
