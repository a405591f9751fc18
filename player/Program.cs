// The start: the host's part of the program. It sets the data folder, loads the first scene
// (ApplicationLauncher), steps frames and reads typed commands as the device's input:
//   tap <object path>   drag <object path> <target object path or X,Y>   key escape   wait <seconds>
//   native <object> <method> <message>   show   quit
// The device's outputs (scene loaded, address opened, native plug-in call, analytics event) print a line each.
using System;
using System.Collections.Generic;
using System.IO;
using DRAVATRO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Launcher
{
	public const float FRAME = 1f / 30f;

	// Clears the world, points the stand-in at the data folder and loads the first scene.
	public static void Start(string i_DataFolder)
	{
		Host.Reset();
		Host.DataPath = i_DataFolder;
		Host.SceneLoading = LoadSceneContent;
		Host.Output = Console.WriteLine;
		SceneManager.LoadSceneAsync("ApplicationLauncher");
		Host.Step(FRAME);
	}

	// What a scene holds is one prefab of its root objects: its children become the scene's roots.
	public static void LoadSceneContent(string i_Scene)
	{
		GameObject _prefab = Resources.Load<GameObject>("Scenes/" + i_Scene);
		if (_prefab == null)
			return;
		Console.WriteLine("scene " + i_Scene);
		GameObject _scene = Object.Instantiate(_prefab);
		List<Transform> _roots = new List<Transform>();
		for (int i = 0; i < _scene.transform.childCount; ++i)
			_roots.Add(_scene.transform.GetChild(i));
		foreach (Transform _root in _roots)
			_root.SetParent(null);
		Object.DestroyImmediate(_scene);
	}

	// An object by its path from a root, or else the active object whose path ends with it.
	public static GameObject Find(string i_Path)
	{
		GameObject _found = Host.Find(i_Path);
		if (_found != null)
			return _found;
		foreach (GameObject _root in Host.Roots)
			foreach (Transform _t in _root.GetComponentsInChildren<Transform>(false))
				if (Path(_t).EndsWith("/" + i_Path) || ("/" + Path(_t, true)).EndsWith("/" + i_Path))
					return _t.gameObject;
		return null;
	}

	// Where an object stands on the screen: a rect under a screen-space canvas as the canvas fills
	// the screen, else through its canvas's camera or the main camera.
	static Vector2 ScreenPoint(GameObject i_Object)
	{
		Canvas[] _canvases = i_Object.GetComponentsInParent<Canvas>(true);
		Canvas _canvas = _canvases.Length > 0 ? _canvases[_canvases.Length - 1] : null;
		if (_canvas != null && _canvas.renderMode != RenderMode.WorldSpace && i_Object.transform is RectTransform)
		{
			RectTransform _root = _canvas.GetComponent<RectTransform>();
			Vector3 _local = _root.InverseTransformPoint(i_Object.transform.position);
			Rect _rect = _root.rect;
			return new Vector2((_local.x - _rect.x) / _rect.width * Screen.width, (_local.y - _rect.y) / _rect.height * Screen.height);
		}
		Camera _camera = _canvas != null && _canvas.worldCamera != null ? _canvas.worldCamera : Camera.main;
		Vector3 _viewport = _camera.WorldToViewportPoint(i_Object.transform.position);
		return new Vector2(_viewport.x * Screen.width, _viewport.y * Screen.height);
	}

	// An object's path from its root; indexed, a name that siblings share gets its place, from 1: Name[2].
	public static string Path(Transform i_T, bool i_Indexed = false)
	{
		string _name = i_T.name;
		if (i_Indexed)
		{
			List<Transform> _same = new List<Transform>();
			if (i_T.parent == null)
				foreach (GameObject _root in Host.Roots)
					_same.Add(_root.transform);
			else
				for (int i = 0; i < i_T.parent.childCount; ++i)
					_same.Add(i_T.parent.GetChild(i));
			_same.RemoveAll(t => t.name != i_T.name);
			if (_same.Count > 1)
				_name += "[" + (_same.IndexOf(i_T) + 1) + "]";
		}
		return i_T.parent == null ? _name : Path(i_T.parent, i_Indexed) + "/" + _name;
	}

	// The open windows with their texts, set sprites and buttons, then what else takes a tap or a
	// drag, as a person would read the screen.
	public static string Show()
	{
		System.Text.StringBuilder _out = new System.Text.StringBuilder();
		_out.AppendLine("scene " + SceneManager.GetActiveScene().name);
		if (!WindowManager.Exists())
			return _out.ToString();
		HashSet<Transform> _listed = new HashSet<Transform>();
		WindowID.ID[] _ids = WindowManager.Instance.GetAllWindowIDs();
		BaseWindow[] _windows = WindowManager.Instance.GetAllWindows();
		for (int i = 0; i < _windows.Length; ++i)
		{
			if (_windows[i] == null)
				continue;
			_out.AppendLine("window " + _ids[i] + " (" + Path(_windows[i].transform) + ")");
			foreach (Transform _t in _windows[i].GetComponentsInChildren<Transform>(false))
			{
				TMPro.TMP_Text _tmp = _t.GetComponent<TMPro.TMP_Text>();
				UnityEngine.UI.Text _text = _t.GetComponent<UnityEngine.UI.Text>();
				string _s = _tmp != null ? _tmp.text : _text != null ? _text.text : null;
				if (!string.IsNullOrEmpty(_s))
					_out.AppendLine("  text   " + _t.name + ": " + _s);
				UnityEngine.UI.Image _image = _t.GetComponent<UnityEngine.UI.Image>();
				if (_image != null && _image.sprite != null)
					_out.AppendLine("  image  " + _t.name + ": " + _image.sprite.name);
				DRAVATRO.UI.EventButton _button = _t.GetComponent<DRAVATRO.UI.EventButton>();
				if (_button != null && _listed.Add(_t))
					_out.AppendLine("  button " + Path(_t, true) + (_button.disabled ? " (disabled)" : ""));
			}
		}
		// What else takes a tap or a drag (a pointer handler or a 2D collider), then what else the
		// scene draws (a renderer on, outside the windows and not part of one of those): what a person
		// aims at or follows, with its screen point.
		HashSet<Transform> _touched = new HashSet<Transform>();
		foreach (GameObject _root in Host.Roots)
			foreach (Transform _t in _root.GetComponentsInChildren<Transform>(false))
			{
				bool _touch = !_listed.Contains(_t) && (_t.GetComponent<UnityEngine.EventSystems.IEventSystemHandler>() != null || _t.GetComponent<Collider2D>() != null);
				bool _part = _t.parent != null && _touched.Contains(_t.parent);
				if (_touch || _part)
					_touched.Add(_t);
				Renderer _renderer = _t.GetComponent<Renderer>();
				if (_touch || (!_part && _renderer != null && _renderer.enabled && _t.GetComponentInParent<BaseWindow>() == null))
				{
					Vector2 _point = ScreenPoint(_t.gameObject);
					_out.AppendLine((_touch ? "touch  " : "seen   ") + Path(_t, true) + " at " + (int)_point.x + "," + (int)_point.y);
				}
			}
		return _out.ToString();
	}

	// Runs one typed command; false when the program should end.
	public static bool Command(string i_Line, TextWriter i_Out)
	{
		string[] _words = i_Line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (_words.Length == 0)
			return true;
		string _arg = _words.Length > 1 ? _words[1].Trim() : "";
		switch (_words[0])
		{
			case "quit":
				return false;
			case "wait":
				Host.Wait(float.Parse(_arg, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "show":
				i_Out.Write(Show());
				break;
			case "key":
				KeyCode _key;
				if (Enum.TryParse(_arg, true, out _key))
					Host.Key(_key);
				else
					i_Out.WriteLine("unknown key " + _arg);
				Host.Step(FRAME);
				break;
			case "drag":
				string[] _paths = _arg.Split(' ');
				GameObject _from = Find(_paths[0]);
				string[] _xy = _paths.Length > 1 ? _paths[1].Split(',') : new string[0];
				GameObject _to = _xy.Length == 1 ? Find(_paths[1]) : null;
				if (_from == null || (_to == null && _xy.Length != 2))
					i_Out.WriteLine("nothing at " + _arg);
				else
				{
					System.Globalization.CultureInfo _c = System.Globalization.CultureInfo.InvariantCulture;
					Vector2 _point = _to != null ? ScreenPoint(_to) : new Vector2(float.Parse(_xy[0], _c), float.Parse(_xy[1], _c));
					Host.Drag(_from, ScreenPoint(_from), _point, 5);
				}
				Host.Step(FRAME);
				break;
			case "native":
				string[] _native = _arg.Split(new[] { ' ' }, 3);
				if (_native.Length < 2)
					i_Out.WriteLine("native <object> <method> <message>");
				else
					Host.SendNative(_native[0], _native[1], _native.Length > 2 ? _native[2] : "");
				Host.Step(FRAME);
				break;
			case "tap":
				GameObject _target = Find(_arg);
				if (_target == null)
					i_Out.WriteLine("nothing at " + _arg);
				else
					Host.Tap(_target);
				Host.Step(FRAME);
				break;
			default:
				i_Out.WriteLine("commands: tap <object path>, drag <object path> <target object path or X,Y>, key escape, wait <seconds>, native <object> <method> <message>, show, quit");
				break;
		}
		return true;
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		string _data = args.Length > 0 ? args[0] : System.IO.Path.Combine(Directory.GetCurrentDirectory(), "data");
		Launcher.Start(_data);
		Host.Wait(1f);
		string _line;
		while ((_line = Console.ReadLine()) != null)
		{
			if (!Launcher.Command(_line, Console.Out))
				break;
		}
		// Leaving the program is the device's user leaving the app: it loses focus and pauses.
		Host.Focus(false);
		Host.Pause(true);
		return 0;
	}
}
