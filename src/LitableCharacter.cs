/*
 * Swaps the materials of the listed renderers, either to name-matched unlit counterparts or all to
 * one shadow material.
 */
using UnityEngine;

public class LitableCharacter : MonoBehaviour
{
    [SerializeField]
    private Renderer[] m_Renderers;

    [SerializeField]
    private Material[] m_UnlitMaterials;

    public void Unlit()
    {
        for (int i = 0; i < m_Renderers.Length; i++)
        {
            // Renderer.materials hands back an array copy, so replacements go into tempMaterials
            // and are assigned back once per renderer.
            Material[] tempMaterials = m_Renderers[i].materials;
            for (int j = 0; j < m_Renderers[i].materials.Length; j++)
            {
                Material unlitMat = GetUnlitVersion(m_Renderers[i].materials[j]);
                if (unlitMat != null)
                {
                    tempMaterials[j] = unlitMat;
                }
            }
            m_Renderers[i].materials = tempMaterials;
        }
    }

    /// <summary>
    /// Matches by name: a renderer material named "Skin (Instance)" pairs with an unlit material
    /// named "Skin_Unlit". Returns null when none matches, and that slot keeps its material.
    /// </summary>
    private Material GetUnlitVersion(Material i_Material)
    {
        for (int i = 0; i < m_UnlitMaterials.Length; i++)
        {
            if (m_UnlitMaterials[i].name == i_Material.name.Replace(" (Instance)", string.Empty) + "_Unlit")
            {
                return m_UnlitMaterials[i];
            }
        }
        return null;
    }


    public void ConvertToShadow(Material i_ShadowMaterial)
    {
        for (int i = 0; i < m_Renderers.Length; i++)
        {
            Material[] tempMaterials = m_Renderers[i].materials;
            for (int j = 0; j < m_Renderers[i].materials.Length; j++)
            {
                // A null shadow material leaves every slot unchanged.
                if (i_ShadowMaterial != null)
                {
                    tempMaterials[j] = i_ShadowMaterial;
                }
            }
            m_Renderers[i].materials = tempMaterials;
        }
    }
}
