/*
 * On enable, sets each group's value as the render queue of every renderer's material in that
 * group.
 */
using UnityEngine;
using System;

public class RenderQueueModifier : MonoBehaviour
{
    [Serializable]
    public class RenderersList
    {
        public int m_Value;
        public Renderer[] m_Renderers;
    }
    public RenderersList[] m_RenderersLists;

    
    void OnEnable()
    {
        foreach(RenderersList renderList in m_RenderersLists)
        {
            foreach(Renderer renderer in renderList.m_Renderers)
            {
                // A renderer listed in several groups ends with the value of the last group that
                // lists it.
                renderer.material.renderQueue = renderList.m_Value;
            }
        }
    }
}
