using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using DRAVATRO;
using CutsceneSystem;

/// <summary>
/// Pools of reusable objects, one ObjectPool per key. A pool made by AddPrefabToPool is keyed by
/// the asset's GetName(); cutscene characters are asked for by their name ("Shaggy", a villain's
/// name) and get their pool on first use, from the CutsceneManager's character assets whose
/// GetObjectName() is that name.
/// An object handed out is active and keeps the prefab's name (no "(Clone)"); it is sent the
/// message PoolOnStart. PoolObject sends it PoolOnDestroy, deactivates it and puts it back under
/// its pool's root. The messages reach every component of the object that has a method of that
/// name, public or not; objects without one are fine.
/// Pool roots live under this object (or under the parent given to AddPrefabToPool), so the pools
/// go away with the scene that holds them.
/// </summary>
public class PoolManager : Singleton<PoolManager>
{
	#region Member variables
	private const string MSG_POOL_ON_START = "PoolOnStart";
	private const string MSG_POOL_ON_DESTROY = "PoolOnDestroy";

	private Dictionary<string, ObjectPool> m_Pools = new Dictionary<string, ObjectPool>();
	#endregion

	#region Unity methods
	public override void OnDestroy()
	{
		base.OnDestroy();

		foreach (ObjectPool l_Pool in m_Pools.Values)
		{
			l_Pool.OnDestroy();
		}
		m_Pools.Clear();
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Makes the asset's pool, keyed by i_Prefab.GetName(), with i_Count inactive copies ready.
	/// Adding an asset that already has a pool only counts one more user. An asset that cannot
	/// be loaded yet (its bundle is not loaded) gets no pool.
	/// </summary>
	public void AddPrefabToPool(ResourcesAsset i_Prefab, Transform i_Parent = null, int i_Count = 1)
	{
		if (i_Prefab == null || string.IsNullOrEmpty(i_Prefab.GetName()))
		{
			return;
		}

		ObjectPool l_Pool = GetLivePool(i_Prefab.GetName());
		if (l_Pool != null)
		{
			++l_Pool.m_Refcount;
			return;
		}

		CreatePool(i_Prefab.GetName(), i_Prefab, i_Parent, i_Count);
	}

	/// <summary>
	/// A free object of the pool, or a new copy when none is free. With i_OnlyPooled no copy is
	/// made and null is returned when none is free. Null for an unknown key.
	/// </summary>
	public GameObject GetObjectForType(string i_ObjectType, bool i_OnlyPooled)
	{
		ObjectPool l_Pool = GetPool(i_ObjectType);
		if (l_Pool == null)
		{
			return null;
		}

		RemoveDestroyed(l_Pool.m_UsePooledObjects);

		GameObject l_Object = null;
		while (l_Object == null && l_Pool.m_FreePooledObjects.Count > 0)
		{
			// Free objects destroyed with something they were parented to are dropped here.
			l_Object = l_Pool.m_FreePooledObjects.First.Value;
			l_Pool.m_FreePooledObjects.RemoveFirst();
		}

		if (l_Object == null)
		{
			if (i_OnlyPooled)
			{
				return null;
			}
			l_Object = CreateObject(l_Pool);
		}

		l_Pool.m_UsePooledObjects.AddLast(l_Object);
		l_Object.SetActive(true);
		SendPoolMessage(l_Object, MSG_POOL_ON_START);

		return l_Object;
	}

	public GameObject GetObjectForType(string i_ObjectType, Vector3 i_Position)
	{
		GameObject l_Object = GetObjectForType(i_ObjectType, false);
		if (l_Object != null)
		{
			l_Object.transform.position = i_Position;
		}
		return l_Object;
	}

	public GameObject GetObjectForType(string i_ObjectType, Vector3 i_Position, Quaternion i_Rotation, bool i_OnlyPooled)
	{
		GameObject l_Object = GetObjectForType(i_ObjectType, i_OnlyPooled);
		if (l_Object != null)
		{
			l_Object.transform.position = i_Position;
			l_Object.transform.rotation = i_Rotation;
		}
		return l_Object;
	}

	/// <summary>
	/// Gives an object handed out by GetObjectForType back to its pool. Objects that did not come
	/// from a pool, or are already back, are left as they are.
	/// </summary>
	public void PoolObject(GameObject i_Object)
	{
		if (i_Object == null)
		{
			return;
		}

		foreach (ObjectPool l_Pool in m_Pools.Values)
		{
			if (l_Pool.m_UsePooledObjects.Remove(i_Object))
			{
				SendPoolMessage(i_Object, MSG_POOL_ON_DESTROY);
				i_Object.SetActive(false);
				if (l_Pool.m_Root != null)
				{
					i_Object.transform.SetParent(l_Pool.m_Container);
					l_Pool.m_FreePooledObjects.AddLast(i_Object);
				}
				else
				{
					// The pool's root is gone (its parent was unloaded): nothing to keep it in.
					Destroy(i_Object);
				}
				return;
			}
		}
	}
	#endregion

	#region Private Methods
	private ObjectPool GetPool(string i_ObjectType)
	{
		if (string.IsNullOrEmpty(i_ObjectType))
		{
			return null;
		}

		ObjectPool l_Pool = GetLivePool(i_ObjectType);
		if (l_Pool != null)
		{
			return l_Pool;
		}

		ResourcesAsset l_Character = FindCharacterAsset(i_ObjectType);
		if (l_Character != null)
		{
			return CreatePool(i_ObjectType, l_Character, null, 0);
		}
		return null;
	}

	/// <summary>
	/// The pool of that key, unless its root was destroyed (then it is forgotten).
	/// </summary>
	private ObjectPool GetLivePool(string i_Key)
	{
		ObjectPool l_Pool;
		if (m_Pools.TryGetValue(i_Key, out l_Pool))
		{
			if (l_Pool.m_Root != null)
			{
				return l_Pool;
			}
			m_Pools.Remove(i_Key);
		}
		return null;
	}

	private ObjectPool CreatePool(string i_Key, ResourcesAsset i_Asset, Transform i_Parent, int i_Count)
	{
		GameObject l_Prefab = i_Asset.Load<GameObject>();
		if (l_Prefab == null)
		{
			return null;
		}

		ObjectPool l_Pool = new ObjectPool(i_Count, null);
		l_Pool.SetName(i_Key);
		l_Pool.m_Container.SetParent(i_Parent != null ? i_Parent : transform, false);
		l_Pool.m_Prefab = l_Prefab;
		m_Pools.Add(i_Key, l_Pool);

		for (int i = 0; i < i_Count; ++i)
		{
			GameObject l_Object = CreateObject(l_Pool);
			l_Object.SetActive(false);
			l_Pool.m_FreePooledObjects.AddLast(l_Object);
		}

		return l_Pool;
	}

	private GameObject CreateObject(ObjectPool i_Pool)
	{
		GameObject l_Object = Instantiate(i_Pool.m_Prefab, i_Pool.m_Container);
		l_Object.name = i_Pool.m_Prefab.name;
		return l_Object;
	}

	/// <summary>
	/// The cutscene character asset of that name, if a CutsceneManager is running and the asset
	/// can be loaded now.
	/// </summary>
	private ResourcesAsset FindCharacterAsset(string i_Name)
	{
		if (!Singleton<CutsceneManager>.Exists() || Singleton<CutsceneManager>.Instance.Resources == null)
		{
			return null;
		}

		ResourcesAsset[] l_Assets = Singleton<CutsceneManager>.Instance.Resources.CharactersResourcesAssets;
		if (l_Assets == null)
		{
			return null;
		}

		for (int i = 0; i < l_Assets.Length; ++i)
		{
			if (l_Assets[i] != null && l_Assets[i].GetObjectName() == i_Name && l_Assets[i].Loadable)
			{
				return l_Assets[i];
			}
		}
		return null;
	}

	private static void RemoveDestroyed(LinkedList<GameObject> i_List)
	{
		LinkedListNode<GameObject> l_Node = i_List.First;
		while (l_Node != null)
		{
			LinkedListNode<GameObject> l_Next = l_Node.Next;
			if (l_Node.Value == null)
			{
				i_List.Remove(l_Node);
			}
			l_Node = l_Next;
		}
	}

	/// <summary>
	/// SendMessage without requiring a receiver: calls the parameterless method of that name
	/// (the most derived one, public or not) on each MonoBehaviour of the object.
	/// </summary>
	private static void SendPoolMessage(GameObject i_Object, string i_Message)
	{
		MonoBehaviour[] l_Behaviours = i_Object.GetComponents<MonoBehaviour>();
		for (int i = 0; i < l_Behaviours.Length; ++i)
		{
			for (Type l_Type = l_Behaviours[i].GetType(); l_Type != null && l_Type != typeof(MonoBehaviour); l_Type = l_Type.BaseType)
			{
				MethodInfo l_Method = l_Type.GetMethod(i_Message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (l_Method != null)
				{
					l_Method.Invoke(l_Behaviours[i], null);
					break;
				}
			}
		}
	}
	#endregion
}
