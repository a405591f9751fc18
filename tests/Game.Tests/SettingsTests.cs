/*
 * Settings tests drive the running game: each starts it on the test's data folder, goes from the
 * hub through the mystery selector to the settings popup, taps controls by path and checks texts,
 * sprites, mixer volumes and opened URLs. Restart leaves the game and opens the settings again, so
 * the language and mute state can be checked after a save and a fresh start. The age-gate helper
 * reads the popup's private code to type a right or a wrong answer. Dispose puts the thread
 * culture back, so a test that changes it leaves the next test with the one it started with.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Localization;
using RenneVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The settings popup (hub → Play → Settings): language, sound, music, credits, links.
public class SettingsTests : GameTest
{
	/// <summary>
	/// Captured when the test instance is created, before any test body runs; Dispose restores it.
	/// </summary>
	readonly CultureInfo m_Culture = Thread.CurrentThread.CurrentCulture;

	// The game (re)started on the same data folder, up to the settings popup.
	void OpenSettings()
	{
		Start();
		Assert.True(ToHub(), Launcher.Show());
		Tap("MysteryVanWindow/PlayButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MysterySelectorWindow), 5f), Launcher.Show());
		Tap("MysterySelectorWindow/SettingsButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.SettingsPopup), 2f), Launcher.Show());
	}

	// The device's user leaves the game (it saves) and starts it again.
	void Restart()
	{
		// Focus is lost first, then the pause, in the order a device gives them when the user
		// leaves; the pause is what makes the game save.
		Host.Focus(false);
		Host.Pause(true);
		OpenSettings();
	}

	static string Text(string i_Path)
	{
		return Launcher.Find(i_Path).GetComponent<TMP_Text>().text;
	}

	static float Volume(string i_Parameter)
	{
		return AudioManager.Instance.GetExposedParameter(i_Parameter);
	}

	// A tap whose click sound starts playing through a sound-effects bus that is not muted.
	static bool TapIsHeard(string i_Path)
	{
		// Stopped first so that IsPlaying only reflects a click started by this tap, not one still
		// sounding from an earlier tap.
		AudioManager.Instance.Stop(AudioID_Global.ui_button_press);
		Tap(i_Path);
		// -80 is the level these tests read on a muted bus, so the click only counts when it plays
		// and the effects bus is above that.
		return AudioManager.Instance.IsPlaying(AudioID_Global.ui_button_press) && Volume("SFX_Volume") > -80f;
	}

	[Fact]
	public void PickingFrenchRetextsTheOpenWindowsAndIsTheLanguageAtTheNextStart()
	{
		OpenSettings();
		Assert.Equal("Settings", Text("SettingsPopup/Title"));
		Tap("SettingsPopup/LanguageButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.LanguageSelectionPopup), 1f));
		Assert.Equal("Français", Text("LanguageSelectionPopup/FR/Label"));
		Tap("LanguageSelectionPopup/FR");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.LanguageSelectionPopup) == null, 1f));
		Assert.Equal("Paramètres", Text("SettingsPopup/Title"));
		Assert.Equal("Crédits", Text("SettingsPopup/CreditsButton/Label"));
		Assert.Equal("Flag_FR", Launcher.Find("SettingsPopup/LanguageButton").GetComponent<Image>().sprite.name);

		Restart();
		Assert.Equal(LanguageCode.FR, LocalizationManager.Instance.CurrentLang);
		Assert.Equal("Paramètres", Text("SettingsPopup/Title"));
	}

	[Fact]
	public void SoundAndMusicMuteTheMixerBusesAndStaySoAfterARestart()
	{
		OpenSettings();
		// 0 is the unmuted level of a bus at the start.
		Assert.Equal(0f, Volume("SFX_Volume"));
		Assert.True(AudioManager.Instance.IsPlaying(AudioID_Global.mus_menu));
		Assert.True(TapIsHeard("SettingsPopup/CreditsButton"));
		Tap("CreditsPopup/CloseButton");

		Tap("SettingsPopup/SoundButton");
		Tap("SettingsPopup/MusicButton");
		// After both toggles, all four exposed buses read -80, so the two buttons together silence
		// effects, voices, music and ambience.
		Assert.Equal(new[] { -80f, -80f, -80f, -80f }, new[] { Volume("SFX_Volume"), Volume("Characters_Volume"), Volume("Music_Volume"), Volume("Ambience_Volume") });
		Assert.Equal("IcoSound_Inactive", Launcher.Find("SettingsPopup/SoundButton/Icon").GetComponent<Image>().sprite.name);
		Assert.False(TapIsHeard("SettingsPopup/CreditsButton"));
		Tap("CreditsPopup/CloseButton");

		Restart();
		Assert.Equal(-80f, Volume("SFX_Volume"));
		Assert.Equal(-80f, Volume("Music_Volume"));
		Assert.Equal("IcoMusic_Inactive", Launcher.Find("SettingsPopup/MusicButton/Icon").GetComponent<Image>().sprite.name);
		Tap("SettingsPopup/SoundButton");
		Tap("SettingsPopup/MusicButton");
		Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { Volume("SFX_Volume"), Volume("Characters_Volume"), Volume("Music_Volume"), Volume("Ambience_Volume") });
		Assert.True(TapIsHeard("SettingsPopup/CreditsButton"));
	}

	// Confirm, then type the code the age gate shows (read from its state) and OK.
	void PassTheAgeGate(bool i_RightCode)
	{
		Tap("SettingsPopup/PolicyButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.ExternalLinkPopup), 1f));
		Tap("ExternalLinkPopup/YesButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.AgeGatePopup), 1f));
		AgeGatePopup _gate = (AgeGatePopup)WindowManager.Instance.GetWindow(WindowID.ID.AgeGatePopup);
		// The popup shows the code as number words, so the digits are read from its private field
		// by reflection instead.
		string _code = (string)typeof(AgeGatePopup).GetField("m_Code", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_gate);
		Assert.Equal(3, Text("AgeGatePopup/Code").Split(' ').Length);
		// A wrong code changes only the first digit, by one and wrapping 9 to 0: "472" becomes
		// "572" and "905" becomes "005", so it always differs from the right one.
		string _typed = i_RightCode ? _code : ((_code[0] - '0' + 1) % 10) + _code.Substring(1);
		foreach (char _digit in _typed)
			Tap("AgeGatePopup/Number" + _digit);
		Assert.Equal(_typed, Text("AgeGatePopup/Input"));
		Tap("AgeGatePopup/OKButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.AgeGatePopup) == null, 1f));
	}

	[Fact]
	public void ThePrivacyPolicyOpensOnlyPastTheAgeGate()
	{
		OpenSettings();
		// A wrong code closes the gate without opening anything; only the right code then opens
		// exactly one URL.
		PassTheAgeGate(false);
		Assert.Empty(Host.OpenedUrls);
		PassTheAgeGate(true);
		Assert.Equal(new[] { "https://www.mysterygame.example/en/privacy" }, Host.OpenedUrls);
	}

	[Fact]
	public void CreditsOpenAndClose()
	{
		OpenSettings();
		Tap("SettingsPopup/CreditsButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.CreditsPopup), 1f));
		Assert.Equal("Credits", Text("CreditsPopup/Title"));
		Assert.Equal("Voices", Text("CreditsPopup/Message"));
		Tap("CreditsPopup/CloseButton");
		Assert.True(Until(() => WindowManager.Instance.GetWindow(WindowID.ID.CreditsPopup) == null, 1f));
		Assert.True(IsOpen(WindowID.ID.SettingsPopup));
	}

	[Fact]
	public void AnIdWithNoEntryInTheLanguageShowsTheIdItself()
	{
		Start(false);
		// An id with no entry in the current language comes back as its own name.
		Assert.Equal("id_WGL_Amazon", LocalizationManager.Instance.GetString(LocID.id_WGL_Amazon));
	}

	// Every text the code names as LocID.id_… under src/ has an entry in each language's table.
	[Fact]
	public void EveryTextTheCodeNamesHasAnEntryInEachLanguage()
	{
		DirectoryInfo _root = new DirectoryInfo(AppContext.BaseDirectory);
		// Walks up from the test output folder until it reaches the folder that holds
		// src/Game.csproj.
		while (!File.Exists(Path.Combine(_root.FullName, "src", "Game.csproj")))
			_root = _root.Parent;
		// Collects each distinct LocID.id_ name written anywhere in the source files.
		string[] _ids = Directory.GetFiles(Path.Combine(_root.FullName, "src"), "*.cs", SearchOption.AllDirectories)
			.SelectMany(f => Regex.Matches(File.ReadAllText(f), @"\bLocID\.(id_\w+)").Select(m => m.Groups[1].Value)).Distinct().ToArray();
		Assert.NotEmpty(_ids);
		Start(false);
		foreach (LanguageCode _language in new[] { LanguageCode.FR, LanguageCode.EN })
		{
			LocalizationManager.Instance.CurrentLang = _language;
			// A name that comes back unchanged has no entry; each one is listed with its language
			// so a failure names both.
			Assert.Empty(_ids.Where(id => LocalizationManager.Instance.GetString(id) == id).Select(id => _language + " " + id));
		}
	}

	public override void Dispose()
	{
		// Restored before the base disposal, so the culture is back once the game is torn down.
		Thread.CurrentThread.CurrentCulture = m_Culture;
		base.Dispose();
	}
}
