/*
 * Tests the once-a-day door game. StartOnANewDay starts once to reach the hub and save, then
 * starts again with the same Data so the daily reward popup opens. The door test counts snack
 * objects at the scene roots before and after each tap, then checks that the saved total and
 * today's last login match. The other test checks that closing or pressing back adds nothing and
 * leaves the last login before today.
 */
using System;
using DRAVATRO;
using UnityEngine;
using Xunit;

public class DailyRewardTests : GameTest
{
	// A player who has been here before, on a new day: the first start reaches the hub and saves.
	void StartOnANewDay()
	{
		Start();
		// The first start must reach the van window with the intro loading gone before the
		// restart.
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow) && WindowManager.Instance.GetWindow(WindowID.ID.IntroLoadingWindow) == null, 10f));
		Host.Focus(false);
		Launcher.Start(Data);
		Assert.True(Until(() => IsOpen(WindowID.ID.DailyRewardPopup), 10f), Launcher.Show());
		Assert.False(IsOpen(WindowID.ID.MysteryVanWindow));
	}

	[Fact]
	public void TheDoorGameAddsASnackPerSnackDoorUntilAMonsterThenTheSameDayGoesToTheHub()
	{
		StartOnANewDay();
		int _before = ProgressionManager.Instance.SelbevelSnacks;
		// A fixed seed keeps which doors hold snacks the same on every run.
		UnityEngine.Random.InitState(3);
		Tap("DailyRewardPopup/PlayButton");
		Assert.True(Until(() => Host.Find("DailyRewardsManager") != null && WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow) == null, 10f));
		int _snackDoors = 0;
		// At most nine doors are tried, stopping as soon as a monster appears.
		for (int i = 0; i < 9 && Launcher.Find("Monster(Clone)") == null; ++i)
		{
			int _found = CountSnacks();
			Tap("DailyRewardsManager/Door" + i);
			// The difference is the snacks this one door added, normally 0 or 1.
			_snackDoors += CountSnacks() - _found;
		}
		Assert.NotNull(Launcher.Find("Monster(Clone)"));
		Assert.True(_snackDoors > 0);
		// Input is off once the monster shows: the doors left open no more.
		for (int i = 0; i < 9; ++i)
			Tap("DailyRewardsManager/Door" + i);
		Assert.Equal(_snackDoors, CountSnacks());
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f), Launcher.Show());
		Assert.Equal(_before + _snackDoors, ProgressionManager.Instance.SelbevelSnacks);
		Assert.Equal(DateTime.Now.Date, ProgressionManager.Instance.LastLogin.Date);

		// Saved: a second start the same day opens the hub.
		Host.Focus(false);
		Launcher.Start(Data);
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		Assert.False(IsOpen(WindowID.ID.DailyRewardPopup));
		Assert.Equal(_before + _snackDoors, ProgressionManager.Instance.SelbevelSnacks);
	}

	static int CountSnacks()
	{
		int _n = 0;
		foreach (GameObject _root in Host.Roots)
			if (_root.name == "SelbevelSnack(Clone)")
				++_n;
		return _n;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void CloseOrTheBackKeyGoesToTheHubWithNothingWon(bool i_BackKey)
	{
		StartOnANewDay();
		int _before = ProgressionManager.Instance.SelbevelSnacks;
		if (i_BackKey)
		{
			Until(() => false, 1f);
			Host.Key(KeyCode.Escape);
		}
		else
			Tap("DailyRewardPopup/CloseButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 5f), Launcher.Show());
		Assert.Equal(_before, ProgressionManager.Instance.SelbevelSnacks);
		// The last login stays before today, so the reward stays unclaimed.
		Assert.True(ProgressionManager.Instance.LastLogin.Date < DateTime.Now.Date);
	}
}
