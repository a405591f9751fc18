using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DRAVATRO.Window;

namespace DRAVATRO
{
	public class WindowManager : Singleton<WindowManager>
	{	
		public Material m_ButtonMaterial;

		// States.
		private bool m_DisableBackButton;
		private int m_NbWindows;

		// Windows.
		private List<WindowInfo> m_WindowsList = new List<WindowInfo>();
		private Dictionary<string, Action> m_LoadedCallbacks = new Dictionary<string, Action>();
		private Transform m_WindowRoot;
		private WindowInfos m_WindowInfos;
		
		// Systems.
		private EventSystem m_EventSystem;	
		
		// Cameras & Canvas.
		private Camera		m_CameraUI;
		private Canvas		m_RootCanvas;	
		public Camera		UICamera
		{
			get { return m_CameraUI; }
		}
		
		public Canvas		RootCanvas
		{
			get {return m_RootCanvas;}
		}
		
		public List<WindowID.ID> ActiveWindows
		{
			get
			{
				List<WindowID.ID> toReturn = new List<WindowID.ID>();
				for (int i = 0; i < m_WindowsList.Count; ++i)
				{
					// The loading window is left out of this list but still counted by the other
					// lookups.
					if (m_WindowsList[i].m_ID != WindowID.ID.LoadingWindow)
						toReturn.Add(m_WindowsList[i].m_ID);
				}
				return toReturn;
			}
		}
		
		public override void Awake()
		{
			base.Awake();
							
			m_WindowInfos	= Resources.Load<WindowInfos>("Windows/WindowInfos");
			// Create the root canvas to hold all your UI elements
			GameObject goRootCanvas = Resources.Load<GameObject>("Windows");
			if(goRootCanvas != null)
			{
				GameObject pRootCanvas = Instantiate(goRootCanvas); // create the object as a copy in the scene
				pRootCanvas.name = goRootCanvas.name;
				DontDestroyOnLoad(pRootCanvas); // this object is the root
				m_WindowRoot = pRootCanvas.GetComponent<RectTransform>(); // get the transform
				m_EventSystem = m_WindowRoot.GetComponentInChildren<EventSystem>();
				m_RootCanvas = m_WindowRoot.GetComponent<Canvas>();
		
				// Get the UI Camera
				m_CameraUI = m_RootCanvas.worldCamera;
				// Screens narrower than about 16:9 switch the root canvas to camera space.
				if ((float) Screen.width/(float) Screen.height < 1.78f)
				{
					Canvas goCanvas = pRootCanvas.GetComponent<Canvas>();
					if(goCanvas != null)
					{
						goCanvas.renderMode = RenderMode.ScreenSpaceCamera;
					}
				}
				
			}
		}
		
		// Use this for initialization
		void Start ()
		{
		
		}
		
		// Update is called once per frame
		void Update ()
		{
			// The back key goes to windows from the topmost down, and stops at the first that
			// reports it handled it; it is ignored while a loading window is open.
			if (Input.GetKeyDown(KeyCode.Escape) && !m_DisableBackButton && WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow) == null)
			{
				for(int i = m_WindowsList.Count - 1; i >= 0; i--)
				{
					if(m_WindowsList[i].m_Window.OnBackButton())
					{
						break;
					}
				}
			}
		}
		
		// Instantiate a window.
		public void AddWindow(WindowID.ID i_ID, Action i_WindowLoaded = null)
		{
			AddWindow(i_ID, -1, i_WindowLoaded);
		}
		
		public void AddWindow(WindowID.ID i_ID, int i_Layer, Action i_WindowLoaded = null)
		{
			// Back is blocked while loading; the resource callback re-enables it even when the
			// asset is missing.
			m_DisableBackButton = true;
			
			// The load key packs id, layer and a running counter, e.g. id 3, layer -1, counter 7
			// gives "3;-1;7", so two loads of the same window never collide in the callback
			// dictionary.
			string _loadID = (int)i_ID + ";" + i_Layer + ";" + m_NbWindows++;
			if(i_WindowLoaded != null)
			{
				m_LoadedCallbacks.Add(_loadID, i_WindowLoaded);
			}
			// The resource is loaded synchronously, so the callback and the loaded action run
			// before this call returns.
			GetResourceCallback(_loadID, m_WindowInfos.GetWindow(i_ID));
		}
		
		// Close a window.
		// Instant - When wait for transition is important quick closing is favored.
		public void RemoveWindow(BaseWindow i_Window)
		{
			RemoveWindowInternal(GetWindowInfo(i_Window));
		}
		
		public void RemoveWindow(WindowID.ID i_ID, bool i_Instant = false)
		{
			RemoveWindowInternal(GetWindowInfo(i_ID), i_Instant);
		}

		public void RemoveWindows(WindowID.ID i_ID)
		{
			RemoveWindowsInternal(GetWindowInfos(i_ID));
		}
		
		// Remove the window internal when transition is completed.
		public void FinalizeRemoveWindow(BaseWindow i_Window)
		{
			// Searches from the top; does nothing if the window was already removed by
			// RemoveWindow.
			for (int i = m_WindowsList.Count - 1; i >= 0; --i)
			{
				if (m_WindowsList[i].m_Window == i_Window)
				{
					m_WindowsList.RemoveAt(i);
					break;
				}
			}
		}
	
		// Return a window reference.
		public BaseWindow GetWindow(WindowID.ID i_ID)
		{
			WindowInfo _pInfo = GetWindowInfo(i_ID);
			return _pInfo != null ? _pInfo.m_Window : null;
		}
		
		public BaseWindow[] GetWindows(WindowID.ID i_ID)
		{	
			return GetWindowsInternal(i_ID);
		}
		
		public BaseWindow[] GetAllWindows()
		{
			BaseWindow[] returnType = new BaseWindow[m_WindowsList.Count];
			for(int i = 0; i < m_WindowsList.Count; ++i)
				returnType[i] = m_WindowsList[i].m_Window;
			return returnType;
		}
		
		public WindowID.ID[] GetAllWindowIDs()
		{
			WindowID.ID[] returnType = new WindowID.ID[m_WindowsList.Count];
			for (int i = 0; i < m_WindowsList.Count; ++i)
				returnType[i] = m_WindowsList[i].m_ID;
			return returnType;
		}
		
		// Set the layer for the window.
		public void SetLayer(BaseWindow i_Window, int i_Layer)
		{
			SetLayerInternal(GetWindowInfo(i_Window), i_Layer);
		}
		
		public void SetLayer(WindowID.ID i_ID, int i_Layer)
		{
			SetLayerInternal(GetWindowInfo(i_ID), i_Layer);
		}
		
		public bool WindowOpen(params WindowID.ID[] i_IDs)
		{
			for (int i = 0; i < m_WindowsList.Count; ++i)
			{
				for (int m = 0; m < i_IDs.Length; ++m)
				{
					if (m_WindowsList[i].m_ID == i_IDs[m])
						return true;
				}
			}
			return false;
		}
		
		public void ActivateInput(bool i_Activate = true)
		{
			m_EventSystem.enabled = i_Activate;
			GenericFunctions.ActivateAllTouches(i_Activate);
		}
		
		public Rect GetWindowRect()
		{
			return this.RootCanvas.GetComponent<RectTransform>().rect;
		}
		
		//-----------------------------------------------------
		// Private.
		//-----------------------------------------------------
		
		// Set the layer for the window.
		private void SetLayerInternal(WindowInfo i_Info, int i_Layer)
		{
			i_Info.m_Layer = i_Layer;
			// Update the layers.
			UpdateLayers();
		}
		
		private BaseWindow[] GetWindowsInternal(WindowID.ID i_ID)
		{
			List<WindowInfo> _infoToReturn = GetWindowInfos(i_ID);
			BaseWindow[] _arrayToReturn = new BaseWindow[_infoToReturn.Count];
			for (int i = 0; i < _infoToReturn.Count; ++i)
			{
				_arrayToReturn[i] = _infoToReturn[i].m_Window;
			}
			return _arrayToReturn;
		}
		
		// Remove a window.
		private void RemoveWindowInternal(WindowInfo i_Info, bool i_Instant = false)
		{
			if (i_Info != null)
			{
				i_Info.m_Window.Close(i_Instant);
				// The entry is dropped right away, so lookups no longer see a window that is still
				// running its close transition.
				m_WindowsList.Remove(i_Info);
			}
		}
		
		// Remove a list of windows.
		private void RemoveWindowsInternal(List<WindowInfo> i_Infos)
		{
			for (int i = i_Infos.Count - 1; i >= 0; --i)
			{
				i_Infos[i].m_Window.Close(false);
				m_WindowsList.Remove(i_Infos[i]);
			}
		}
		
		// Return the window info based on the window reference.
		private WindowInfo GetWindowInfo(BaseWindow i_Window)
		{
			// Searching from the end returns the topmost match first.
			for (int i = m_WindowsList.Count - 1; i >= 0; --i)
			{
				if (m_WindowsList[i].m_Window == i_Window)
					return m_WindowsList[i];
			}
			return null;
		}

		// Return the window info based on the window ID.
		private WindowInfo GetWindowInfo(WindowID.ID i_ID)
		{
			// When several windows share an id, the topmost one is returned.
			for (int i = m_WindowsList.Count - 1; i >= 0; --i)
			{
				if (m_WindowsList[i].m_ID == i_ID)
					return m_WindowsList[i];
			}
			return null;
		}
		
		// Return the window info based on the window ID.
		private List<WindowInfo> GetWindowInfos(WindowID.ID i_ID)
		{
			List<WindowInfo> pReturn = new List<WindowInfo>();
			for (int i = m_WindowsList.Count - 1; i >= 0; --i)
			{
				if (m_WindowsList[i].m_ID == i_ID)
					pReturn.Add(m_WindowsList[i]);
			}
			return pReturn;
		}
				
		// Callback when resource loaded.
		private void GetResourceCallback(string i_LoadID, UnityEngine.Object i_Ressource)
		{
			m_DisableBackButton = false;
			// Get the id.
			string[] _param	= i_LoadID.Split(';');
			int _id = int.Parse(_param[0]);
			int _layer = int.Parse(_param[1]);
			// Load the window if we got a ressource to load.
			if(i_Ressource != null)
			{
				GameObject _pWindow = (GameObject)GameObject.Instantiate(i_Ressource);
				_pWindow.name = i_Ressource.name;
				// Setup transform and the grid dimension.
				SetupWindow(_pWindow, (WindowID.ID)_id, _layer);
				// The action runs only when a window was actually created; with a null resource it
				// stays in the dictionary.
				if(m_LoadedCallbacks.ContainsKey(i_LoadID))
				{
					m_LoadedCallbacks[i_LoadID]();
					m_LoadedCallbacks.Remove(i_LoadID);
				}
			}
		}
		
		// Setup the newly added window.
		private void SetupWindow(GameObject i_Obj, WindowID.ID i_ID, int i_Layer)
		{
			// Create an entry for the window and setup the root.
			WindowInfo _info		= new WindowInfo();
			_info.m_Window			= i_Obj.GetComponent<BaseWindow>();
			_info.m_Transform		= i_Obj.GetComponent<RectTransform>();
			_info.m_ID				= i_ID;
			// A layer of -1 means "use the window's own default layer".
			_info.m_Layer			= i_Layer == -1 ? _info.m_Window.GetLayer() : i_Layer;
			_info.m_TimeCreated		= Time.realtimeSinceStartup;
			float _SizeZ = 0;
			
			// Breadth-first walk over the whole hierarchy to find the deepest child z, which
			// becomes the window's depth size.
			List<Transform> _pTraverseList = new List<Transform>();
			_pTraverseList.Add(i_Obj.transform);
			while(_pTraverseList.Count > 0)
			{
				if (_pTraverseList[0].localPosition.z > _SizeZ)
					_SizeZ = _pTraverseList[0].localPosition.z;
				for (int i = 0; i < _pTraverseList[0].childCount; ++i)
				{
					_pTraverseList.Add(_pTraverseList[0].GetChild(i));
				}
				_pTraverseList.RemoveAt(0);
			}
			_info.m_Size = _SizeZ;
			
			// Added before layering so UpdateLayers sorts and positions the new window too.
			m_WindowsList.Add(_info);
			
			// Setup the object.
			_info.m_Transform.SetParent(m_WindowRoot);
			_info.m_Transform.anchoredPosition = Vector2.zero;
			// Zero size delta with the anchors makes the window fill the root, assuming stretch
			// anchors on the prefab.
			_info.m_Transform.sizeDelta	= Vector2.zero;
			_info.m_Transform.localScale = Vector3.one;

			// Update layers to set _info at the correct layer and sorting order.
			UpdateLayers();
		}
		
		// Update the window manager layers, which will also update the layers of the windows.
		private void UpdateLayers()
		{	
			// Sort the windows by layer/time created.
			m_WindowsList.Sort(SortWindows);

			// First pass totals all window sizes, e.g. sizes 2, 5 and 1 give 8.
			float _FontDest = 0;
			// Now set the order.
			for (int _i = 0; _i < m_WindowsList.Count; _i++)
			{
				// Sibling index follows the sorted order so higher layers and newer windows draw
				// on top.
				m_WindowsList[_i].m_Transform.SetSiblingIndex(_i); // Make sure the sibling order is correct.
				_FontDest += m_WindowsList[_i].m_Size;
			}
			
			// Second pass gives each window the summed size of those above it as z, so with sizes
			// 2, 5, 1 the z values are 6, 1 and 0 and later windows sit nearer.
			for (int _i = 0; _i < m_WindowsList.Count; _i++)
			{
				_FontDest -= m_WindowsList[_i].m_Size;
				m_WindowsList[_i].m_Transform.localPosition = new Vector3(0, 0, _FontDest);
			}
		}
		
		// Sorting method.
		// Should return less than zero if left is less than right, zero if they are equal,
		// or greater than zero if left is greater than right.
		private int SortWindows(WindowInfo i_A, WindowInfo i_B)
		{
			int _compareDiff = i_A.m_Layer - i_B.m_Layer;
			// Different layers, so sort by layer value.
			if (_compareDiff != 0)
				return _compareDiff;
			
			// Hard to return zero here.
			return (int)Mathf.Sign(i_A.m_TimeCreated - i_B.m_TimeCreated);
		}
	}
}
