using System.Linq;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Issue 14: Sandwich Tower, location 5 of M01CampScare.
public class SandwichTowerTests : GameTest
{
	const int LOCATION = 5;

	SandwichTowerManager m_Game;

	static Mystery Mystery() { return MysteryManager.Instance.CurrentMystery; }

	// From the hub into the level through the game's own calls (as the level map makes them),
	// until play runs.
	void Play()
	{
		Start();
		Assert.True(ToHub());
		AssetbundleManager.Instance.LoadAssetBundle("m01campscare");
		Assert.True(Until(() => AssetbundleManager.Instance.GetAssetBundle("m01campscare") != null, 10f));
		MysteryManager.Instance.SelectMystery("M01CampScare");
		Mystery().LoadData();
		Mystery().Locations[LOCATION].m_Locked = false;
		Mystery().ContinueAtIndex(LOCATION);
		Started();
	}

	void Started()
	{
		SandwichTowerManager _old = m_Game;
		Assert.True(Until(() => (m_Game = Object.FindObjectsOfType<SandwichTowerManager>().FirstOrDefault(g => g != _old)) != null && m_Game.GameStarted, 15f), Launcher.Show());
		Assert.Equal("SandwichTower", SceneManager.GetActiveScene().name);
	}

	static void Log(string i_Text) { System.IO.File.AppendAllText("/tmp/st-explore.log", i_Text + "\n"); }

	// The player slides the plate sideways by that many world units (a drag's pixels become world
	// units through the camera, as SandwichPlatform.OnDrag does).
	static void Slide(float i_Dx)
	{
		float _perPixel = 2f * Camera.main.orthographicSize * Camera.main.aspect / Screen.width;
		int _steps = Mathf.Max(1, Mathf.CeilToInt(Mathf.Abs(i_Dx) / 0.5f));
		float _pixels = i_Dx / _perPixel + 0.5f * _steps;
		Vector2 _from = new Vector2(960, 200);
		Host.Drag(Launcher.Find("SandwichPlatform"), _from, _from + new Vector2(_pixels, 0), _steps);
	}

	// The ingredient falling (or hanging) above the tower, if any.
	Ingredient Falling()
	{
		return Object.FindObjectsOfType<Ingredient>().FirstOrDefault(i => i.transform.position.y > m_Game.CurrentTopIngredient.transform.position.y + 0.2f);
	}

	[Fact]
	public void Explore()
	{
		System.Console.SetError(new System.IO.StreamWriter("/tmp/st-err.log") { AutoFlush = true });
		Play();
		System.IO.File.AppendAllText("/tmp/st-explore.log", Launcher.Show() + "\n");
		Slide(1f);
		Log("after slide " + Launcher.Find("SandwichPlatform").transform.position + Launcher.Show());
		for (int i = 0; i < 80; ++i)
		{
			Ingredient _f = Falling();
			if (_f != null && Mathf.Abs(_f.transform.position.x - m_Game.CurrentTopIngredient.transform.position.x) > 0.1f)
			{
				Log("slide to " + _f.name + " " + _f.transform.position.x);
				Slide(_f.transform.position.x - m_Game.CurrentTopIngredient.transform.position.x);
			}
			Until(() => false, 0.5f);
			if (m_Game.GameEnded) break;
			System.IO.File.AppendAllText("/tmp/st-explore.log", Time.time + " stacked " + m_Game.NumberOfStackedIngredients + " " + string.Join(" ", Object.FindObjectsOfType<Ingredient>().Select(g => g.name + "@" + g.transform.position)) + "\n");
		}
		Log("ended " + m_Game.NumberOfStackedIngredients);
		Log("result " + Until(() => IsOpen(WindowID.ID.ResultPopup), 20f) + Time.time + Launcher.Show());
		Until(() => false, 3f);
		Log(Launcher.Show());
		Tap("ResultPopup/RestartButton");
		Started();
		Log("restarted " + Time.time + Launcher.Show());
		Log("box " + Until(() => IsOpen(WindowID.ID.SelbevelSnackBoxPopup), 50f) + Time.time + Launcher.Show());
	}
}
