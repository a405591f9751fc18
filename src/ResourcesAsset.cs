using System;
using UnityEngine;
using DRAVATRO;
using Object = UnityEngine.Object;

/// <summary>
/// Inspector reference to an asset that is loaded when asked for, from Resources or from a
/// downloaded asset bundle.
///
/// Serialized fields (prefabs and data):
///   m_Path    string. Either a Resources path: relative to a Resources folder, no extension
///             (e.g. "Windows/MessagePopup", loaded with Resources.Load), or an asset-bundle asset
///             name: the asset's project path with its extension, starting with "Assets/"
///             (e.g. "Assets/Art/FX/Resources/fxShuffleRunning.prefab", loaded with
///             AssetBundle.LoadAsset). The "Assets/" prefix is what tells them apart.
///   m_Bundle  string, optional, bundle assets only: the bundle holding the asset (e.g.
///             "generic"); its demo part "&lt;bundle&gt;_includeindemo" is searched too. Left
///             empty, every loaded bundle of DRAVATRO.AssetbundleManager is searched.
///
/// A bundle asset loads only while its bundle is loaded (AssetbundleManager); before that Load
/// gives null and Loadable is false. Nothing is cached here: Resources and the bundles keep their
/// own copies.
/// </summary>
[Serializable]
public class ResourcesAsset
{
	#region Member variables
	private const string BUNDLE_PATH_PREFIX = "Assets/";
	private const string DEMO_BUNDLE_SUFFIX = "_includeindemo";

	public string m_Path = string.Empty;
	public string m_Bundle = string.Empty;
	#endregion

	#region Properties
	/// <summary>
	/// True when the asset can be loaded now: it exists in Resources, or its bundle is loaded and
	/// holds it.
	/// </summary>
	public bool Loadable
	{
		get { return FindAsset<Object>() != null; }
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// The asset as T, or null when it is missing (or its bundle is not loaded). A component type
	/// gives that component of the prefab's root.
	/// </summary>
	public T Load<T>() where T : Object
	{
		if (typeof(Component).IsAssignableFrom(typeof(T)))
		{
			GameObject l_Prefab = FindAsset<GameObject>();
			return l_Prefab != null ? l_Prefab.GetComponent<T>() : null;
		}

		return FindAsset<T>();
	}

	public Object Load()
	{
		return FindAsset<Object>();
	}

	/// <summary>
	/// A new copy of the asset in the scene, or null when the asset is missing.
	/// </summary>
	public T Instantiate<T>() where T : Object
	{
		T l_Asset = Load<T>();
		return l_Asset != null ? Object.Instantiate<T>(l_Asset) : null;
	}

	public T Instantiate<T>(Transform i_Parent, bool i_WorldPositionStays) where T : Object
	{
		T l_Asset = Load<T>();
		return l_Asset != null ? Object.Instantiate<T>(l_Asset, i_Parent, i_WorldPositionStays) : null;
	}

	/// <summary>
	/// The asset's path (m_Path), unique among assets: the key of its PoolManager pool.
	/// </summary>
	public string GetName()
	{
		return m_Path;
	}

	/// <summary>
	/// The asset object's own name, as Unity names a loaded asset: the last segment of the path
	/// without its extension ("Assets/Art/Characters/Shaggy.prefab" and "Characters/Shaggy" both
	/// give "Shaggy"). Computed from the path, without loading.
	/// </summary>
	public string GetObjectName()
	{
		if (string.IsNullOrEmpty(m_Path))
		{
			return string.Empty;
		}

		string l_Name = m_Path.Substring(m_Path.LastIndexOf('/') + 1);
		int l_Extension = l_Name.LastIndexOf('.');
		if (l_Extension > 0)
		{
			l_Name = l_Name.Substring(0, l_Extension);
		}
		return l_Name;
	}
	#endregion

	#region Private Methods
	private bool IsBundleAsset()
	{
		return m_Path.StartsWith(BUNDLE_PATH_PREFIX, StringComparison.Ordinal);
	}

	private T FindAsset<T>() where T : Object
	{
		if (string.IsNullOrEmpty(m_Path))
		{
			return null;
		}

		if (!IsBundleAsset())
		{
			return Resources.Load<T>(m_Path);
		}

		// Without a bundle manager no bundle is loaded; it is not created from here.
		if (!Singleton<AssetbundleManager>.Exists())
		{
			return null;
		}

		AssetbundleManager l_Manager = Singleton<AssetbundleManager>.Instance;
		if (!string.IsNullOrEmpty(m_Bundle))
		{
			T l_Asset = LoadFromBundle<T>(l_Manager.GetAssetBundle(m_Bundle));
			if (l_Asset == null)
			{
				l_Asset = LoadFromBundle<T>(l_Manager.GetAssetBundle(m_Bundle + DEMO_BUNDLE_SUFFIX));
			}
			return l_Asset;
		}

		foreach (AssetbundleManager.LoadedAssetbundle l_Bundle in l_Manager.Bundles.Values)
		{
			if (l_Bundle.m_IsLoaded)
			{
				T l_Asset = LoadFromBundle<T>(l_Bundle.m_AssetBundle);
				if (l_Asset != null)
				{
					return l_Asset;
				}
			}
		}
		return null;
	}

	private T LoadFromBundle<T>(AssetBundle i_Bundle) where T : Object
	{
		if (i_Bundle == null)
		{
			return null;
		}
		return i_Bundle.LoadAsset<T>(m_Path);
	}
	#endregion
}
