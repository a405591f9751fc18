/*
 * Manages the tray's slots, the child GameObjectContainer objects gathered in Awake and ordered
 * left to right by x position. Inserting fills the leftmost empty slot and fires its "IN"
 * animation trigger. Removal empties the slot holding the given object. OnTray_Shown forwards to
 * the OnTrayShown action, to which the manager subscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuzzleTray : MonoBehaviour
{
    public Action OnTrayShown;

    protected List<GameObjectContainer> m_Containers = new List<GameObjectContainer>();

    public int NumberOfContainers
    {
        get
        {
            return m_Containers.Count;
        }
    }

    private void Awake()
    {
        RetreiveContainers();
    }

    public virtual bool InsertItemIntoTray(GameObject i_TrayItem)
    {
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            // Slots are scanned left to right, so the leftmost free slot receives the item.
            if (m_Containers[i].Item == null)
            {
                m_Containers[i].SetItem(i_TrayItem);
                AnimateTrayContainer(i);
                return true;
            }
        }

        // False means every slot already holds an item.
        return false;
    }

    public void RemoveFromTray(GameObject i_TrayItem)
    {
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            if (m_Containers[i].Item == i_TrayItem)
            {
                m_Containers[i].RemoveItem();
                break;
            }
        }
    }

    public bool Contains(GameObject i_TrayItem)
    {
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            if (m_Containers[i].Item == i_TrayItem)
            {
                return true;
            }
        }

        return false;
    }

    protected void RetreiveContainers()
    {
        m_Containers.Clear();

        GameObjectContainer[] t_Containers = GetComponentsInChildren<GameObjectContainer>();

        for (int i = 0; i < t_Containers.Length; ++i)
        {
            m_Containers.Add(t_Containers[i]);
        }

        // The x order fixes which slot counts as first, and so where inserted items go.
        m_Containers = m_Containers.OrderBy(o => o.transform.position.x).ToList();
    }

    protected void AnimateTrayContainer(int i_Index)
    {
        Animator t_Animator = m_Containers[i_Index].GetComponentInChildren<Animator>();

        if (t_Animator != null)
        {
            t_Animator.SetTrigger("IN");
        }
    }

    public void OnTray_Shown()
    {
        if (OnTrayShown != null)
        {
            OnTrayShown();
        }
    }
}
