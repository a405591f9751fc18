/*
 * Spawns a copy of the flash prefab under the root canvas on each call.
 */
using UnityEngine;
using UnityEngine.UI;

using DRAVATRO;

public class CameraFlash : MonoBehaviour
{
    [SerializeField] private GameObject m_FlashPrefab = null;

    public void FlashCamera()
    {
        Instantiate(m_FlashPrefab, WindowManager.Instance.RootCanvas.transform);
    }
}
