using UnityEngine;
using RenneVan;

public class InteractivePurse : MonoBehaviour
{
    /// <summary>
    /// called by animator at the end of the purse animation
    /// </summary>
    public void OnAnimationFinish()
    {
        // Later triggers of this object use this sound id.
        GetComponent<AnimatedTrigger>().TriggerSound = AudioID_Global.mg_hiddenobject_object_interactive_handbag_open_nosandwich.ToString();

        // Includes inactive children; they are destroyed last to first.
        DestroyMe[] destroyables = GetComponentsInChildren<DestroyMe>(true);
        for (int i = destroyables.Length - 1; i >= 0; i--)
        {
            destroyables[i].DestroyItself();
        }
    }
}
