/*
 * On every frame, shows the child particle system's object only while the WindowManager has fewer
 * than two active windows: it shows with one window and hides with two.
 */
using System.Linq;

using UnityEngine;

using DRAVATRO;

/**************************************/
public class SmokeFX : MonoBehaviour
{
	ParticleSystem m_SmokeFX = null;

	/**************************************/
	void Awake()
	{
		m_SmokeFX = GetComponentInChildren<ParticleSystem>();
	}

    /**************************************/
    void Update()
	{
		m_SmokeFX.gameObject.SetActive( Singleton<WindowManager>.Instance.ActiveWindows.Count() < 2 );
	}
}
