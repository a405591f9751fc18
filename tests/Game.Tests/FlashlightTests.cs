using System.Linq;
using DRAVATRO;
using UnityEngine;
using Xunit;

// The Flashlight Search level of the shipped mystery (a Hidden Object level in the dark).
public class FlashlightTests : GameTest
{
	static FlashlightSearchManager Game { get { return Object.FindObjectsOfType<FlashlightSearchManager>().FirstOrDefault(); } }

	static FlashlightSearchHUDWindow HUD { get { return (FlashlightSearchHUDWindow)WindowManager.Instance.GetWindow(WindowID.ID.FlashlightSearchHUDWindow); } }

	static Mystery Mystery { get { return MysteryManager.Instance.CurrentMystery; } }

	static Light Beam { get { return Host.Find("Flashlight").GetComponent<Light>(); } }

	// From the hub, as the level map does, into the mystery's Flashlight Search level until it starts.
	void PlayTheLevel()
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		TutorialSystem.TutorialManager.Instance.SkipTutorials();
		OpenMystery();
		Mystery.Locations[1].m_Locked = false;
		Mystery.ContinueAtIndex(1);
		Assert.True(Until(() => Game != null && Game.GameStarted && HUD.FlashlightHandle.gameObject.activeSelf, 15f), Launcher.Show());
	}

	// The player drags the flashlight's handle so that its beam (drawn above the handle) falls on a point.
	static void Aim(Vector3 i_Point)
	{
		Transform _handle = HUD.FlashlightHandle.transform;
		Camera _camera = WindowManager.Instance.UICamera;
		Vector3 _goal = new Vector3(i_Point.x, i_Point.y - (Beam.transform.position.y - _handle.position.y), 0f);
		Vector3 _from = _camera.WorldToViewportPoint(_handle.position), _to = _camera.WorldToViewportPoint(_goal);
		Host.Drag(_handle.gameObject, new Vector2(_from.x * Screen.width, _from.y * Screen.height), new Vector2(_to.x * Screen.width, _to.y * Screen.height), 2);
	}

	static HiddenObject[] Listed()
	{
		return Object.FindObjectsOfType<HiddenObject>().Where(o => o.TrayItem != null && o.TrayItem.m_IsInTray && !o.IsFound).ToArray();
	}

	static void FindAll()
	{
		while (Listed().Length > 0)
		{
			HiddenObject _object = Listed()[0];
			Aim(_object.transform.position);
			Tap(Launcher.Path(_object.transform));
			Assert.True(_object.IsFound, _object.name);
			Assert.True(Until(() => !Game.IsAnyItemMoving(), 3f));
		}
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 10f), Launcher.Show());
	}

	static void AssertStars(params int[] i_Stars)
	{
		Assert.Equal(new[] { StarType.CompleteLevel.ToString(), StarType.NoBattery.ToString(), StarType.NoHints.ToString() },
			new[] { Mystery.CurrentLocation.Data.m_Star1.m_Type, Mystery.CurrentLocation.Data.m_Star2.m_Type, Mystery.CurrentLocation.Data.m_Star3.m_Type });
		Assert.Equal(i_Stars, Mystery.CurrentLocation.m_Stars.Take(3));
		Assert.Equal(LocalizationManager.Instance.GetString(LocID.id_LevelCompleted), Launcher.Find("ResultPopup/Title").GetComponent<TMPro.TMP_Text>().text);
		for (int i = 0; i < 3; ++i)
			Assert.Equal(i_Stars[i] == 1, Host.Find("Windows/ResultPopup/Stars/Star" + i + "/Earned").activeSelf);
	}

	[Fact]
	public void ObjectsAreFoundOnlyInTheDrainingBeamAndAllFoundWinsEveryStar()
	{
		PlayTheLevel();
		// The gauge drains the minigame's battery seconds; the beam shrinks with it.
		float _seconds = ((FlashlightSearchMinigameData)Mystery.CurrentMinigameData).BatteryTimeInSeconds;
		Assert.Equal(_seconds, HUD.BatteryGauge.TotalNumberOfSeconds);
		float _left = HUD.BatteryGauge.TimeRemaining;
		Until(() => false, 1f);
		Assert.InRange(HUD.BatteryGauge.TimeRemaining, _left - 1.05f, _left - 0.95f);
		Assert.Equal(HUD.BatteryGauge.Progress, Launcher.Find("FlashlightSearchHUDWindow/BatteryGauge/Fill").GetComponent<UnityEngine.UI.Image>().fillAmount, 2);
		Assert.Equal(8f * HUD.BatteryGauge.Progress + 2f, Beam.spotAngle, 0.05);

		// A tap on a listed object out of the beam does nothing (no penalty either); in the beam it is found.
		HiddenObject _object = Listed()[0];
		Aim(_object.transform.position + new Vector3(0f, 3f, 0f));
		float _time = Game.Timer.TimeRemaining;
		Tap(Launcher.Path(_object.transform));
		Assert.False(_object.IsFound);
		Assert.False(HUD.IsObjectVisible(_object.gameObject));
		Assert.InRange(Game.Timer.TimeRemaining, _time - 0.1f, _time);

		FindAll();
		Assert.True(Game.GameEnded);
		AssertStars(1, 1, 1);
	}

	[Fact]
	public void AnEmptyBatteryLeavesTheSmallestBeamAndABatteryRefillsItButLosesItsStar()
	{
		PlayTheLevel();
		Assert.True(Until(() => HUD.BatteryGauge.TimeRemaining == 0, HUD.BatteryGauge.TotalNumberOfSeconds + 1));
		Until(() => false, 1f);
		// Nothing ends: the beam keeps its smallest size (reach a quarter of it) and the level goes on.
		Assert.Equal(2f, Beam.spotAngle);
		Assert.False(Game.GameEnded);
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.ResultPopup));
		Assert.Equal("0:00", Launcher.Find("FlashlightSearchHUDWindow/BatteryGauge/TimeText").GetComponent<TMPro.TMP_Text>().text);

		// A battery tapped in the beam flies to the flashlight, then the gauge fills up and drains again.
		Battery _battery = Object.FindObjectsOfType<Battery>().First();
		Aim(_battery.transform.position);
		Tap(Launcher.Path(_battery.transform));
		Assert.True(_battery.IsFound);
		Assert.True(Game.StarManager.Stars[StarType.NoBattery][0].Disabled);
		Assert.True(Until(() => HUD.BatteryGauge.Progress >= 0.99f, 5f));
		Assert.True(Until(() => HUD.BatteryGauge.Progress < 0.98f, 1f));
		Assert.False(_battery.gameObject.activeSelf);

		FindAll();
		AssertStars(1, 0, 1);
	}

	// The level gives its hints as the other hint levels do; the button shows how many are left.
	[Fact]
	public void TheHintButtonShowsTheLevelsThreeHints()
	{
		PlayTheLevel();
		Assert.Equal(3, HintManager.Instance.RemainingHints);
		Assert.Equal("3", Launcher.Find("FlashlightSearchHUDWindow/HintButton/HintAmount/Count").GetComponent<TMPro.TMP_Text>().text);
	}
}
