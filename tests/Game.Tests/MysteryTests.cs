using System;
using System.IO;
using DRAVATRO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Choosing a mystery on the cellphone, downloading it, picking a level on its map; then
// the rules of a mystery's progress.
public class MysteryTests : GameTest
{
	const string SELECTOR = "Windows/MysterySelectorWindow/";
	const string MAP = "Windows/M01CampScareLocationSelector/";
	const string BUNDLE = "m01campscare";

	static MysteryManager Mysteries { get { return MysteryManager.Instance; } }
	static Mystery First { get { return Mysteries.OrderedMysteries[0]; } }
	static Mystery Second { get { return Mysteries.OrderedMysteries[1]; } }
	static Mystery Phantosaur { get { return Mysteries.OrderedMysteries[2]; } }

	static string Text(string i_Path)
	{
		return Launcher.Find(i_Path).GetComponent<TMPro.TMP_Text>().text;
	}

	static bool Shown(string i_Path)
	{
		return Launcher.Find(i_Path).activeInHierarchy;
	}

	static string Level(int i_Index)
	{
		return MAP + "Map/Content/Node" + i_Index + "/LevelNode(Clone)";
	}

	// From the hub's Play until the cellphone is on screen (its close-up done: Back is shown).
	static void OpenSelector()
	{
		Tap("MysteryVanWindow/PlayButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MysterySelectorWindow) && Shown(SELECTOR + "BackButton"), 10f), Launcher.Show());
	}

	// A download asked (its popup open) by the first mystery's Download.
	static void AskDownload()
	{
		Tap(SELECTOR + "DownloadButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.PreLoadingPopup), 5f), Launcher.Show());
	}

	// Until the level map of the first mystery is open and takes taps (its opening unlocks done).
	static bool MapReady()
	{
		return Until(() => IsOpen(WindowID.ID.M01CampScareLocationSelector) && !Launcher.Find(MAP + "InputBlocker").activeSelf, 15f);
	}

	// Until that scene is loaded and its loading window gone (which runs the callbacks it holds).
	static bool Loaded(string i_Scene)
	{
		return Until(() => SceneManager.GetActiveScene().name == i_Scene && WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow) == null, 10f);
	}

	void ToMap()
	{
		Start();
		Assert.True(ToHub());
		OpenSelector();
		AskDownload();
		Tap("PreLoadingPopup/AcceptButton");
		Assert.True(MapReady(), Launcher.Show());
	}

	// At the hub, the first mystery's data as its map loads it.
	void LoadFirst()
	{
		Start();
		Assert.True(ToHub());
		OpenMystery();
	}

	#region Jobs

	[Fact]
	public void NextAndPreviousBrowseTheMysteriesAndTheLockedOneCannotBePlayed()
	{
		Start();
		Assert.True(ToHub());
		OpenSelector();
		Assert.Equal("Camp Scare", Text(SELECTOR + "Title"));
		Assert.True(Shown(SELECTOR + "DownloadButton"));
		Assert.False(Shown(SELECTOR + "Lock"));
		Assert.True(Launcher.Find(SELECTOR + "PreviousButton").GetComponent<DRAVATRO.UI.EventButton>().disabled);

		Tap(SELECTOR + "NextButton");
		Assert.True(Until(() => Text(SELECTOR + "Title") == "The Transforming Van", 2f), Launcher.Show());
		Assert.True(Shown(SELECTOR + "Lock"));
		Assert.False(Shown(SELECTOR + "PlayButton"));
		Assert.False(Shown(SELECTOR + "DownloadButton"));

		Tap(SELECTOR + "PreviousButton");
		Assert.True(Until(() => Text(SELECTOR + "Title") == "Camp Scare", 2f), Launcher.Show());
		Assert.True(Shown(SELECTOR + "DownloadButton"));
	}

	[Fact]
	public void PlayAsksTheDownloadSizeOnlyUntilTheMysteryIsDownloaded()
	{
		Start();
		Assert.True(ToHub());
		OpenSelector();
		AskDownload();
		long _bytes = new FileInfo(Path.Combine(AppContext.BaseDirectory, "Assets", "ServerData", "123456", "android", BUNDLE)).Length;
		Assert.Contains(" " + (_bytes / 1024f / 1024f).ToString("###.##") + " MB", Text("PreLoadingPopup/DownloadText"));

		// Declined: nothing downloaded, the cellphone stays.
		Tap("PreLoadingPopup/DeclineButton");
		Assert.True(Until(() => !IsOpen(WindowID.ID.PreLoadingPopup), 2f));
		Until(() => false, 1f);
		Assert.False(AssetbundleManager.Instance.IsAssetBundleCached(BUNDLE));
		Assert.True(IsOpen(WindowID.ID.MysterySelectorWindow));

		AskDownload();
		Tap("PreLoadingPopup/AcceptButton");
		Assert.True(MapReady(), Launcher.Show());
		Assert.True(AssetbundleManager.Instance.IsAssetBundleCached(BUNDLE));
		Assert.Equal("HIDDEN_OBJECTS", Text(Level(0) + "/Active/Type"));

		// Back on the cellphone, Play goes straight to the map.
		Tap(MAP + "BackButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MysterySelectorWindow) && Shown(SELECTOR + "BackButton"), 10f), Launcher.Show());
		Assert.False(Shown(SELECTOR + "DownloadButton"));
		Tap(SELECTOR + "PlayButton");
		bool _asked = false;
		Assert.True(Until(() =>
		{
			_asked |= WindowManager.Instance.GetWindow(WindowID.ID.PreLoadingPopup) != null;
			return IsOpen(WindowID.ID.M01CampScareLocationSelector);
		}, 10f), Launcher.Show());
		Assert.False(_asked);
	}

	[Fact]
	public void OnlyAnUnlockedLevelOpensItsPopupAndPlayLoadsItsSceneWithTheProgressSaved()
	{
		ToMap();
		Assert.True(Shown(Level(0) + "/Active"));
		Assert.True(Shown(Level(1) + "/Locked"));

		Tap(Level(1));
		Until(() => false, 0.5f);
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.PreLocationPopup));

		Tap(Level(0));
		Assert.True(Until(() => IsOpen(WindowID.ID.PreLocationPopup), 2f), Launcher.Show());
		Assert.Equal("Level 1", Text("PreLocationPopup/Name"));
		Tap("PreLocationPopup/PlayButton");
		Assert.True(Loaded("HiddenObjects"), Launcher.Show());

		// Saved at Play: a new start finds the mystery downloaded and its first level open.
		Start();
		Assert.True(ToHub());
		Assert.True(First.Downloaded);
		Assert.False(First.Locations[0].m_Locked);
		Assert.True(First.Locations[1].m_Locked);
	}

	[Fact]
	public void ASolvedMysteryShowsItsMarkAndOpensTheNextOnce()
	{
		Start();
		Assert.True(ToHub());
		TutorialSystem.TutorialManager.Instance.SkipTutorials();
		// The progress the wins leave: every location of the first mystery done, the next one opened
		// by the last win.
		First.SetDownloaded();
		foreach (Location _location in First.Locations)
		{
			_location.m_Locked = false;
			_location.m_Completed = true;
		}
		Second.Unlock();

		OpenSelector();
		Assert.True(Until(() => IsOpen(WindowID.ID.UnlockMysteriesPopup), 5f), Launcher.Show());
		Assert.Equal("Camp Scare", Text(SELECTOR + "Title"));
		Assert.True(Shown(SELECTOR + "SolvedMark"));
		Assert.Equal("MysterySolved_Check", Launcher.Find(SELECTOR + "SolvedMark").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Tap("UnlockMysteriesPopup/OKButton");
		// The list steps over the short mystery to the next full one; every mystery is open.
		Assert.True(Until(() => Text(SELECTOR + "Title") == "Legend of the Phantosaur" && !Phantosaur.Locked, 5f), Launcher.Show());
		Assert.True(First.Solved);

		// Next time: the mark stays, no popup.
		Tap(SELECTOR + "BackButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 5f), Launcher.Show());
		OpenSelector();
		Until(() => false, 2f);
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.UnlockMysteriesPopup));
		Assert.Equal("Camp Scare", Text(SELECTOR + "Title"));
		Assert.Equal("MysterySolved_Check", Launcher.Find(SELECTOR + "SolvedMark").GetComponent<UnityEngine.UI.Image>().sprite.name);
	}

	[Fact]
	public void TheSecondMysteryDownloadsItsSizeAndPlayedToItsEndIsSolvedOnTheList()
	{
		const string MAP2 = "Windows/M02PhantosaurLegendLocationSelector/Map/Content/Node";
		Start();
		Assert.True(ToHub());
		TutorialSystem.TutorialManager.Instance.SkipTutorials();
		// Camp Scare solved (its popup seen); the second mystery's wins up to its last location, which they opened.
		First.Solve();
		Mysteries.UnlockAllMysteries();
		ProgressionManager.Instance.MysteriesUnlockedPopup = true;
		for (int i = 0; i < 9; ++i)
		{
			Phantosaur.Locations[i].m_ToUnlock = false;
			Phantosaur.Locations[i].m_Locked = false;
			Phantosaur.Locations[i].m_Completed = true;
		}
		Phantosaur.Locations[9].m_ToUnlock = true;

		string _asked = DownloadFromTheList("Legend of the Phantosaur", WindowID.ID.M02PhantosaurLegendLocationSelector);
		string _size = (new FileInfo(Path.Combine(AppContext.BaseDirectory, "Assets", "ServerData", "123456", "android", "m02phantosaurlegend")).Length / 1024f / 1024f).ToString("###.##");
		Assert.NotEqual("", _size);
		Assert.Contains(" " + _size + " MB", _asked);
		Assert.Equal("HIDDEN_OBJECTS", Text(MAP2 + "0/LevelNode(Clone)/Active/Type"));
		Assert.Equal("CUTSCENE", Text(MAP2 + "9/LevelNode(Clone)/Active/Type"));

		// The last location: its cutscene, the polaroid, the DVD popup, then the list's solved sequence.
		Tap(MAP2 + "9/LevelNode(Clone)");
		Assert.True(Until(() => IsOpen(WindowID.ID.ShowLootPopup), 20f), Launcher.Show());
		Tap("ShowLootPopup/AcceptButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.BuyOnDVDPopup), 5f), Launcher.Show());
		Tap("BuyOnDVDPopup/CloseButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MysterySelectorWindow) && Shown(SELECTOR + "SolvedMark")
			&& Launcher.Find(SELECTOR + "SolvedMark").GetComponent<UnityEngine.UI.Image>().sprite.name == "MysterySolved_Check", 15f), Launcher.Show());
		Assert.Equal("Legend of the Phantosaur", Text(SELECTOR + "Title"));

		// The sequence ends by saving: a new start finds the mystery solved.
		Until(() => false, 2f);
		Start();
		Assert.True(ToHub());
		Assert.True(Phantosaur.Solved);
	}

	#endregion

	#region Rules

	[Fact]
	public void LocationsOpenOneAfterAnotherAndTheLastOpensTheNextMystery()
	{
		LoadFirst();
		Assert.Equal(10, First.Locations.Count);
		Assert.True(First.Locations[0].m_ToUnlock);
		Assert.True(Second.Locked);

		// A locked or missing location is not started.
		First.ContinueAtIndex(1);
		First.ContinueAtIndex(10);
		Assert.Equal(-1, First.CurrentLocationIndex);

		First.Locations[0].m_Locked = false;
		First.ContinueAtIndex(0);
		Assert.Equal(0, First.CurrentLocationIndex);
		Assert.Equal(SceneID.ID.HiddenObjects, LoadingWindow.m_NextScene);
		Mysteries.OnMinigameSuccess();
		Assert.True(First.Locations[0].m_Completed);
		Assert.True(First.Locations[1].m_ToUnlock);
		Assert.False(First.Locations[2].m_ToUnlock);

		// Before the first mystery is solved, nothing else opens.
		Mysteries.UnlockAllMysteries();
		Assert.True(Second.Locked);
		Assert.Null(Mysteries.CheckForMysteriesUnlockPopup());

		Mystery _opened = null;
		Mysteries.OnMysteryUnlocked += m => _opened = m;
		First.Locations[9].m_Locked = false;
		First.ContinueAtIndex(9);
		Assert.Equal(SceneID.ID.CutscenePlayer, LoadingWindow.m_NextScene);
		Mysteries.OnMinigameSuccess();
		Assert.Same(Second, _opened);
		Assert.False(Second.Locked);

		First.Solve();
		Assert.True(First.Solved);
		Assert.NotNull(Mysteries.CheckForMysteriesUnlockPopup());
		Assert.Null(Mysteries.CheckForMysteriesUnlockPopup());
		Assert.True(Loaded("CutscenePlayer"));
	}

	[Fact]
	public void FollowersComeWithTheUnlockAndWithEachFirstSuccess()
	{
		LoadFirst();
		int _start = First.AmountOfFollowers;
		Assert.InRange(_start, 10000, 19998);
		Assert.Equal(0, Second.AmountOfFollowers);

		First.Locations[0].m_Locked = false;
		First.ContinueAtIndex(0);
		Mysteries.OnMinigameSuccess();
		Assert.InRange(First.AmountOfFollowers - _start, 999, 9998);

		// A replay of a done location adds none.
		int _after = First.AmountOfFollowers;
		Mysteries.OnMinigameSuccess();
		Assert.Equal(_after, First.AmountOfFollowers);
		Assert.True(Loaded("HiddenObjects"));
	}

	#endregion
}
