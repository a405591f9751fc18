/*
 * Tray item that, when removed, hides its parent container and reports once through
 * OnTrayItemDoneRemoving after the container's animation callback. Being taken out of a container
 * destroys its GameObject.
 */
using UnityEngine;

/// <summary>
/// Class to inherit to create tray items for Hidden Object minigame
/// </summary>
public class HiddenObjectTrayItem : TrayItem
{
    public delegate void ItemIsDoneRemoving(HiddenObjectTrayItem hiddenObjectTrayItem);

    public bool m_IsInTray;
    public ItemIsDoneRemoving OnTrayItemDoneRemoving;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void Remove()
    {
        TrayItemContainer container = GetComponentInParent<TrayItemContainer>();
        if (container != null)
        {
            container.Hide();
            // Assigning rather than adding replaces any earlier container callback; with no
            // container among the parents, nothing happens and the delegate never fires.
            container.OnAnimationIsDone = OnRemovingIsDone;
        }
    }

    public override void OnRemoveFromContainer()
    {
        Destroy(gameObject);
    }

    private void OnRemovingIsDone(TrayItemContainer i_ItemContainer)
    {
        if (OnTrayItemDoneRemoving != null)
        {
            OnTrayItemDoneRemoving(this);
            OnTrayItemDoneRemoving = null;
        }
    }
}
