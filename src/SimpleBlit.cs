using UnityEngine;

/// <summary>
/// Sits on the HUD camera and holds the screen-transition material that BlitLoadingWindow drives.
/// </summary>
public class SimpleBlit : MonoBehaviour
{
    public Material TransitionMaterial;
}
