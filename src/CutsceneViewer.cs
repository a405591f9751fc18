/*
 * Gives other components read-only access to the serialized cutscene view and camera.
 */
using UnityEngine;

public class CutsceneViewer : MonoBehaviour
{
    [SerializeField] private CutsceneView m_View;
    [SerializeField] private Camera       m_Camera;

    public CutsceneView View
    {
        get { return m_View; }
    }

    public Camera Cam
    {
        get { return m_Camera; }
    }
}
