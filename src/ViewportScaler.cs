using UnityEngine;

public class ViewportScaler : MonoBehaviour
{
    private const float WIDTH_RATIO = 1.0f;
    /// <summary>
    /// These ratios are declared but Start applies nothing.
    /// </summary>
    private const float HEIGHT_RATIO = 0.9f; // The viewport could be too high in the scene, causing clipping at some point
    void Start()
    {

    }
}
