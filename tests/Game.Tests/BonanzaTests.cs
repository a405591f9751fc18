using System;
using System.Linq;
using System.Reflection;
using CostumeSystem;
using DRAVATRO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The Costume Bonanza event (hub panel, coins in levels, coin-priced costumes, the short
// mystery's award) and the Talvivo promotion. The event's dates are the launcher's data
// (CostumeBonanzaManager), set here around the device clock's now.
public class BonanzaTests : GameTest
{
	// The game (re)started; the event's window (the launcher's dates, as its manager parsed them
	// in the first frame) set before the hub opens.
	void StartWithEvent(DateTime i_Start, DateTime i_End)
	{
		Start();
		typeof(CostumeBonanzaManager).GetField("m_StartDate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, i_Start);
		typeof(CostumeBonanzaManager).GetField("m_EndDate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, i_End);
		Assert.True(ToHub(), Launcher.Show());
	}

	void During() { StartWithEvent(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(5).AddHours(1)); }

	void After() { StartWithEvent(DateTime.Now.AddDays(-40), DateTime.Now.AddDays(-10)); }

	// The player leaves the app (it saves) and comes back.
	static void Restart(Action i_Start)
	{
		Host.Focus(false);
		Host.Pause(true);
		i_Start();
	}

	static string Text(string i_Path)
	{
		return Launcher.Find(i_Path).GetComponent<TMPro.TMP_Text>().text;
	}

	static HiddenObjectManager Level { get { return Object.FindObjectsOfType<HiddenObjectManager>().FirstOrDefault(); } }

	// The first mystery's Hidden Object level as its map starts it, every listed object found, up
	// to the result.
	static void PlayTheHiddenObjectLevel()
	{
		TutorialSystem.TutorialManager.Instance.SkipTutorials();
		Mystery _mystery = OpenMystery();
		_mystery.Locations[0].m_Locked = false;
		_mystery.ContinueAtIndex(0);
		Assert.True(Until(() => Level != null && Level.GameStarted && Level.Timer.IsRunning, 20f), Launcher.Show());
		FindEveryListedObject();
	}

	static int HiddenCoins { get { return ((HiddenObjectsMinigameData)MysteryManager.Instance.CurrentMystery.CurrentMinigameData).NumberOfHiddenBonanzaCoins; } }

	#region Jobs

	[Fact]
	public void DuringTheEventTheHubCountsItsDaysAndTheLevelsCoinsBuyACoinCostume()
	{
		During();
		Assert.True(Host.Find("Windows/MysteryVanWindow/BonanzaPanel/Lights").activeInHierarchy);
		Assert.True(Until(() => Host.Find("Windows/MysteryVanWindow/BonanzaPanel/Timer").activeInHierarchy, 1f));
		Assert.Equal("5 days left", Text("MysteryVanWindow/BonanzaPanel/Timer/TimerText"));
		Assert.Equal("Costume Bonanza!", Text("MysteryVanWindow/BonanzaPanel/EventText"));

		// Three coins from before; the level hides its data's coins, found with the objects.
		ProgressionManager.Instance.BonanzaCoins = 3;
		PlayTheHiddenObjectLevel();
		Assert.True(HiddenCoins > 0);
		Assert.True(Until(() => ProgressionManager.Instance.BonanzaCoins == 3 + HiddenCoins, 6f), Launcher.Show());
		Assert.Equal(HiddenCoins, Level.BonanzaCoinsFound);
		Assert.Equal("+" + HiddenCoins, Text("ResultPopup/BonanzaPanel/BonanzaReward/BonanzaRewardLabel"));
		Assert.Equal((3 + HiddenCoins).ToString(), Text("ResultPopup/BonanzaPanel/Coins"));

		// Saved: back in the app, the coins buy the coin-priced collar in the costume window.
		int _coins = ProgressionManager.Instance.BonanzaCoins;
		Restart(During);
		Assert.Equal(_coins, ProgressionManager.Instance.BonanzaCoins);
		Tap("MysteryVanWindow/CostumesButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.CostumeWindow), 5f), Launcher.Show());
		Assert.Equal(_coins.ToString(), Text("CostumeWindow/BonanzaPanel/Coins"));
		CostumePanel _collar = Object.FindObjectsOfType<CostumePanel>().Single(p => p.Costume.Data.m_CostumeName == "RaptorCollar");
		Host.Tap(_collar.CostPanelObject);
		Assert.True(Until(() => IsOpen(WindowID.ID.BuyCostumePopup), 2f));
		Tap("BuyCostumePopup/BuyButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.BuyCostumePopup) == null, 2f));
		Assert.True(CostumeManager.Instance.GetCostume("RaptorCollar").Bought);
		Assert.Equal(_coins - 5, ProgressionManager.Instance.BonanzaCoins);
		Assert.Equal((_coins - 5).ToString(), Text("CostumeWindow/BonanzaPanel/Coins"));
	}

	[Fact]
	public void OutsideTheEventTheHubHasNoBonanzaPanelAndTheLevelNoCoins()
	{
		After();
		Until(() => false, 0.5f);
		Assert.False(Host.Find("Windows/MysteryVanWindow/BonanzaPanel/Timer").activeInHierarchy);
		Assert.False(Host.Find("Windows/MysteryVanWindow/BonanzaPanel/Lights").activeInHierarchy);
		Assert.Equal("The Costume Bonanza is over.", Text("MysteryVanWindow/BonanzaPanel/EventText"));

		PlayTheHiddenObjectLevel();
		Assert.True(Until(() => Level.SelbevelSnacksFound > 0 && !Object.FindObjectsOfType<SelbevelSnackHiddenObject>().Any(), 6f));
		Assert.Equal(0, Level.BonanzaCoinsFound);
		Assert.Equal(0, ProgressionManager.Instance.BonanzaCoins);
		Assert.False(Host.Find("Windows/ResultPopup/BonanzaPanel/BonanzaReward").activeSelf);
	}

	[Fact]
	public void SolvingTheShortMysteryDuringTheEventAwardsItsCoins()
	{
		During();
		TutorialSystem.TutorialManager.Instance.SkipTutorials();
		// Camp Scare solved (its popup seen); the short mystery's first two locations won, its last opened by them.
		MysteryManager.Instance.OrderedMysteries[0].Solve();
		MysteryManager.Instance.UnlockAllMysteries();
		ProgressionManager.Instance.MysteriesUnlockedPopup = true;
		Mystery _short = MysteryManager.Instance.OrderedMysteries[MysteryManager.Instance.TalvivoIndex];
		for (int i = 0; i < 2; ++i)
		{
			_short.Locations[i].m_ToUnlock = false;
			_short.Locations[i].m_Locked = false;
			_short.Locations[i].m_Completed = true;
		}
		_short.Locations[2].m_ToUnlock = true;
		DownloadFromTheList("The Transforming Van", WindowID.ID.TalvivoLocationSelector);

		// Its last location, a Hidden Object level with coins.
		Tap("TalvivoLocationSelector/Map/Content/Node2/LevelNode(Clone)");
		Assert.True(Until(() => IsOpen(WindowID.ID.PreLocationPopup), 2f), Launcher.Show());
		Tap("PreLocationPopup/PlayButton");
		Assert.True(Until(() => Level != null && Level.GameStarted && Level.Timer.IsRunning, 20f), Launcher.Show());
		FindEveryListedObject();
		Assert.True(Until(() => ProgressionManager.Instance.BonanzaCoins == HiddenCoins, 6f), Launcher.Show());
		int _coins = ProgressionManager.Instance.BonanzaCoins;
		int _snacks = ProgressionManager.Instance.SelbevelSnacks;

		// Back on its map, the stars stamped, it leaves for the list by itself, whose solved sequence awards.
		Tap("ResultPopup/NextButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.TalvivoBonanzaCoinsAward), 30f), Launcher.Show());
		Assert.NotNull(WindowManager.Instance.GetWindow(WindowID.ID.BonanzaIntroPopup));
		Assert.True(_short.Solved);
		Assert.Equal(_coins.ToString(), Text("TalvivoBonanzaCoinsAward/BonanzaPanel/Coins"));
		Assert.True(Until(() => Text("TalvivoBonanzaCoinsAward/BonanzaPanel/Coins") == (_coins + 20).ToString(), 4f));
		Assert.Equal("+20", Text("TalvivoBonanzaCoinsAward/BonanzaPanel/BonanzaReward/BonanzaRewardLabel"));
		Assert.Equal(_coins + 20, ProgressionManager.Instance.BonanzaCoins);
		Assert.Equal(_snacks, ProgressionManager.Instance.SelbevelSnacks);
		Assert.True(ProgressionManager.Instance.TalvivoMysteryCompleted);
		// It closes itself; the intro stays until closed.
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.TalvivoBonanzaCoinsAward) == null, 4f));
		Tap("BonanzaIntroPopup/CloseButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.BonanzaIntroPopup) == null, 2f));
	}

	// Confirm, then type the code the age gate shows (read from its state), right or wrong, and OK.
	static void PassTheAgeGate(bool i_RightCode)
	{
		Tap("TalvivoPromoPopup/LinkButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.ExternalLinkPopup), 1f), Launcher.Show());
		Tap("ExternalLinkPopup/YesButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.AgeGatePopup), 1f), Launcher.Show());
		string _code = (string)typeof(AgeGatePopup).GetField("m_Code", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WindowManager.Instance.GetWindow(WindowID.ID.AgeGatePopup));
		string _typed = i_RightCode ? _code : ((_code[0] - '0' + 1) % 10) + _code.Substring(1);
		foreach (char _digit in _typed)
			Tap("AgeGatePopup/Number" + _digit);
		Tap("AgeGatePopup/OKButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.AgeGatePopup) == null, 1f));
	}

	[Fact]
	public void TheTalvivoPromotionsLinkOpensOnlyPastTheAgeGate()
	{
		Start();
		Assert.True(ToHub(), Launcher.Show());
		Tap("MysteryVanWindow/TalvivoButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.TalvivoPromoPopup), 2f), Launcher.Show());
		Assert.Equal("The Mystery Van toy", Text("TalvivoPromoPopup/Title"));
		PassTheAgeGate(false);
		Assert.Empty(Host.OpenedUrls);
		PassTheAgeGate(true);
		Assert.Equal(new[] { "https://shop.example/toys/transforming-van" }, Host.OpenedUrls);
		Tap("TalvivoPromoPopup/CloseButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.TalvivoPromoPopup) == null, 2f));
	}

	#endregion

	#region Rules

	[Fact]
	public void AfterTheEventTheCostumeWindowTurnsLeftoverCoinsIntoSnacks()
	{
		After();
		TutorialSystem.TutorialManager.Instance.SkipTutorials();
		ProgressionManager.Instance.BonanzaCoins = 7;
		ProgressionManager.Instance.SelbevelSnacks = 10;
		// Back in the app with these, the costumes button unlocked.
		Restart(After);
		Tap("MysteryVanWindow/CostumesButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.CostumeWindow), 5f), Launcher.Show());
		// The app left while the coins turn into snacks: the coins are kept for the next time.
		Until(() => false, 1.9f);
		Restart(After);
		Assert.Equal(7, ProgressionManager.Instance.BonanzaCoins);
		Assert.Equal(10, ProgressionManager.Instance.SelbevelSnacks);
		Tap("MysteryVanWindow/CostumesButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.CostumeWindow), 5f), Launcher.Show());
		// The coin costume is not offered outside the event.
		Assert.DoesNotContain(Object.FindObjectsOfType<CostumePanel>(), p => p.Costume.Data.m_CostumeName == "RaptorCollar");
		Assert.True(Until(() => Text("CostumeWindow/SnackPanel/Snacks") == "17", 4f), Launcher.Show());
		Assert.Equal(0, ProgressionManager.Instance.BonanzaCoins);
		Assert.Equal(17, ProgressionManager.Instance.SelbevelSnacks);
	}

	#endregion
}
