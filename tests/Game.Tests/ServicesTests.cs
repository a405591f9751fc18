using System.IO;
using System.Linq;
using DRAVATRO;
using Firebase.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ServicesTests : GameTest
{
	// What the server stand-in stored for main.php or save.php, as text.
	string Stored(string i_Kind)
	{
		string _store = Path.Combine(Data, "server");
		return !Directory.Exists(_store) ? "" : string.Concat(Directory.GetFiles(_store, "*-" + i_Kind + ".body").OrderBy(f => f).Select(File.ReadAllText));
	}

	void Launch(bool i_WithServer)
	{
		Start(i_WithServer);
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "Navigation", 2f));
	}

	// The object the native side answers to: the name it was given at start.
	static string NativeObject()
	{
		return (string)Host.NativeCalls.First(c => c.Method == "CoreFunctionalities_Init").Args[0];
	}

	static bool AskedToRate()
	{
		return Host.NativeCalls.Any(c => c.Method == "CoreFunctionalities_ShowRateThisApp");
	}

	// On the hub, the first mystery downloaded and its locations all done (as when its last one was
	// just finished), then Play: the selector solves it and tells that every mystery is open.
	void FirstMysteryDone(bool i_Under13)
	{
		Age = i_Under13 ? "9" : "30";
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		MysteryManager.Instance.OrderedMysteries[0].SetDownloaded();
		foreach (Location l in MysteryManager.Instance.OrderedMysteries[0].Locations)
			l.m_Completed = true;
		Tap("MysteryVanWindow/PlayButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.UnlockMysteriesPopup), 10f));
		Assert.True(MysteryManager.Instance.OrderedMysteries[0].Solved);
		Tap("UnlockMysteriesPopup/OKButton");
	}

	[Fact]
	public void ThePushTokenGoesToTheServerWhichIsRetriedWhileDown()
	{
		Launch(false);
		string _object = NativeObject();

		// The server is down: the request fails and is tried again on the next frames.
		Host.SendNative(_object, "DidRegisterPushNotification", "<ab cd>");
		Host.Step(Launcher.FRAME);
		Host.Step(Launcher.FRAME);
		StartServer();
		Assert.True(Until(() => Stored("main").Contains("\"token\":\"abcd\""), 1f));
		Assert.StartsWith("request={\"action\":\"pushnotiftoken\", \"device_id\":\"" + PlayerPrefs.GetString("GaldavoUserID") + "\"", Stored("main"));

		// Down for its five tries, a new token is given up.
		StopServer();
		Host.SendNative(_object, "DidRegisterPushNotification", "ef");
		Until(() => false, 1f);
		StartServer();
		Until(() => false, 1f);
		Assert.DoesNotContain("\"ef\"", Stored("main"));
	}

	[Fact]
	public void BothCopiesOfASaveDamagedUploadsTheSaveFiles()
	{
		Launch(false);
		string _save = Path.Combine(Data, "savegame", "DRAVATRO.ProgressionManager");
		byte[] _damaged = { 1, 2, 3, 4, 5 };
		File.WriteAllBytes(_save + ".svg", _damaged);
		File.WriteAllBytes(_save + ".bkg", _damaged);

		Launch(true);
		string _uploaded = Path.Combine(Data, "server", "saves", PlayerPrefs.GetString("GaldavoUserID"));
		Assert.True(Until(() => File.Exists(Path.Combine(_uploaded, "DRAVATRO.ProgressionManager.bkg")), 1f));
		Assert.Equal(_damaged, File.ReadAllBytes(Path.Combine(_uploaded, "DRAVATRO.ProgressionManager.svg")));
		Assert.Equal(_damaged, File.ReadAllBytes(Path.Combine(_uploaded, "DRAVATRO.ProgressionManager.bkg")));
		Assert.Contains("\"flag\":1", Stored("save"));
	}

	[Fact]
	public void ASceneChangeRecordsItsAppSection()
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		lock (FirebaseAnalytics.Events) FirebaseAnalytics.Events.Clear();
		Tap("MysteryVanWindow/ExploreButton");
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "MediaExplorer", 5f));
		// In Navigation the page left is the first open window.
		Assert.Equal(new[] { "App_Section Next_Scene=MediaExplorer", "App_Section Previous_Scene=MysteryVanWindow" },
			FirebaseAnalytics.Events.Select(e => e.Name + " " + string.Join(",", e.Parameters.Select(p => p.Key + "=" + p.Value))));
	}

	[Fact]
	public void AfterTheFirstMysteryTheRateDialogLeadsThroughTheAgeGateToTheStore()
	{
		FirstMysteryDone(false);
		Assert.True(Until(AskedToRate, 5f));
		Assert.Equal(new object[] { "Rate this app", "Do you enjoy the game? Please rate it!", "Yes", "No", "com.example.mysterygame" }, Host.NativeCalls.Last(c => c.Method == "CoreFunctionalities_ShowRateThisApp").Args);

		// The player answers Yes, then types the digits spelled out on the age gate.
		Host.SendNative(NativeObject(), "RateThisAppResult", "YES");
		Assert.True(Until(() => IsOpen(WindowID.ID.AgeGatePopup), 2f));
		foreach (string _word in Launcher.Find("AgeGatePopup/Code").GetComponent<TMP_Text>().text.Split(' '))
			Tap("AgeGatePopup/Number" + Enumerable.Range(0, 10).First(d => LocalizationManager.Instance.GetString((LocID)((int)LocID.id_External_Number0 + d)) == _word));
		Tap("AgeGatePopup/OKButton");
		Assert.True(Until(() => Host.OpenedUrls.Contains("market://details?id=com.example.mysterygame"), 2f));
	}

	[Fact]
	public void APlayerUnder13IsNeverAskedToRate()
	{
		FirstMysteryDone(true);
		Until(() => false, 5f);
		Assert.False(AskedToRate());
	}
}
