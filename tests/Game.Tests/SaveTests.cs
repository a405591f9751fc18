using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVATRO;
using DRAVATRO.Missions;
using DRAVATRO.Serialization;
using TutorialSystem;
using UnityEngine;
using Xunit;

// Progress kept in savegame/<Manager>.svg with a .bkg backup under the data folder.
public class SaveTests : GameTest
{
	const string PROGRESSION = "DRAVATRO.ProgressionManager";
	const string OPTIONS = "DRAVATRO.OptionsManager";
	static readonly string[] MANAGERS = { PROGRESSION, OPTIONS, "TutorialSystem.TutorialManager", "CoreFunctionalities",
		"DRAVATRO.MissionManager", "MysteryManager", "CostumeSystem.CostumeManager" };

	string SaveFile(string i_ID, string i_Extension = ".svg")
	{
		return Path.Combine(Data, "savegame", i_ID + i_Extension);
	}

	// A (re)start of the game on the same data folder, up to its first screen: the hub, or the
	// daily reward on the first visit of a day.
	void StartToHub()
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow) || IsOpen(WindowID.ID.DailyRewardPopup), 10f), Launcher.Show());
	}

	// Some bytes in the middle of a file changed, as a damaged disk would.
	void Damage(string i_Path)
	{
		byte[] _bytes = File.ReadAllBytes(i_Path);
		for (int i = _bytes.Length / 2; i < _bytes.Length / 2 + 4; ++i)
			_bytes[i] += 0x5A;
		File.WriteAllBytes(i_Path, _bytes);
	}

	static byte[] Decrypt(string i_Path)
	{
		using (FileStream _in = File.OpenRead(i_Path))
		using (MemoryStream _out = new MemoryStream())
		{
			DataTransform.Decrypt(_in, _out);
			return _out.ToArray();
		}
	}

	static void Encrypt(string i_Path, byte[] i_Plain, int i_From = 0)
	{
		using (MemoryStream _in = new MemoryStream(i_Plain, i_From, i_Plain.Length - i_From))
		using (FileStream _out = File.Create(i_Path))
			DataTransform.Encrypt(_in, _out);
	}

	static int Snacks
	{
		get { return ProgressionManager.Instance.SelbevelSnacks; }
		set { ProgressionManager.Instance.SelbevelSnacks = value; }
	}

	[Fact]
	public void ProgressAndOptionsSurviveARestart()
	{
		StartToHub();
		Snacks += 12;
		MessageManager.Broadcast(MessageIDs.MSG_EnableMusic, false);
		// The player leaves the game: it saves on pause.
		Host.Pause(true);

		StartToHub();
		Assert.True(SaveGameManager.Instance.HadSavegames());
		Assert.Equal(12, Snacks);
		Assert.False(OptionsManager.Instance.MusicActive);
		Assert.True(OptionsManager.Instance.SoundsActive);
	}

	[Fact]
	public void ADamagedSaveFallsBackToItsBackupThenToTheResetValues()
	{
		StartToHub();
		Snacks += 7;
		SaveGameManager.Instance.SaveAllData();
		// The next start reads the save and keeps it as the backup; a later save writes a new one.
		StartToHub();
		Snacks += 3;
		SaveGameManager.Instance.SaveAllData();
		Assert.True(File.Exists(SaveFile(PROGRESSION, ".bkg")));

		Damage(SaveFile(PROGRESSION));
		StartToHub();
		Assert.Equal(7, Snacks);

		// The save is still damaged; now its backup too.
		Damage(SaveFile(PROGRESSION, ".bkg"));
		StartToHub();
		Assert.Equal(0, Snacks);
		Assert.True(IsOpen(WindowID.ID.MysteryVanWindow));
	}

	[Fact]
	public void ASaveIsTakenOnlyWhenItsChecksumMatches()
	{
		Start(false);
		Until(() => false, 0.1f);
		Snacks = 5;
		SaveGameManager.Instance.SaveAllData();
		SaveGameManager.Instance.ReadSaveGame(PROGRESSION);
		Snacks = 9;
		SaveGameManager.Instance.SaveAllData();

		// Marker and encryption intact, the snack count changed: the MD5 no longer matches.
		byte[] _plain = Decrypt(SaveFile(PROGRESSION));
		int _snacksAt = _plain.Length - 26;
		Assert.Equal(9, System.BitConverter.ToInt32(_plain, _snacksAt));
		_plain[_snacksAt]++;
		Encrypt(SaveFile(PROGRESSION), _plain);
		SaveGameManager.Instance.ReadSaveGame(PROGRESSION);
		Assert.Equal(5, Snacks);

		// Without the marker (the older layout: no MD5, no header version) a file is read unchecked.
		_plain = Decrypt(SaveFile(PROGRESSION, ".bkg"));
		_plain[_snacksAt]++;
		Encrypt(SaveFile(PROGRESSION), _plain, 4 + 33 + 4);
		SaveGameManager.Instance.ReadSaveGame(PROGRESSION);
		Assert.Equal(6, Snacks);
	}

	[Fact]
	public void AReadSaveHasTheVersionItWasWrittenWith()
	{
		Start(false);
		Until(() => false, 0.1f);
		Assert.Equal(6, SaveGameManager.Instance.GetCurrentFileVersion(OPTIONS));
		// A save from an older build.
		SaveGameManager.Instance.m_FileVersion = 3;
		SaveGameManager.Instance.WriteSaveGame(OPTIONS);
		SaveGameManager.Instance.m_FileVersion = 6;

		SaveGameManager.Instance.ReadSaveGame(OPTIONS);
		Assert.Equal(3, SaveGameManager.Instance.GetCurrentFileVersion(OPTIONS));
		Assert.Equal(6, SaveGameManager.Instance.GetCurrentFileVersion(PROGRESSION));
		// Written again, it is in the current format.
		SaveGameManager.Instance.SaveAllData();
		Assert.Equal(6, SaveGameManager.Instance.GetCurrentFileVersion(OPTIONS));
	}

	[Fact]
	public void WhatTheSerializersWriteReadsBackTheSame()
	{
		MemoryStream _plain = new MemoryStream();
		BinaryWriter _w = new BinaryWriter(_plain);
		DravatroSerializer<bool>.Write(_w, true);
		DravatroSerializer<int>.Write(_w, -42);
		DravatroSerializer<uint>.Write(_w, 0xdeadbeef);
		DravatroSerializer<long>.Write(_w, long.MaxValue);
		DravatroSerializer<float>.Write(_w, 1.5f);
		DravatroSerializer<string>.Write(_w, "Selbevel é");
		DravatroSerializer<string>.Write(_w, null);
		DravatroSerializer<int[]>.Write(_w, new[] { 3, -1 });
		DravatroSerializer<int[]>.Write(_w, null);
		DravatroSerializer<Dictionary<int, bool>, int, bool>.Write(_w, new Dictionary<int, bool> { { 1, true }, { 4, false } });
		DravatroSerializerClass<OptionsManager.OptionsSaveInfo>.Write(_w, new OptionsManager.OptionsSaveInfo { m_MusicActive = false, m_Language = "FR" });
		DravatroSerializerClass<List<MissionInfo>, MissionInfo>.Write(_w, new List<MissionInfo> { new MissionInfo { m_Name = "a", m_Reward = 2 }, null });
		DravatroSerializerClass<Dictionary<string, OptionsManager.OptionsSaveInfo>, string, OptionsManager.OptionsSaveInfo>.Write(_w, null);

		// Through the file encryption and back.
		_plain.Position = 0;
		MemoryStream _file = new MemoryStream();
		DataTransform.Encrypt(_plain, _file);
		Assert.NotEqual(_plain.ToArray(), _file.ToArray().Take((int)_plain.Length));
		_file.Position = 0;
		MemoryStream _read = new MemoryStream();
		DataTransform.Decrypt(_file, _read);
		Assert.Equal(_plain.ToArray(), _read.ToArray());

		BinaryReader _r = new BinaryReader(_read);
		bool _b = false; int _i = 0; uint _u = 0; long _l = 0; float _f = 0; string _s = null, _empty = null; int[] _a = null, _null = new int[0];
		Dictionary<int, bool> _d = null;
		DravatroSerializer<bool>.Read(_r, ref _b);
		DravatroSerializer<int>.Read(_r, ref _i);
		DravatroSerializer<uint>.Read(_r, ref _u);
		DravatroSerializer<long>.Read(_r, ref _l);
		DravatroSerializer<float>.Read(_r, ref _f);
		DravatroSerializer<string>.Read(_r, ref _s);
		DravatroSerializer<string>.Read(_r, ref _empty);
		DravatroSerializer<int[]>.Read(_r, ref _a);
		DravatroSerializer<int[]>.Read(_r, ref _null);
		DravatroSerializer<Dictionary<int, bool>, int, bool>.Read(_r, ref _d);
		OptionsManager.OptionsSaveInfo _options;
		DravatroSerializerClass<OptionsManager.OptionsSaveInfo>.Read(_r, out _options);
		List<MissionInfo> _missions;
		DravatroSerializerClass<List<MissionInfo>, MissionInfo>.Read(_r, out _missions);
		Dictionary<string, OptionsManager.OptionsSaveInfo> _dict;
		DravatroSerializerClass<Dictionary<string, OptionsManager.OptionsSaveInfo>, string, OptionsManager.OptionsSaveInfo>.Read(_r, out _dict);

		Assert.Equal((true, -42, 0xdeadbeef, long.MaxValue, 1.5f, "Selbevel é", ""), (_b, _i, _u, _l, _f, _s, _empty));
		Assert.Equal(new[] { 3, -1 }, _a);
		Assert.Null(_null);
		Assert.Equal(new Dictionary<int, bool> { { 1, true }, { 4, false } }, _d);
		Assert.Equal((true, false, "FR"), (_options.m_SoundsActive, _options.m_MusicActive, _options.m_Language));
		Assert.Equal(new[] { "a", "" }, _missions.Select(m => m.m_Name ?? ""));
		Assert.Equal(2, _missions[0].m_Reward);
		Assert.Null(_dict);
		Assert.Equal(_read.Length, _read.Position);
	}

	[Fact]
	public void AFirstLaunchStartsFromTheResetValuesAndWritesTheSaves()
	{
		Start();
		// Read (here: reset) at the managers' Start, before the intro ends the first launch.
		Assert.True(ProgressionManager.Instance.FirstLaunch);
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f), Launcher.Show());
		Assert.False(SaveGameManager.Instance.HadSavegames());
		Assert.Equal(0, Snacks);
		Assert.True(OptionsManager.Instance.SoundsActive && OptionsManager.Instance.MusicActive);
		Assert.False(TutorialManager.Instance.IsTutorialCompleted(default(TutorialType)));
		// The first mystery is open, the others locked.
		Assert.False(MysteryManager.Instance.OrderedMysteries[0].Locked);
		Assert.All(MysteryManager.Instance.OrderedMysteries.Skip(1), m => Assert.True(m.Locked));
		foreach (string _id in MANAGERS)
			Assert.True(File.Exists(SaveFile(_id)), _id);
	}
}
