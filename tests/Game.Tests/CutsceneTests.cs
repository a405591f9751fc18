/*
 * Drives the game through its own hub and mystery calls, then checks what the cutscene window
 * shows and where the game goes once it ends. Play must run first, because it starts the game,
 * reaches the hub and opens a location. The helpers share the WINDOW path prefix: Says polls until
 * the text panel holds the exact formatted line, and Next waits for the resume button and taps it.
 * The rule tests skip the manager: they build CutsceneData by hand, construct a Cutscene on an
 * added window and step it frame by frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CutsceneSystem;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// Cutscenes at a CUTSCENE location, skipped, before a minigame, and the last location's
// polaroid; then the rules of the cutscene events.
public class CutsceneTests : GameTest
{
	/// <summary>
	/// Prefix of every cutscene window path; the helpers append child names such as
	/// "TextPanel/Text" or "ResumeButton".
	/// </summary>
	const string WINDOW = "Windows/CutsceneWindow/";
	const string M01 = "M01CampScare";
	const string M02 = "M02PhantosaurLegend";

	// From the hub, a location (-1: the last) through the game's own calls (as the level map makes them).
	void Play(string i_Mystery, int i_Location, bool i_Done = false)
	{
		// Each test starts from a fresh game at the hub, so no window lookup is valid before this
		// call.
		Start();
		Assert.True(ToHub());
		Mystery _mystery = OpenMystery(i_Mystery);
		// A negative index selects the last location, so a mystery with 10 locations would give
		// index 9.
		if (i_Location < 0)
			i_Location = _mystery.Locations.Count - 1;
		// The completed flag comes from i_Done: with false the skip button is expected hidden, and
		// with true the skip test can tap it.
		_mystery.Locations[i_Location].m_Locked = false;
		_mystery.Locations[i_Location].m_Completed = i_Done;
		_mystery.ContinueAtIndex(i_Location);
	}

	static string Shown(string i_Path)
	{
		return Launcher.Find(i_Path).GetComponent<TMP_Text>().text;
	}

	// The cutscene's line as the player reads it (speaker in yellow, then the text).
	static bool Says(string i_Speaker, string i_Text, float i_Seconds = 5f)
	{
		// A null speaker leaves only the text, so ("FRED", "Hi") gives "<#FFE200>FRED:</color> Hi"
		// while (null, "Hi") gives "Hi".
		string _line = (i_Speaker == null ? "" : "<#FFE200>" + i_Speaker + ":</color> ") + i_Text;
		// All three conditions must hold at once, so text left behind after the panel hides or the
		// window closes does not count.
		return Until(() => IsOpen(WindowID.ID.CutsceneWindow) && Launcher.Find(WINDOW + "TextPanel").activeSelf && Shown(WINDOW + "TextPanel/Text") == _line, i_Seconds);
	}

	static T[] Elements<T>() where T : Component
	{
		// Passing false leaves out inactive children, so only elements on screen are returned.
		return Launcher.Find(WINDOW + "Elements").GetComponentsInChildren<T>(false);
	}

	// The emojis shown on the bubbles, by picture.
	static string[] Emojis()
	{
		// Bubbles with a disabled image are dropped, so only visible emojis are listed, by sprite
		// name.
		return Elements<CutsceneEmojis>().Where(e => e.m_Image.enabled).Select(e => e.m_Image.sprite.name).ToArray();
	}

	static void Next()
	{
		// Waits up to 2 s for the button; if it never appears, the failure message is
		// Launcher.Show().
		Assert.True(Until(() => Launcher.Find(WINDOW + "ResumeButton").activeSelf, 2f), Launcher.Show());
		Tap(WINDOW + "ResumeButton");
	}

	#region Jobs

	[Fact]
	public void ACutsceneLocationPlaysItsCutsceneThenGoesOnAndIsSaved()
	{
		Play(M01, 8);
		Assert.True(Says("FRED", "Gang, the tracks lead straight to the old boathouse."), Launcher.Show());
		// Sorted, so the order in which the characters spawn doesn't matter.
		Assert.Equal(new[] { "Fred", "Velma" }, Elements<CutsceneCharacter>().Select(c => c.name).OrderBy(n => n));
		Assert.False(Launcher.Find(WINDOW + "SkipButton").activeSelf);
		Assert.True(Until(() => Emojis().SequenceEqual(new[] { "Idea" }), 1f));
		// A next-wait holds the line until the player taps.
		Until(() => false, 1f);
		// A zero timeout here because the line must already be on screen, not appear later.
		Assert.True(Says("FRED", "Gang, the tracks lead straight to the old boathouse.", 0f));
		Next();
		Assert.True(Says("VELMA", "Wait, Fred! Daphne is texting us from the lake."));
		Next();

		// Daphne's two pictures, Velma's answer.
		Assert.True(Until(() => Elements<CutsceneSMS>().Length == 2 && Emojis().Length == 3, 3f), Launcher.Show());
		Assert.Equal(new[] { "Ghost", "Axe", "Scared" }, Emojis());
		Next();

		VideoPlayer _player = Launcher.Find(WINDOW + "Video").GetComponent<VideoPlayer>();
		Assert.True(Until(() => _player.isPlaying, 3f), Launcher.Show());
		// The clip URL ends with the mystery's name plus "Clue.mp4".
		Assert.EndsWith("/M01CampScareClue.mp4", _player.url);
		Assert.True(Says("VELMA", "Jinkies! That's the clue we needed."), Launcher.Show());
		Next();

		// Not the mystery's last location: back to its map, the location done.
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "Navigation" && IsOpen(WindowID.ID.M01CampScareLocationSelector), 10f), Launcher.Show());
		// A second start reloads saved data, so the flag read below proves the completion was
		// saved, with OrderedMysteries[0] taken as M01.
		Start();
		Assert.True(ToHub());
		Assert.True(MysteryManager.Instance.OrderedMysteries[0].Locations[8].m_Completed);
	}

	// The video can't be had (the server went down): the cutscene goes on past it.
	[Fact]
	public void AVideoThatCannotLoadIsPassedOver()
	{
		Play(M01, 8);
		Assert.True(Says("FRED", "Gang, the tracks lead straight to the old boathouse."), Launcher.Show());
		Assert.True(Until(() => Emojis().SequenceEqual(new[] { "Idea" }), 5f), Launcher.Show());
		Next();
		Assert.True(Says("VELMA", "Wait, Fred! Daphne is texting us from the lake."));
		Next();
		Assert.True(Until(() => Elements<CutsceneSMS>().Length == 2 && Emojis().Length == 3, 3f), Launcher.Show());
		// The server stops before the tap that reaches the video, so the load fails and the
		// following line must still appear.
		StopServer();
		Next();
		Assert.True(Says("VELMA", "Jinkies! That's the clue we needed."), Launcher.Show());
		Next();
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "Navigation" && IsOpen(WindowID.ID.M01CampScareLocationSelector), 10f), Launcher.Show());
	}

	[Fact]
	public void ASkippableCutsceneEndsAtOnceOnSkip()
	{
		Play(M01, 8, true);
		Assert.True(Says("FRED", "Gang, the tracks lead straight to the old boathouse."), Launcher.Show());
		Tap(WINDOW + "SkipButton");
		// Checked right after the tap with no wait, so skipping must end the cutscene and remove
		// its window at once.
		Assert.False(CutsceneManager.Instance.IsShowingCutscenes());
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.CutsceneWindow));
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "Navigation" && IsOpen(WindowID.ID.M01CampScareLocationSelector), 10f), Launcher.Show());
	}

	[Fact]
	public void AMinigameBeginsCutscenePlaysBeforeTheDoorShuffleStarts()
	{
		Play(M01, 2);
		Assert.True(Says("SHAGGY", "Like, these cabins all look the same, Selbevel! Keep your eyes on the doors!", 10f), Launcher.Show());
		CupsShuffleManager _game = UnityEngine.Object.FindObjectsOfType<CupsShuffleManager>().First();
		// While the cutscene is still speaking, the shuffle hasn't started and no countdown window
		// exists.
		Assert.False(_game.GameStarted);
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.CountdownWindow));

		// Once the cutscene ends, the game starts within 10 s and the cutscene window is gone.
		Assert.True(Until(() => _game.GameStarted, 10f), Launcher.Show());
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.CutsceneWindow));
	}

	[Fact]
	public void TheLastMysterysLastLocationShowsItsPolaroidThenTheDvdPopupThenTheMysteryList()
	{
		Play(M02, -1);
		Assert.True(Says("DAPHNE", "The Phantosaur was a costume all along!"), Launcher.Show());
		Assert.True(Until(() => IsOpen(WindowID.ID.ShowLootPopup), 5f), Launcher.Show());
		Assert.Equal("Level completed!", Shown("ShowLootPopup/Title"));
		// The polaroid's texture is named after the mystery.
		Assert.Equal("M02PhantosaurLegend", Launcher.Find("ShowLootPopup/LootAnchor").GetComponentInChildren<RawImage>().texture.name);

		Tap("ShowLootPopup/AcceptButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.BuyOnDVDPopup), 2f), Launcher.Show());
		Assert.Equal("Get it on DVD!", Shown("BuyOnDVDPopup/Title"));
		// After accept, the loot popup's anchor no longer exists.
		Assert.Null(Launcher.Find("ShowLootPopup/LootAnchor"));

		Tap("BuyOnDVDPopup/CloseButton");
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "Navigation" && IsOpen(WindowID.ID.MysterySelectorWindow), 10f), Launcher.Show());
	}

	[Fact]
	public void TheLastCampScareCutsceneGoesOnOnceTheWoodsmanIsUnmaskedByASwipeUp()
	{
		Play(M01, -1);
		Assert.True(Says("FRED", "Gang, we've got every clue. The trap worked!", 10f), Launcher.Show());
		Next();
		Assert.True(Says(null, "Swipe up to unmask the Woodsman!"), Launcher.Show());
		// The finger shows where to swipe.
		Assert.True(Until(() => Launcher.Find(WINDOW + "Elements/SwipeFinger(Clone)") != null, 2f), Launcher.Show());
		// Drags from (960,540) to (960,840), so y grows by 300, which the test treats as an upward
		// swipe.
		Host.Drag(Launcher.Find(WINDOW + "Input"), new Vector2(960, 540), new Vector2(960, 840), 5);
		Assert.True(Says("WOODSMAN", "Okay, okay! I'm the camp's caretaker. I wanted the campers gone!"), Launcher.Show());
	}

	#endregion

	#region Rules

	// Each kind named in the data gets its own event; the shipped cutscenes use every kind.
	[Fact]
	public void TheFactoryBuildsEachEventKindFromItsData()
	{
		CutsceneEventFactory _factory = new CutsceneEventFactory();
		// The only two kinds whose class isn't the kind plus "Event": "Wait" gives "WaitEvent",
		// but "NextButton" gives "NextWaitEvent".
		Dictionary<string, string> _classes = new Dictionary<string, string> { { "NextButton", "NextWaitEvent" }, { "MoveCharacter", "MoveEvent" } };
		foreach (CutsceneEventType _kind in Enum.GetValues(typeof(CutsceneEventType)))
		{
			// A null first argument and no info data, so only the type string decides the class.
			CutsceneEvent _event = _factory.CreateEvent(null, new CutsceneEventData { m_Type = _kind.ToString() });
			Assert.Equal(_classes.ContainsKey(_kind.ToString()) ? _classes[_kind.ToString()] : _kind + "Event", _event.GetType().Name);
		}

		HashSet<string> _used = new HashSet<string>();
		foreach (CutsceneDataHolder.CutsceneDataInfo _info in Resources.Load<CutsceneDataHolder>("Cutscenes/CutsceneDataHolder").m_Data)
		{
			foreach (CutsceneEventData _data in _info.m_ResourcesAsset.Load<CutsceneData>().m_Events)
			{
				string _class = _data.m_Info.GetType().Name;
				// The info class minus "Data" names the event class, so WaitEventData must give
				// WaitEvent.
				Assert.Equal(_class.Substring(0, _class.Length - "Data".Length), _factory.CreateEvent(null, _data).GetType().Name);
				_used.Add(_data.m_Type);
			}
		}
		// Both sides are sorted, so each enum kind appears at least once and no unknown kind is
		// used.
		Assert.Equal(Enum.GetNames(typeof(CutsceneEventType)).OrderBy(n => n), _used.OrderBy(n => n));
	}

	// A run of non-blocking events starts at once; a blocking one holds the next until it ends: a
	// wait for its time, a next-wait for a tap.
	[Fact]
	public void ACutscenesEventsRunInOrderWithTheirWaits()
	{
		Start();
		Assert.True(ToHub());
		CutsceneData _data = new CutsceneData();
		// The first text is non-blocking, so the 1 s wait starts at the same time; the next-wait
		// holds the third text until a tap.
		_data.m_Events = new List<CutsceneEventData> {
			Event("ShowText", Text("id_M1CS10_1"), false),
			Event("Wait", Wait(1f)),
			Event("ShowText", Text("id_M1CS10_2")),
			Event("NextButton", new NextWaitEventData()),
			Event("ShowText", Text("id_M1CS10_3")) };
		WindowManager.Instance.AddWindow(WindowID.ID.CutsceneWindow);
		CutsceneWindow _window = (CutsceneWindow)WindowManager.Instance.GetWindow(WindowID.ID.CutsceneWindow);
		// Built directly on the added window instead of through the manager, so the test alone
		// drives Update.
		Cutscene _cutscene = new Cutscene(CutsceneManager.Instance.Resources, _window, _data);
		bool _completed = false;
		_cutscene.OnCompleted += () => _completed = true;
		// Steps both the cutscene and the host one frame at a time for s seconds, then returns the
		// shown text.
		Func<float, string> _after = s => { for (float t = 0; t < s; t += Launcher.FRAME) { _cutscene.Update(); Host.Step(Launcher.FRAME); } return Shown(WINDOW + "TextPanel/Text"); };

		// 0.9 s is still inside the 1 s wait, so only the first text is shown.
		Assert.Equal("Gang, the tracks lead straight to the old boathouse.", _after(0.9f));
		// After 1.1 s in total, the wait has ended and the second text is shown.
		Assert.Equal("Wait, Fred! Daphne is texting us from the lake.", _after(0.2f));
		// After 3.1 s the second text remains, because the next-wait has no timeout.
		Assert.Equal("Wait, Fred! Daphne is texting us from the lake.", _after(2f));
		Assert.False(_completed);
		Tap(WINDOW + "ResumeButton");
		Assert.Equal("Jinkies! That's the clue we needed.", _after(0.1f));
		// The tap released the next-wait; the last event ran and the cutscene reported completion.
		Assert.True(_completed);
	}

	static CutsceneEventData Event(string i_Kind, CutsceneEventInfoData i_Info, bool i_Blocking = true)
	{
		// Events are blocking unless told otherwise, as in the first ShowText above.
		return new CutsceneEventData { m_Type = i_Kind, m_Info = i_Info, m_Blocking = i_Blocking };
	}

	static WaitEventData Wait(float i_Time)
	{
		WaitEventData _info = new WaitEventData();
		_info.Time = i_Time;
		return _info;
	}

	static ShowTextEventData Text(string i_ID)
	{
		ShowTextEventData _info = new ShowTextEventData();
		_info.Text = i_ID;
		return _info;
	}

	#endregion
}
