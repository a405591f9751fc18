using System.Linq;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Sandwich Tower, location 5 of M01CampScare (stars: towers of 1, 3 and 5 ingredients).
public class SandwichTowerTests : GameTest
{
	const int LOCATION = 5;

	SandwichTowerManager m_Game;

	static Mystery Mystery() { return MysteryManager.Instance.CurrentMystery; }

	static string Text(string i_Path) { return Launcher.Find(i_Path).GetComponent<TMP_Text>().text; }

	// From the hub into the level through the game's own calls (as the level map makes them); the
	// first play's tutorial asks for a slide of the plate, then play goes on.
	void Play()
	{
		Start();
		Assert.True(ToHub());
		OpenMystery();
		Mystery().Locations[LOCATION].m_Locked = false;
		Mystery().ContinueAtIndex(LOCATION);
		Started();
		Assert.True(Until(() => IsOpen(WindowID.ID.TutorialWindow), 5f), Launcher.Show());
		Assert.Equal("Slide the plate to catch the ingredients!", Text("TutorialWindow/TextPanel/Text"));
		Slide(0.5f);
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow) == null, 3f));
		Assert.Equal("0:30", Text("SandwichTowerHUDWindow/Timer/Anchor/TimeText"));
	}

	void Started()
	{
		SandwichTowerManager _old = m_Game;
		Assert.True(Until(() => (m_Game = Object.FindObjectsOfType<SandwichTowerManager>().FirstOrDefault(g => g != _old)) != null && m_Game.GameStarted, 15f), Launcher.Show());
		Assert.Equal("SandwichTower", SceneManager.GetActiveScene().name);
	}

	// The player slides the plate sideways by that many world units (SandwichPlatform.OnDrag turns
	// a drag's pixels into world units through the camera).
	static void Slide(float i_Dx)
	{
		float _perPixel = 2f * Camera.main.orthographicSize * Camera.main.aspect / Screen.width;
		int _steps = Mathf.Max(1, Mathf.CeilToInt(Mathf.Abs(i_Dx) / 0.5f));
		Vector2 _from = new Vector2(960, 200);
		Host.Drag(Launcher.Find("SandwichPlatform"), _from, _from + new Vector2(i_Dx / _perPixel, 0), _steps);
	}

	float TopX { get { return m_Game.CurrentTopIngredient.transform.position.x; } }

	// The ingredient falling (or hanging) above the tower, if any.
	Ingredient Falling()
	{
		return Object.FindObjectsOfType<Ingredient>().FirstOrDefault(i => i.transform.position.y > m_Game.CurrentTopIngredient.transform.position.y + 0.2f);
	}

	// The player brings the tower under the falling ingredient (or, for a pot to dodge, 2 units
	// aside); true once the round has ended.
	bool Steer(bool i_CatchPots)
	{
		Ingredient _falling = Falling();
		if (_falling != null)
		{
			float _x = _falling.transform.position.x;
			if (_falling is ObstacleIngredient && !i_CatchPots)
				_x += _x > 0 ? -2f : 2f;
			if (Mathf.Abs(_x - TopX) > 0.1f)
			{
				Slide(_x - TopX);
				Until(() => false, 0.3f);
			}
		}
		return m_Game.GameEnded;
	}

	// Ingredients fall; one caught stacks (the tower grows, the piece stays put on it); a pot caught
	// breaks two pieces off and goes; when the time runs out the round is won with a star for each
	// height reached, the result screen shows; a replay with all stars ends on the snack box.
	[Fact]
	public void CatchingIngredientsBuildsATowerWhoseHeightWinsTheStarsWhenTimeRunsOut()
	{
		Play();
		Ingredient _first = null;
		Assert.True(Until(() => (_first = Falling()) != null, 5f));
		float _y = _first.transform.position.y;
		Assert.True(Until(() => { Steer(true); return m_Game.NumberOfStackedIngredients == 2; }, 5f));
		Assert.Same(_first, m_Game.CurrentTopIngredient);
		Assert.InRange(_first.transform.position.y, -1.8f, _y - 3f);
		_y = _first.transform.position.y;
		Until(() => false, 1f);
		Assert.Equal(_y, _first.transform.position.y);

		ObstacleIngredient _pot = null;
		Assert.True(Until(() => { Steer(true); return (_pot = Falling() as ObstacleIngredient) != null; }, 25f));
		int _before = m_Game.NumberOfStackedIngredients;
		Assert.True(Until(() => IsOpen(WindowID.ID.TutorialWindow), 1f));
		Assert.Equal("Watch out! Keep the pots off the sandwich!", Text("TutorialWindow/TextPanel/Text"));
		Assert.True(Until(() => { Steer(true); return _pot == null; }, 10f));
		Assert.Equal(_before - 2, m_Game.NumberOfStackedIngredients);

		Assert.True(Until(() => Steer(false), 30f));
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.SandwichTowerHUDWindow));
		int _height = m_Game.NumberOfStackedIngredients - 1;
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 10f), Launcher.Show());
		Assert.Equal("Level completed!", Text("ResultPopup/Title"));
		int[] _goals = { 1, 3, 5 };
		for (int i = 0; i < 3; ++i)
		{
			Assert.Equal("Stack " + _goals[i] + " ingredients", Text("ResultPopup/Stars/Star" + i + "/Info"));
			Assert.Equal(_height >= _goals[i], Mystery().CurrentLocation.IsStarUnlocked(i));
			Assert.Equal(_height < _goals[i], Launcher.Find("SandwichTowerManager/Objective" + i + "/Line").activeSelf);
		}
		Assert.True(Mystery().CurrentLocation.IsAllStarsUnlocked(), "height " + _height);

		int _snacks = ProgressionManager.Instance.SelbevelSnacks;
		Tap("ResultPopup/RestartButton");
		Started();
		Assert.True(Until(() => IsOpen(WindowID.ID.SelbevelSnackBoxPopup), 45f), Launcher.Show());
		Tap("SelbevelSnackBoxPopup/BoxButton");
		Assert.True(Until(() => ProgressionManager.Instance.SelbevelSnacks > _snacks, 3f));
		Assert.Contains(ProgressionManager.Instance.SelbevelSnacks - _snacks, new[] { 25, 30, 35 });
	}

	// An ingredient the tower misses falls out of the view onto the catcher below, which destroys it
	// (with its disappear effect there); the tower keeps only its base.
	[Fact]
	public void AMissedIngredientFallsAwayAndIsDestroyed()
	{
		Play();
		Ingredient _missed = null;
		Assert.True(Until(() => (_missed = Falling()) != null, 5f));
		Slide(_missed.transform.position.x - 2f - TopX);
		Vector3 _last = _missed.transform.position;
		Assert.True(Until(() => { if (_missed != null) _last = _missed.transform.position; return _missed == null; }, 8f));
		Assert.True(_last.y < Camera.main.transform.position.y - Camera.main.orthographicSize, "last at " + _last);
		Assert.Equal(1, m_Game.NumberOfStackedIngredients);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "fxDisappear" && t.gameObject.activeInHierarchy
			&& Mathf.Abs(t.position.x - _last.x) < 0.01f && t.position.y < -5f);
	}

	// An objective's line sits at the top of the pieces it asks for (none asked hides it); its
	// star is won from that height up.
	[Fact]
	public void AnObjectiveLineSitsAtItsHeightAndItsStarIsWonFromThatHeightUp()
	{
		GameObject _scene = Resources.Load<GameObject>("Scenes/SandwichTower");
		SandwichTowerObjective _objective = Object.Instantiate(_scene.transform.Find("SandwichTowerManager/Objective0").gameObject).GetComponent<SandwichTowerObjective>();
		_objective.RequiredNumberOfIngredients = 6;
		Assert.Equal(-1.8f + 6 * SandwichTowerManager.INGREDIENT_THICKNESS, _objective.transform.position.y, 4);
		_objective.RequiredNumberOfIngredients = 0;
		Assert.False(_objective.gameObject.activeSelf);

		StarObjective _star = Object.Instantiate(Resources.Load<GameObject>("Stars/CollectSnacks")).GetComponent<StarObjective>();
		_star.Init(0, "6");
		_star.TryComplete("5");
		Assert.False(_star.Completed);
		_star.TryComplete("6");
		Assert.True(_star.Completed);
	}
}
