/*
 * Scrolls a fixed pool of MediaData tiles plus one featured tile, holding entries beyond the pool
 * in two overflow lists. FeedMediaData fills the first free tile or queues the entry on the right
 * list. When the tray relocates a container, each of its tiles pushes its entry onto one list and
 * takes the next from the other, so a small pool moves across a long list. OnContainerOutOfBounds
 * and OnDrag stop scrolling at an end once the list on that side is empty. Tapping a tile disables
 * input on the pool until the opened window's outro.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVATRO;
using UnityEngine;

public class MediaExplorerScroller : ScrollableTray
{
    [SerializeField]
    private MediaData               m_FeaturedMediaItem = null;
    [SerializeField]
    protected List<MediaData>       m_MediaItems = new List<MediaData>();
    protected Rect                  m_CanvasRect;

    /// <summary>
    /// Both lists work as stacks at index 0. For example, with right [E, F], a container at
    /// positive x showing D pushes D to the front of left and takes E, leaving right [F].
    /// </summary>
    private List<Dictionary<string, object>> m_LeftMediaDataOverflow = new List<Dictionary<string, object>>();
    private List<Dictionary<string, object>> m_RightMediaDataOverflow = new List<Dictionary<string, object>>();

    /// <summary>
    /// Free means type NONE, so entries fill tiles in list order and the rest are appended to the
    /// right list in order. An entry whose type stays NONE leaves its tile free, and the next feed
    /// overwrites it.
    /// </summary>
    public virtual void FeedMediaData(Dictionary<string, object> i_MediaData)
    {
        for (int i = 0; i < m_MediaItems.Count; i++)
        {
            if (m_MediaItems[i].m_MediaType == MediaData.eMediaType.NONE)
            {
                m_MediaItems[i].FeedMediaData(i_MediaData);
                return;
            }
        }

        m_RightMediaDataOverflow.Add(i_MediaData);
    }
    /// <summary>
    /// Feeding with true makes the featured tile prefer its "6x12" thumbnail; the overflow code
    /// skips this tile.
    /// </summary>
    public void FeedFeaturedMediaData(Dictionary<string, object> i_MediaData)
    {
        m_FeaturedMediaItem.FeedMediaData(i_MediaData, true);
    }

    /// <summary>
    /// Must run before any feeding, because MediaData.Init supplies the fallback texture and
    /// fetches the components that FeedMediaData writes to. The handlers are assigned, not added,
    /// so they replace earlier ones, and the featured tile gets none.
    /// </summary>
    public virtual void Init(NewMediaExplorer i_MediaExplorer)
    {
        m_CanvasRect = Singleton<WindowManager>.Instance.GetWindowRect();
        m_FeaturedMediaItem.Init(i_MediaExplorer);
        for (int i = 0; i < m_MediaItems.Count; i++)
        {
            m_MediaItems[i].Init(i_MediaExplorer);
            m_MediaItems[i].OnItemTap = new MediaData.ItemTap(DeactivateMediaItems);
            m_MediaItems[i].OnBackFromMedia = new System.Action(ActivateMediaItems);
        }
    }
    /// <summary>
    /// The featured tile is left as it is.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < m_MediaItems.Count; i++)
            m_MediaItems[i].Clear();
        m_LeftMediaDataOverflow.Clear();
        m_RightMediaDataOverflow.Clear();
    }

    /// <summary>
    /// When the list on a container's side is empty, all containers are pulled back so the
    /// neighbour's edge meets the canvas edge, instead of wrapping. For example, with a canvas 1000
    /// wide, a next container at x -300 and spacing 200, the adjustment is -400, which is greater
    /// than -500, so every container moves by 100.
    /// </summary>
    protected override void OnContainerOutOfBounds(TrayItemContainer i_ItemContainer, int i_ContainerIndex)
    {
        bool skipContinerShift = true;
        float containerBound = 0;
        float adjustment = 0;

        //Move Right
        if (i_ItemContainer.transform.position.x > 0 && m_LeftMediaDataOverflow.Count == 0 &&
            i_ItemContainer.GetComponentInChildren<MediaData>() != m_FeaturedMediaItem)
        {
            skipContinerShift = false;
            m_UpdateDelta = false;

            adjustment = NextContainer(i_ContainerIndex).transform.position.x - NextContainer(i_ContainerIndex).NextContainerSpacing / 2;

            if (adjustment > -m_CanvasRect.width / 2)
                containerBound = adjustment + m_CanvasRect.width / 2;
        }
        //Move Left
        else if (i_ItemContainer.transform.position.x < 0 && m_RightMediaDataOverflow.Count == 0 &&
                i_ItemContainer.GetComponentInChildren<MediaData>() != m_FeaturedMediaItem)
        {
            skipContinerShift = false;
            m_UpdateDelta = false;

            adjustment = PreviousContainer(i_ContainerIndex).transform.position.x + PreviousContainer(i_ContainerIndex).PreviousContainerSpacing / 2;

            if (adjustment < m_CanvasRect.width / 2)
                containerBound = adjustment - m_CanvasRect.width / 2;
        }

        // A bound of zero means the edge is already past the canvas half-width, so nothing moves.
        if (containerBound != 0)
        {
            for (int i = 0; i < m_Containers.Count; i++)
                m_Containers[i].transform.localPosition -= new Vector3(containerBound, 0, 0);
        }

        // The base wrap happens only when neither branch matched: the featured container, x
        // exactly 0, or entries still waiting on that side.
        if (skipContinerShift)
            base.OnContainerOutOfBounds(i_ItemContainer, i_ContainerIndex);
    }

    /// <summary>
    /// With both lists empty, every entry fits in the pool, so relocation leaves tile data alone.
    /// </summary>
    protected override void OnRelocateContainer(TrayItemContainer i_ItemContainer)
    {
        if (m_LeftMediaDataOverflow.Count == 0 && m_RightMediaDataOverflow.Count == 0)
            return;

        List<MediaData> containerItems = i_ItemContainer.GetComponentsInChildren<MediaData>().ToList();

        for (int i = 0; i < containerItems.Count; i++)
        {
            if (containerItems[i] != m_FeaturedMediaItem)
            {
                //Relocate Left
                if (i_ItemContainer.transform.position.x > 0)
                {
                    if (containerItems[i].RawMediaData != null)
                    {
                        m_LeftMediaDataOverflow.Insert(0, containerItems[i].RawMediaData);
                        containerItems[i].Clear();
                    }
                    // If the other list is empty, the tile stays cleared with type NONE.
                    if (m_RightMediaDataOverflow.Count > 0)
                    {
                        containerItems[i].FeedMediaData(m_RightMediaDataOverflow[0]);
                        m_RightMediaDataOverflow.RemoveAt(0);
                    }
                }
                //Relocate Right
                else
                {
                    if (containerItems[i].RawMediaData != null)
                    {
                        m_RightMediaDataOverflow.Insert(0, containerItems[i].RawMediaData);
                        containerItems[i].Clear();
                    }
                    if (m_LeftMediaDataOverflow.Count > 0)
                    {
                        containerItems[i].FeedMediaData(m_LeftMediaDataOverflow[0]);
                        m_LeftMediaDataOverflow.RemoveAt(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tests each container's x after this drag's delta against the collider bounds. For one
    /// leaving with an empty list on its side, the drag is blocked if either neighbour's edge is
    /// still within half the canvas width. One blocking container cancels the whole drag.
    /// </summary>
    protected override void OnDrag(UnityEngine.EventSystems.PointerEventData i_EventData)
    {
        bool preventDrag = false;
        for (int i = 0; i < m_Containers.Count; i++)
        {
            Bounds containerBounds = m_Collider.bounds;
            if (!containerBounds.Contains(new Vector3(m_Containers[i].transform.position.x + i_EventData.delta.x,
                                                    m_Containers[i].transform.position.y,
                                                    m_Collider.bounds.center.z)))
            {
                if (m_Containers[i].transform.position.x > 0 && m_LeftMediaDataOverflow.Count == 0
                    || m_Containers[i].transform.position.x < 0 && m_RightMediaDataOverflow.Count == 0)
                {
                    float adjustment = 0;

                    adjustment = NextContainer(i).transform.position.x - NextContainer(i).NextContainerSpacing / 2;
                    if (adjustment > -m_CanvasRect.width / 2)
                    {
                        preventDrag = true;
                        continue;
                    }

                    adjustment = PreviousContainer(i).transform.position.x + PreviousContainer(i).PreviousContainerSpacing / 2;
                    if (adjustment < m_CanvasRect.width / 2)
                    {
                        preventDrag = true;
                        continue;
                    }
                }
            }
        }
        if (!preventDrag)
            base.OnDrag(i_EventData);
    }

	protected void ActivateMediaItems()
	{

        ToggleMediaItems(true);
	}

	/// <summary>
	/// An empty tile opens no window and gets no outro, so input stays on in that case.
	/// </summary>
	protected void DeactivateMediaItems(MediaData i_MediaData)
	{
		if (i_MediaData.m_MediaType != MediaData.eMediaType.NONE)
			ToggleMediaItems(false);
	}

	/// <summary>
	/// Only pooled tiles are toggled; the featured tile keeps its input.
	/// </summary>
	private void ToggleMediaItems(bool i_Activate)
	{
		for (int i = 0; i < m_MediaItems.Count; i++)
		{
			m_MediaItems[i].GetComponent<FingerInput>().enabled = i_Activate;
		}
	}
}
