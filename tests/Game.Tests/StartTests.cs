/*
 * Tests that exercise startup from the launcher scene to the hub: the hand-over to the Navigation
 * scene, the bundle download and later cache use, the one-time age prompt, the no-internet retry
 * and the back key. Each test drives the game through GameTest's Start, Launcher and Host helpers
 * and polls with Until for the state it expects.
 */
using System.IO;
using DRAVATRO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheStartLoadsNavigationAndKeepsTheManagers()
	{
		Start(false);
		// Read straight after the start, the launcher scene must still be active; the switch to
		// Navigation has to come within the next two seconds.
		Assert.Equal("ApplicationLauncher", SceneManager.GetActiveScene().name);
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "Navigation", 2f));
		// The launcher's own objects are gone; the managers marked DontDestroyOnLoad stay.
		Assert.Null(Host.Find("InitNavigation"));
		Assert.NotNull(Host.Find("Managers"));
		// Same, not NotNull: the object found by name must be the singleton's own instance, so a
		// new copy would fail.
		Assert.Same(SaveGameManager.Instance.gameObject, Host.Find("SaveGameManager"));
	}

	[Fact]
	public void FirstLaunchDownloadsTheBaseBundlesThenASecondStartUsesTheCache()
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.IntroLoadingWindow), 2f));
		ProgressBar _bar = Launcher.Find("IntroLoadingWindow/LoadingBar").GetComponent<ProgressBar>();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		// A destroyed Unity object compares equal to null, so the bar may be gone once the window
		// closes; if it remains, it must have moved.
		Assert.True(_bar == null || _bar.Progress > 0);
		foreach (string _bundle in new[] { "generic", "audio", "interactiveobjects" })
			Assert.True(Directory.Exists(Path.Combine(Data, "UnityCache", _bundle)), _bundle);

		// Without the server, the cached bundles still lead to the hub.
		StopServer();
		// Restarting on the same data folder reuses the cache written by the first launch.
		Launcher.Start(Data);
		Assert.True(ToHub());
	}

	[Fact]
	public void TheFirstStartAsksTheAgeOnceInTheHubsPlaceAndRefusesAnEmptyEntry()
	{
		Age = null;
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.AgeInputPopup), 10f));
		Assert.Equal("How old are you?", Launcher.Find("AgeInputPopup/Title").GetComponent<TMPro.TMP_Text>().text);
		Tap("AgeInputPopup/OKButton");
		// The condition is never true, so this only waits a second, leaving time for the popup to
		// close if it wrongly accepted the empty entry.
		Until(() => false, 1f);
		Assert.True(IsOpen(WindowID.ID.AgeInputPopup));
		Tap("AgeInputPopup/Number3");
		Tap("AgeInputPopup/Number0");
		Tap("AgeInputPopup/OKButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 2f));

		// Saved: the next start goes on without asking.
		Launcher.Start(Data);
		Assert.True(ToHub(), Launcher.Show());
	}

	[Fact]
	public void WithTheServerDownTheNoInternetPopupRetriesOnceItIsUp()
	{
		Start(false);
		Assert.True(Until(() => IsOpen(WindowID.ID.NoInternetPopup), 10f));
		Assert.False(IsOpen(WindowID.ID.MysteryVanWindow));
		StartServer();
		Tap("NoInternetPopup/RetryButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 20f), Launcher.Show());
	}

	[Fact]
	public void TheBackKeyClosesTheTopPopupAndLeavesTheHubOpen()
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		WindowManager.Instance.AddWindow(WindowID.ID.MessagePopup);
		Assert.True(Until(() => IsOpen(WindowID.ID.MessagePopup), 1f));
		Host.Key(KeyCode.Escape);
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup) == null, 1f));
		Host.Key(KeyCode.Escape);
		// The second Escape, with no popup left, must not close the hub.
		Until(() => false, 0.5f);
		Assert.True(IsOpen(WindowID.ID.MysteryVanWindow));
	}
}
