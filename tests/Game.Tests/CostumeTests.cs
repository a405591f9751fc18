using System.Linq;
using CostumeSystem;
using DRAVATRO;
using UnityEngine;
using Xunit;

// Costumes bought, worn and their bonuses, from the hub's Costumes button; then the rules.
public class CostumeTests : GameTest
{
	// A player who has been through the tutorials (see TutorialTests) and has these snacks, back at
	// the hub after leaving the app, opens the costume window.
	void OpenCostumes(int i_Snacks)
	{
		Start();
		Assert.True(ToHub(), Launcher.Show());
		TutorialSystem.TutorialManager.Instance.SkipTutorials();
		ProgressionManager.Instance.SelbevelSnacks = i_Snacks;
		Restart();
		OpenWindow();
	}

	static void OpenWindow()
	{
		Tap("MysteryVanWindow/CostumesButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.CostumeWindow), 5f), Launcher.Show());
	}

	static void Buy(string i_Costume)
	{
		Tap(Panel(i_Costume).CostPanelObject);
		Assert.True(Until(() => IsOpen(WindowID.ID.BuyCostumePopup), 2f));
		Tap("BuyCostumePopup/BuyButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.BuyCostumePopup) == null, 2f));
	}

	static CostumePanel Panel(string i_Costume)
	{
		return Object.FindObjectsOfType<CostumePanel>().First(p => p.Costume.Data.m_CostumeName == i_Costume);
	}

	static void Tap(GameObject i_Object)
	{
		Host.Tap(i_Object);
		Host.Step(Launcher.FRAME);
	}

	static string Text(string i_Path)
	{
		return Launcher.Find(i_Path).GetComponent<TMPro.TMP_Text>().text;
	}

	// The player leaves the app and comes back to the hub.
	void Restart()
	{
		Host.Focus(false);
		Host.Pause(true);
		Launcher.Start(Data);
		Assert.True(ToHub(), Launcher.Show());
	}

	// A new player sent to the costumes by the level map's tutorial, with the 37 snacks of the first
	// level and its snack box: the window's tutorial leads to buying the 10-snack duck and wearing it.
	[Fact]
	public void TheCostumeTutorialBuysTheDuckAndATooDearPriceCanBeTappedAgain()
	{
		Start();
		Assert.True(ToHub(), Launcher.Show());
		TutorialSystem.TutorialManager.Instance.ForceCompleteTutorial(TutorialSystem.TutorialType.ToCostume);
		ProgressionManager.Instance.SelbevelSnacks = 37;
		Restart();
		OpenWindow();
		Assert.True(Until(() => Launcher.Find("TutorialWindow/NextButton") != null, 2f), Launcher.Show());
		Tap("TutorialWindow/NextButton");
		Tap(Panel("InflatableDuck").CostPanelObject);
		Assert.True(Until(() => IsOpen(WindowID.ID.BuyCostumePopup), 2f), Launcher.Show());
		Assert.Equal("10", Text("BuyCostumePopup/Cost"));
		Assert.Equal("37", Text("BuyCostumePopup/SnackPanel/Snacks"));
		Tap("BuyCostumePopup/BuyButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.BuyCostumePopup) == null, 2f));
		Assert.Equal("27", Text("CostumeWindow/SnackPanel/Snacks"));
		Assert.False(Panel("InflatableDuck").CostPanelObject.activeSelf);
		Assert.True(Until(() => Launcher.Find("TutorialWindow/NextButton") != null, 3f), Launcher.Show());
		Tap("TutorialWindow/NextButton");
		DragOnto("InflatableDuck", "Shaggy");
		Assert.True(Worn("Shaggy", "InflatableDuck").activeSelf);
		Assert.True(TutorialSystem.TutorialManager.Instance.IsTutorialCompleted(TutorialSystem.TutorialType.EquipCostume));
		// The 30-snack golden costume's tutorial does not follow with 27 snacks: Back leaves the window.
		Until(() => false, 1f);
		Tap("CostumeWindow/BackButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.CostumeWindow) == null, 5f), Launcher.Show());

		// Back in the app: the duck is kept; the 30-snack hat shows its price red and Buy changes
		// nothing; cancelled, its price opens the popup again.
		Restart();
		Assert.Equal(27, ProgressionManager.Instance.SelbevelSnacks);
		Assert.True(CostumeManager.Instance.GetCostume("InflatableDuck").Bought);
		OpenWindow();
		for (int i = 0; i < 2; ++i)
		{
			Tap(Panel("CowboyHat").CostPanelObject);
			Assert.True(Until(() => IsOpen(WindowID.ID.BuyCostumePopup), 2f), Launcher.Show());
			Assert.Equal(Color.red, Launcher.Find("BuyCostumePopup/Cost").GetComponent<TMPro.TMP_Text>().color);
			Tap("BuyCostumePopup/BuyButton");
			Assert.True(IsOpen(WindowID.ID.BuyCostumePopup));
			Tap("BuyCostumePopup/CancelButton");
			Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.BuyCostumePopup) == null, 2f));
		}
		Assert.Equal(27, ProgressionManager.Instance.SelbevelSnacks);
		Assert.False(CostumeManager.Instance.GetCostume("CowboyHat").Bought);
	}

	// Drags the costume's icon from its tile to the middle of the character's box.
	static void DragOnto(string i_Costume, string i_Character)
	{
		Camera _camera = WindowManager.Instance.UICamera;
		Vector3 _at = _camera.WorldToViewportPoint(Launcher.Find("CostumeWindow/Characters/" + i_Character).transform.position);
		Host.Drag(Panel(i_Costume).CostumeObject.m_Input.gameObject, new Vector2(100, 100), new Vector2(_at.x * Screen.width, _at.y * Screen.height), 5);
		Host.Step(Launcher.FRAME);
	}

	static GameObject Worn(string i_Character, string i_Costume)
	{
		return Host.Find("Windows/CostumeWindow/Characters/" + i_Character + "/" + i_Character + "(Clone)/Visual/rootNODE/Fashion/objFashion_" + i_Costume);
	}

	[Fact]
	public void ACostumeDraggedOntoACharacterIsWornUntilTappedOff()
	{
		OpenCostumes(35);
		Buy("InflatableDuck");
		DragOnto("InflatableDuck", "Shaggy");
		Assert.Equal("InflatableDuck", CostumeManager.Instance.GetCharacterCostumes("Shaggy").Single().Data.m_CostumeName);
		Assert.True(Worn("Shaggy", "InflatableDuck").activeSelf);
		Assert.Equal("IcoStatFull", Launcher.Find("CostumeWindow/Characters/HintStats/Stat0").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Assert.Empty(CostumeManager.Instance.GetCharacterCostumes("SelbevelDoo"));

		// Saved: back in the app, Shaggy still wears it; a tap on it takes it off, for good.
		Restart();
		OpenWindow();
		Assert.True(Worn("Shaggy", "InflatableDuck").activeSelf);
		Tap(Worn("Shaggy", "InflatableDuck").transform.GetChild(0).gameObject);
		Assert.False(Worn("Shaggy", "InflatableDuck").activeSelf);
		Assert.Empty(CostumeManager.Instance.GetAllCostumesUsedNames());
		Restart();
		Assert.Empty(CostumeManager.Instance.GetAllCostumesUsedNames());
		Assert.True(CostumeManager.Instance.GetCostume("InflatableDuck").Bought);
	}

	static HiddenObjectManager Level { get { return Object.FindObjectsOfType<HiddenObjectManager>().FirstOrDefault(); } }

	[Fact]
	public void WornCostumesGiveTheirBonusesInALevelAndEarnTheCostumeStar()
	{
		OpenCostumes(90);
		Buy("InflatableDuck");
		Buy("CowboyHat");
		Buy("ChefHat");
		DragOnto("InflatableDuck", "Shaggy");
		DragOnto("CowboyHat", "Fred");
		DragOnto("ChefHat", "Velma");
		Assert.Equal(0, ProgressionManager.Instance.SelbevelSnacks);
		Tap("CostumeWindow/BackButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 5f), Launcher.Show());

		// The Hidden Object level of the first mystery, as the level map starts it; its last star
		// asks for the chef hat.
		Mystery _mystery = OpenMystery();
		_mystery.Locations[0].m_Locked = false;
		_mystery.Locations[0].Data.m_Star3 = new StarInfo { m_Type = StarType.CompleteCostume.ToString(), m_Argument = "ChefHat" };
		_mystery.ContinueAtIndex(0);
		// The level's own hints, before the costume bonus is added.
		Assert.True(Until(() => IsOpen(WindowID.ID.HiddenObjectHUDWindow), 20f), Launcher.Show());
		int _hints = HintManager.Instance.RemainingHints;
		Assert.True(Until(() => Level != null && Level.GameStarted && Level.Timer.IsRunning, 20f), Launcher.Show());

		// Two timer units of the hat (5 s each) and the duck's hint.
		Assert.True(Level.Timer.TimeRemaining > Level.Timer.TotalNumberOfSeconds + 9);
		Assert.Equal((_hints + 1).ToString(), Text("HiddenObjectHUDWindow/HintButton/HintAmount/Count"));

		// Every listed object found: the level's snacks come doubled by the chef hat, and its star.
		FindEveryListedObject();
		int _found = Level.SelbevelSnacksFound;
		Assert.True(Until(() => ProgressionManager.Instance.SelbevelSnacks == 2 * _found, 5f));
		Assert.Equal("+" + 2 * _found, Text("ResultPopup/SnackPanel/Reward/RewardLabel"));
		Assert.Equal(1, _mystery.CurrentLocation.m_Stars[2]);
		Assert.True(Host.Find("Windows/ResultPopup/Stars/Star2/Earned").activeSelf);

		// From the result, the costumes, and back to the level map.
		Tap("ResultPopup/CostumesButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.CostumeWindow), 10f), Launcher.Show());
		Assert.Equal((2 * _found).ToString(), Text("CostumeWindow/SnackPanel/Snacks"));
		Tap("CostumeWindow/BackButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.M01CampScareLocationSelector), 10f), Launcher.Show());
		Tap("M01CampScareLocationSelector/CostumeButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.CostumeWindow), 10f), Launcher.Show());
	}

	#region Rules

	// The game started (no hub needed) with the gang on stage, as the costume window puts them.
	void StartWithTheGang()
	{
		Start(false);
		foreach (string _name in new[] { "SelbevelDoo", "Shaggy", "Velma", "Fred", "Daphne" })
			Object.Instantiate(CutsceneSystem.CutsceneManager.Instance.Resources.GetCharacter(_name));
	}

	static CostumeData Wear(string i_Character, string i_Costume)
	{
		Costume _costume = CostumeManager.Instance.GetCostume(i_Costume);
		return CostumeManager.Instance.Equip(i_Character, _costume.Data.GetType(i_Character), _costume);
	}

	static float Bonus(CostumeBonusType i_Type, CostumeManager.BonusOperation i_Operation)
	{
		return CostumeManager.Instance.GetBonusValue(i_Type, i_Operation);
	}

	[Fact]
	public void EachWornBonusAddsItsValueOrHalfItToTheMultiplierAndNothingInTheDemo()
	{
		StartWithTheGang();
		Assert.Equal(0f, Bonus(CostumeBonusType.MoreHints, CostumeManager.BonusOperation.Additive));
		Assert.Equal(1f, Bonus(CostumeBonusType.IncreaseSelbevelSnacksReward, CostumeManager.BonusOperation.Multiplicative));
		Wear("Shaggy", "InflatableDuck");
		Wear("Fred", "RaptorCollar");
		Wear("Velma", "CowboyHat");
		Wear("Daphne", "ChefHat");

		Assert.Equal(3f, Bonus(CostumeBonusType.MoreHints, CostumeManager.BonusOperation.Additive));
		Assert.Equal(2.5f, Bonus(CostumeBonusType.MoreHints, CostumeManager.BonusOperation.Multiplicative));
		Assert.Equal(2f, Bonus(CostumeBonusType.IncreaseTimer, CostumeManager.BonusOperation.Additive));
		Assert.Equal(2f, Bonus(CostumeBonusType.IncreaseSelbevelSnacksReward, CostumeManager.BonusOperation.Multiplicative));
		Assert.Equal(0f, Bonus(CostumeBonusType.None, CostumeManager.BonusOperation.Additive));

		ApplicationManager.Instance.m_Demo = true;
		Assert.Equal(0f, Bonus(CostumeBonusType.MoreHints, CostumeManager.BonusOperation.Additive));
		Assert.Equal(0f, Bonus(CostumeBonusType.IncreaseSelbevelSnacksReward, CostumeManager.BonusOperation.Multiplicative));
	}

	[Fact]
	public void ACostumeTakesItsCharactersSlotAndPuttingItOnAgainTakesItOff()
	{
		StartWithTheGang();
		Assert.NotNull(Wear("Shaggy", "CowboyHat"));
		Assert.NotNull(Wear("Shaggy", "ChefHat"));
		Assert.Equal(new[] { "ChefHat" }, CostumeManager.Instance.GetAllCostumesUsedNames());
		Assert.Null(Wear("Shaggy", "ChefHat"));
		Assert.Empty(CostumeManager.Instance.GetAllCostumesUsedNames());

		// The inflatable duck is Selbevel's accessory and anyone else's body costume.
		Wear("SelbevelDoo", "InflatableDuck");
		Assert.NotNull(Wear("SelbevelDoo", "CowboyHat"));
		Assert.Equal(2, CostumeManager.Instance.GetCharacterCostumes("SelbevelDoo").Count);
		Assert.Equal(CostumeType.Accessory, CostumeManager.Instance.GetCostume("InflatableDuck").Data.GetType("SelbevelDoo"));
		Assert.Equal(CostumeType.Body, CostumeManager.Instance.GetCostume("InflatableDuck").Data.GetType("Shaggy"));
	}

	[Fact]
	public void APriceIsPaidInItsOwnCurrencyOnlyWhenThePlayerHasEnough()
	{
		StartWithTheGang();
		Costume _duck = CostumeManager.Instance.GetCostume("InflatableDuck"), _collar = CostumeManager.Instance.GetCostume("RaptorCollar");
		ProgressionManager.Instance.SelbevelSnacks = 10;
		ProgressionManager.Instance.BonanzaCoins = 4;
		Assert.True(CostumeManager.Instance.CanBuyCostume(_duck));
		Assert.False(CostumeManager.Instance.CanBuyCostume(CostumeManager.Instance.GetCostume("CowboyHat")));
		Assert.False(CostumeManager.Instance.CanBuyCostume(_collar));
		ProgressionManager.Instance.BonanzaCoins = 5;
		Assert.True(CostumeManager.Instance.CanBuyCostume(_collar));

		_collar.Buy();
		Assert.Equal(0, ProgressionManager.Instance.BonanzaCoins);
		Assert.Equal(10, ProgressionManager.Instance.SelbevelSnacks);
		_duck.Buy();
		Assert.Equal(0, ProgressionManager.Instance.SelbevelSnacks);
		Assert.Equal(new[] { "InflatableDuck", "RaptorCollar" }, CostumeManager.Instance.GetUnlockedCostumes().Select(c => c.m_CostumeName).OrderBy(n => n));
	}

	[Fact]
	public void TheCostumesButtonIsLockedUntilTheTutorialACostumeOrTheFirstMystery()
	{
		Start();
		Assert.True(ToHub());
		Tap("MysteryVanWindow/CostumesButton");
		Assert.False(Until(() => IsOpen(WindowID.ID.CostumeWindow), 2f));
		// The level map's button is locked as the hub's is.
		DownloadFromTheList("Camp Scare", WindowID.ID.M01CampScareLocationSelector);
		Tap("M01CampScareLocationSelector/CostumeButton");
		Assert.False(Until(() => IsOpen(WindowID.ID.CostumeWindow), 2f));
		CostumeButton _button = Launcher.Find("M01CampScareLocationSelector/CostumeButton").GetComponent<CostumeButton>();
		System.Func<bool> _locked = () => { _button.UpdateButton(); return _button.GetComponent<DRAVATRO.UI.EventButton>().disabled; };
		GameObject _reflect = Host.Find("Windows/M01CampScareLocationSelector/CostumeButton/ReflectFX");
		Assert.True(_locked());
		Assert.False(_reflect.activeSelf);

		CostumeManager.Instance.GetCostume("InflatableDuck").Unlock();
		Assert.False(_locked());
		Assert.True(_reflect.activeSelf);
		CostumeManager.Instance.GetCostume("InflatableDuck").SetNotBought();
		Assert.True(_locked());

		// The first mystery solved unlocks it without the shine; the tutorial brings the shine.
		MysteryManager.Instance.OrderedMysteries[0].Solve();
		Assert.False(_locked());
		Assert.False(_reflect.activeSelf);
		TutorialSystem.TutorialManager.Instance.ForceCompleteTutorial(TutorialSystem.TutorialType.ToCostume);
		Assert.False(_locked());
		Assert.True(_reflect.activeSelf);
	}

	#endregion
}
