/*
 * Caches the window rect, initializes each media item with the explorer, links its tap and back
 * callbacks to deactivating and reactivating the item set, and then hides the scroller.
 */
using DRAVATRO;
using UnityEngine;
using UnityEngine.EventSystems;

public class ComicsMediaExplorerScroller : MediaExplorerScroller
{
    #region Public 

    public override void Init(NewMediaExplorer i_MediaExplorer)
    {
        m_CanvasRect = Singleton<WindowManager>.Instance.GetWindowRect();
        for (int i = 0; i < m_MediaItems.Count; i++)
        {
            m_MediaItems[i].Init(i_MediaExplorer);
            m_MediaItems[i].OnItemTap = DeactivateMediaItems;
            m_MediaItems[i].OnBackFromMedia = ActivateMediaItems;
        }
        this.gameObject.SetActive(false);
    }
    #endregion
}
