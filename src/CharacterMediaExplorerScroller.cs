/*
 * Specializes the media scroller for character entries. On start, each item's tap and back
 * callbacks are linked to deactivating and reactivating the item set, and then the scroller hides
 * itself. Titles naming a character are replaced with localized names. Containers that leave the
 * collider are pulled back, and drags that would push any container outside are dropped.
 */
using DRAVATRO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterMediaExplorerScroller : MediaExplorerScroller
{
    #region Public 
    protected override void Start()
    {
        base.Start();
        for (int i = 0; i < m_MediaItems.Count; i++)
        {
            m_MediaItems[i].OnItemTap = DeactivateMediaItems;
            m_MediaItems[i].OnBackFromMedia = ActivateMediaItems;
        }
        // Hidden right after wiring, so it stays inactive until something else activates it.
        this.gameObject.SetActive(false);
    }

    public override void FeedMediaData(Dictionary<string, object> i_MediaData)
    {
        base.FeedMediaData(i_MediaData);

        for (int i = 0; i < m_MediaItems.Count; ++i)
        {
            for (int j = 0; j < CharacterBioWindow.CHARACTER_NAMES.Length; ++j)
            {
                // Every name is tested, so when a title contains several names, the last match in
                // CHARACTER_NAMES sets the Title.
                if(m_MediaItems[i].m_Title.Contains(CharacterBioWindow.CHARACTER_NAMES[j]))
                {
                    m_MediaItems[i].Title = Singleton<LocalizationManager>.Instance.GetString(CharacterBioWindow.GetNameLocID(CharacterBioWindow.CHARACTER_NAMES[j]));
                }
            }
        }
    }

    #endregion

    #region Protected
    protected override void OnContainerOutOfBounds(TrayItemContainer i_ItemContainer, int i_ContainerIndex)
    {
        // Delta is the gap between the container's x and the nearer collider edge at plus or minus
        // extents.x. With extents.x 5 and a container at x 7, delta is 2 and every container moves
        // 2 left. At exactly x 0, delta stays 0 and nothing moves.
        float delta = 0.0f;
        m_UpdateDelta = false;
        if(i_ItemContainer.transform.position.x > 0.0f)
        {
            delta = i_ItemContainer.transform.position.x - m_Collider.bounds.extents.x;       
        }
        else if (i_ItemContainer.transform.position.x < 0.0f)
        { 
            delta = i_ItemContainer.transform.position.x + m_Collider.bounds.extents.x;
        }

        for (int j = 0; j < m_Containers.Count; ++j)
        {
            m_Containers[j].transform.localPosition -= new Vector3(delta, 0, 0);
        }
    }

    protected override void OnDrag(PointerEventData i_EventData)
    {
        bool dragging = false;
        for (int i = 0; i < m_Containers.Count; i++)
        {
            var collider = m_Collider.bounds;
            // The bounds test uses the collider's own z, so only each container's x after the drag
            // delta, and its current y, decide. If any one container would end up outside, the
            // whole drag is skipped below.
            if (!collider.Contains(new Vector3(m_Containers[i].transform.position.x+ i_EventData.delta.x, m_Containers[i].transform.position.y, m_Collider.bounds.center.z)))
            {
                dragging = true;
            }
        }
        if(!dragging)
        {
            base.OnDrag(i_EventData);
        }
    }
    #endregion
}
