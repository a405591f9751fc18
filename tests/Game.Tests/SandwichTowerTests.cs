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

	[Fact]
	public void Explore()
	{
		Play();
		System.Console.WriteLine(Launcher.Show());
		for (int i = 0; i < 20; ++i)
		{
			Until(() => false, 0.5f);
			System.Console.WriteLine(Time.time + " stacked " + m_Game.NumberOfStackedIngredients + " " + string.Join(" ", Object.FindObjectsOfType<Ingredient>().Select(g => g.name + "@" + g.transform.position)));
		}
	}
}
