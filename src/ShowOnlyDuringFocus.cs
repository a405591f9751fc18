/*
 * Every frame, shows the listed objects only while the window manager has fewer than two active
 * windows and hides them otherwise. Before the window manager exists, the objects are left as they
 * are.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;

public class ShowOnlyDuringFocus : MonoBehaviour
{
    [SerializeField] private List<GameObject> m_ObjectsToToggle = new List<GameObject>();
    // Update is called once per frame
    void Update()
    {
        if (Singleton<WindowManager>.Exists())
        {
            foreach (GameObject child in m_ObjectsToToggle)
            {
                child.SetActive(Singleton<WindowManager>.Instance.ActiveWindows.Count < 2);
            }
        }
    }
}
