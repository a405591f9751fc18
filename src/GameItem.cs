/*
 * Base for items that can be placed into an icon. The virtual AddInIcon does nothing here, leaving
 * subclasses to use AddInIcon_Internal, SetLayerRecursive and Remove.
 */
using DRAVATRO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using RenneVan;

public class GameItem : MonoBehaviour
{
    public virtual void AddInIcon(Transform i_Parent)
    {
        return;
    }

    /// <summary>
    /// Applies the offset, Euler rotation and scale from ItemIconInfo in i_Parent's local space. It
    /// then reparents the icon back while keeping its world pose, so it stays under its old parent
    /// but sits where the info places it relative to i_Parent.
    /// </summary>
    protected void AddInIcon_Internal(Transform i_Parent, Transform i_Icon, ItemIconInfo i_Info)
    {
        Transform originalParent = i_Icon.parent;

        //Child the icon
        i_Icon.SetParent(i_Parent);

        //Set icon position rotation
        i_Icon.localPosition = i_Info.m_Offset;
        i_Icon.localEulerAngles = i_Info.m_Rotation;

        //Set icon scale
        i_Icon.localScale = i_Info.m_Scale;

        //Set icon back to its previous parent
        i_Icon.SetParent(originalParent,true);
    }

    /// <summary>
    /// Depth-first: sets the layer on this transform, then on every descendant.
    /// </summary>
    protected void SetLayerRecursive(Transform i_GO, int i_Layer)
    {
        i_GO.gameObject.layer = i_Layer;
        foreach (Transform child in i_GO)
        {
            SetLayerRecursive(child,i_Layer);
        }
    }

    public virtual void Remove()
    {
        Destroy(gameObject);
    }
}
