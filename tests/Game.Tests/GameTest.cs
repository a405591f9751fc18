using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DRAVATRO;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// Base of the tests: each test gets its own data folder and a cleared world; a test that needs the
// servers starts its own on a free port and points the hosts the code names at it.
public abstract class GameTest : IDisposable
{
	protected readonly string Data = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
	Process m_Server;
	protected int Port;
	// The age the player answers when the start asks it (none: the test answers it itself).
	protected static string Age;
	// The loading window's static fields as a new start has them. Each test is a new start, but
	// statics live on in this process: a test that ends during a load leaves its request and the
	// callbacks of its destroyed windows there, for the next test's first load to call.
	static readonly FieldInfo[] s_LoadingFields = typeof(LoadingWindow).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
	static readonly object[] s_LoadingStart = s_LoadingFields.Select(f => Copy(f.GetValue(null))).ToArray();

	static object Copy(object i_Value)
	{
		return i_Value is System.Collections.Generic.List<string> _list ? new System.Collections.Generic.List<string>(_list) : i_Value;
	}

	protected GameTest()
	{
		Host.Reset();
		for (int i = 0; i < s_LoadingFields.Length; ++i)
			s_LoadingFields[i].SetValue(null, Copy(s_LoadingStart[i]));
		Age = "30";
		Port = FreePort();
		Environment.SetEnvironmentVariable("GAME_HOSTS", "*=" + Port);
	}

	// The program's own start: the launcher scene with a data folder.
	protected void Start(bool i_WithServer = true)
	{
		if (i_WithServer && m_Server == null)
			StartServer();
		Launcher.Start(Data);
	}

	protected void StartServer()
	{
		string _dll = Path.Combine(AppContext.BaseDirectory, "Server.dll");
		ProcessStartInfo _info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		_info.ArgumentList.Add(_dll);
		_info.ArgumentList.Add(Port.ToString());
		_info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Assets", "ServerData"));
		_info.ArgumentList.Add(Path.Combine(Data, "server"));
		m_Server = Process.Start(_info);
		// Its first line says it listens. (A connection made while HttpListener.Start runs can
		// crash the listener, so the port is not probed.)
		if (m_Server.StandardOutput.ReadLine() == null)
			throw new Exception("the server did not start: " + m_Server.StandardError.ReadToEnd());
	}

	protected void StopServer()
	{
		if (m_Server == null)
			return;
		try { m_Server.Kill(true); m_Server.WaitForExit(); } catch { }
		m_Server = null;
	}

	static int FreePort()
	{
		TcpListener _l = new TcpListener(IPAddress.Loopback, 0);
		_l.Start();
		int _port = ((IPEndPoint)_l.LocalEndpoint).Port;
		_l.Stop();
		return _port;
	}

	// Steps frames until the condition holds; false after the given game seconds.
	protected static bool Until(Func<bool> i_Condition, float i_Seconds = 30f)
	{
		for (float t = 0; t < i_Seconds; t += Launcher.FRAME)
		{
			if (i_Condition())
				return true;
			if (Age != null && IsOpen(WindowID.ID.AgeInputPopup))
				foreach (string _key in Age.Select(c => "Number" + c).Append("OKButton"))
					Tap("AgeInputPopup/" + _key);
			Host.Step(Launcher.FRAME);
			// Web requests run on their own tasks: give them real time too.
			System.Threading.Thread.Sleep(1);
		}
		return i_Condition();
	}

	protected static bool IsOpen(WindowID.ID i_ID)
	{
		return WindowManager.Exists() && WindowManager.Instance.GetWindow(i_ID) != null
			&& WindowManager.Instance.GetWindow(i_ID).CurrentState == BaseWindow.WindowState.Idle;
	}

	// Waits for the hub; on a new day's start the daily reward popup comes first and is closed.
	protected static bool ToHub(float i_Seconds = 10f)
	{
		if (Until(() => IsOpen(WindowID.ID.MysteryVanWindow) || IsOpen(WindowID.ID.DailyRewardPopup), i_Seconds) && IsOpen(WindowID.ID.DailyRewardPopup))
			Tap("DailyRewardPopup/CloseButton");
		return Until(() => IsOpen(WindowID.ID.MysteryVanWindow), i_Seconds);
	}

	// A mystery's bundle and data, loaded as the mystery selector loads them; the mystery is selected.
	protected static Mystery OpenMystery(string i_Name = "M01CampScare")
	{
		AssetbundleManager.Instance.LoadAssetBundle(i_Name.ToLower());
		Assert.True(Until(() => AssetbundleManager.Instance.GetAssetBundle(i_Name.ToLower()) != null, 10f));
		MysteryManager.Instance.SelectMystery(i_Name);
		MysteryManager.Instance.CurrentMystery.LoadData();
		return MysteryManager.Instance.CurrentMystery;
	}

	// The first mystery's location of that kind, as its level map starts it, every level unlocked by
	// the game's own unlock-all.
	protected static void PlayLocation(string i_Type)
	{
		MysteryManager.Instance.UnlockAllMysteriesAndLevels();
		Mystery _mystery = OpenMystery();
		_mystery.ContinueAtIndex(_mystery.Data.m_Minigames.FindIndex(m => m.m_Type == i_Type));
	}

	// From the start through the hub, the mystery list and the first mystery's download to its map,
	// once the map takes taps (the tutorials done: TutorialTests plays them).
	protected void ToTheMap()
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 20f));
		TutorialSystem.TutorialManager.Instance.SkipTutorials();
		DownloadFromTheList("Camp Scare", WindowID.ID.M01CampScareLocationSelector);
	}

	// From the hub, the mystery list's Download of the mystery of that title (Next until it shows),
	// accepted, until its map takes taps; the download popup's text it accepted.
	protected static string DownloadFromTheList(string i_Title, WindowID.ID i_Map)
	{
		Tap("MysteryVanWindow/PlayButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MysterySelectorWindow) && Host.Find("Windows/MysterySelectorWindow/BackButton").activeInHierarchy, 10f), Launcher.Show());
		for (int i = 0; i < 5 && Launcher.Find("MysterySelectorWindow/Title").GetComponent<TMPro.TMP_Text>().text != i_Title; ++i)
		{
			Tap("MysterySelectorWindow/NextButton");
			Until(() => false, 0.5f);
		}
		Tap("MysterySelectorWindow/DownloadButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.PreLoadingPopup), 5f), Launcher.Show());
		string _asked = Launcher.Find("PreLoadingPopup/DownloadText").GetComponent<TMPro.TMP_Text>().text;
		Tap("PreLoadingPopup/AcceptButton");
		// The mystery's bundle downloads; the map plays its level unlock, then takes taps.
		Assert.True(Until(() => IsOpen(i_Map) && !Host.Find("Windows/" + i_Map + "/InputBlocker").activeSelf, 30f), Launcher.Show());
		return _asked;
	}

	// In a Hidden Object level, taps every object listed on the tray (accepting a clue's loot) until
	// none is left, then waits for the result.
	protected static void FindEveryListedObject()
	{
		// The level takes taps once its tray is shown.
		Assert.True(Until(() => UnityEngine.EventSystems.EventSystem.current != null, 3f));
		HiddenObjectManager _level = Object.FindObjectsOfType<HiddenObjectManager>().FirstOrDefault();
		Func<HiddenObject> _listed = () => Object.FindObjectsOfType<HiddenObject>().FirstOrDefault(o => o.TrayItem != null && o.TrayItem.m_IsInTray && !o.IsFound);
		for (HiddenObject _object = _listed(); _object != null; _object = _listed())
		{
			Tap("Hidden Objects Container/" + _object.name);
			if (_object.IsClue && Until(() => IsOpen(WindowID.ID.ShowLootPopup), 3f))
				Tap("ShowLootPopup/AcceptButton");
			Assert.True(Until(() => _object.IsFound && !_level.IsAnyItemMoving(), 3f));
		}
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 10f), Launcher.Show());
	}

	protected static bool Tap(string i_Path)
	{
		GameObject _target = Launcher.Find(i_Path);
		if (_target == null)
			throw new Exception("nothing at " + i_Path);
		bool _handled = Host.Tap(_target);
		Host.Step(Launcher.FRAME);
		return _handled;
	}

	public virtual void Dispose()
	{
		Host.Reset();
		StopServer();
		try { Directory.Delete(Data, true); } catch { }
	}
}
