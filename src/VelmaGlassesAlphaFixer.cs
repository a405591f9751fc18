/*
 * Every frame, sets the "_Cull" float on the first material of this object's skinned mesh
 * renderer. The value is 1 while more than one window is active and no cutscene window is open,
 * and 0 otherwise.
 */
using UnityEngine;
using DRAVATRO;

public class VelmaGlassesAlphaFixer : MonoBehaviour
{
    private Material m_GlassesMat;
    private void Start ()
    {
        // Renderer.materials gives this renderer its own material instances, so the shared
        // material is left unchanged.
        m_GlassesMat = GetComponent<SkinnedMeshRenderer>().materials[0];
    }

    // Update is called once per frame
    private void Update ()
    {
        if (Singleton<WindowManager>.Exists() 
            && Singleton<WindowManager>.Instance.ActiveWindows.Count > 1
            && Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CutsceneWindow) == null)
        {
            m_GlassesMat.SetFloat("_Cull", 1);
        }
        else
        {
            m_GlassesMat.SetFloat("_Cull", 0);
        }
    }
}
