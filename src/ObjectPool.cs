/*
 * Holds a pooled prefab's free and in-use GameObjects, a buffer size, a reference count and a
 * load-complete callback. Each pool creates its own root GameObject, whose transform is the
 * container.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool
{
	public delegate void OnLoadComplete(string i_Key);
	
	public Transform m_Container;
	public GameObject m_Root;
	public GameObject m_Prefab;
	
	public LinkedList<GameObject> m_FreePooledObjects;
	public LinkedList<GameObject> m_UsePooledObjects;
	
	public int m_AmountToBuffer;
	public int m_Refcount;

    public OnLoadComplete m_OnLoadComplete;

    /// <summary>
    /// Creates the root GameObject as soon as the pool is built, and starts the reference count at
    /// 1.
    /// </summary>
    public ObjectPool()
	{
		m_FreePooledObjects = new LinkedList<GameObject>();
		m_UsePooledObjects = new LinkedList<GameObject>();
		
		m_Root = new GameObject();
		m_Container = m_Root.transform;
		m_Prefab = null;
		m_AmountToBuffer = 0;
		m_Refcount = 1;
        m_OnLoadComplete = null;
    }

	public ObjectPool(int i_AmountToBuffer, OnLoadComplete i_OnLoadComplete) : this()
	{
		m_AmountToBuffer = i_AmountToBuffer;
		m_OnLoadComplete = i_OnLoadComplete;
	}

	/// <summary>
	/// The class is not a MonoBehaviour, so Unity never calls this on its own. Afterwards both
	/// lists are null, and the root is destroyed along with anything under it.
	/// </summary>
	public void OnDestroy()
	{
		m_FreePooledObjects.Clear();
		m_FreePooledObjects = null;
		
		m_UsePooledObjects.Clear();
		m_UsePooledObjects = null;

		Object.Destroy(m_Root);
	}

	public void SetName(string i_Name)
	{
		if (m_Root != null)
			m_Root.name = i_Name;
	}
}
