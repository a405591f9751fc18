/*
 * Tray that fills its containers in forward or reversed order and parks items that don't fit in a
 * spare list until Refill moves them into emptied containers. It can reveal containers all at
 * once, or one by one as a timed wave that ends by raising OnTrayShown. It can also hide a single
 * card or every empty one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HiddenObjectTray : Tray
{
    private List<TrayItem> m_SpareTrayItems = new List<TrayItem>();
    
    public System.Action OnTrayShown;

    public override bool InsertItemIntoTray(TrayItem i_TrayItem)
    {
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            // With m_IsInverted set, the walk starts at the last container, so with 4 containers i
            // = 0 checks index 3.
            int index = m_IsInverted ? m_Containers.Count - 1 - i : i;
            if (m_Containers[index].Item == null)
            {
                m_Containers[index].SetItem(i_TrayItem, true);
                ((HiddenObjectTrayItem)i_TrayItem).m_IsInTray = true;
                return true;
            }
        }
        // The tray is full: the item is kept for Refill and moved far out of view to (1000, 1000,
        // 0).
        m_SpareTrayItems.Add(i_TrayItem);
        i_TrayItem.transform.position = new Vector3(1000, 1000, 0);
        return false;
    }

    public void Refill()
    {
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            int index = m_IsInverted ? m_Containers.Count - 1 - i : i;
            if (m_Containers[index].Item == null && m_SpareTrayItems.Count > 0)
            {
                // InsertItemIntoTray takes the first empty container in the same walk order, which
                // is this index because the earlier ones were just filled. For example, if
                // container 1 is empty and the spares are [A, B], A goes there and B stays.
                InsertItemIntoTray(m_SpareTrayItems[0]);
                m_Containers[index].Show();
                m_SpareTrayItems.RemoveAt(0);
            }
        }
    }

    public override void Show()
    {
        base.Show();
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            m_Containers[i].Show();
        }
    }

    public void Show(bool i_UseWavePattern = true)
    {
        if (i_UseWavePattern)
        {
            StartCoroutine(ShowUsingWavePattern());
        }
        else
        {
            ((Tray)this).Show();
        }
    }

    public void DirectShow()
    {
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            m_Containers[i].DirectShow();
        }
    }

    public void ClearCard(TrayItem i_Item)
    {
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            if (m_Containers[i].Item == i_Item)
            {
                m_Containers[i].Hide();
                break;
            }
        }
    }

    protected virtual void ClearCards()
    {
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            if (m_Containers[i].Item == null)
            {
                m_Containers[i].Hide();
            }
        }
    }

    IEnumerator ShowUsingWavePattern()
    {
        base.Show();
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            m_Containers[i].Show();
            yield return new WaitForSeconds(0.1f);
        }

        // With 5 containers, OnTrayShown fires about 5 × 0.1 + 0.5 = 1.0 seconds after the wave
        // starts.
        yield return new WaitForSeconds(0.5f);

        if (OnTrayShown != null)
        {
            OnTrayShown();
        }
    }
}
