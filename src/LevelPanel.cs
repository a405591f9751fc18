/*
 * Four presets for a level-select tile, each setting the background, button interactivity, level
 * label, stars and lock icon together: current is playable with no stars, locked shows the lock
 * and cannot be clicked, unlocked is playable with stars, and disabled hides everything and cannot
 * be clicked.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

/**************************************/
public class LevelPanel : MonoBehaviour
{
	public Button m_Button = null;
	public Image m_BG = null;
	public TMP_Text m_Level = null;
	public Image[] m_Stars = null;
	public Image m_LockIco = null;

	/**************************************/
	public void SetCurrentLevel()
	{
		m_BG.enabled	= true;
		m_Button.interactable = true;
		m_Level.enabled	= true;
		foreach(Image s in m_Stars) s.enabled = false;
		m_LockIco.enabled	= false ;
	}

	/**************************************/
	public void SetLockLevel()
	{
		m_BG.enabled	= true;
		m_Button.interactable = false;
		m_Level.enabled	= false;
		foreach(Image s in m_Stars) s.enabled = false;
		m_LockIco.enabled	= true ;
	}

	/**************************************/
	public void SetUnlockedLevel()
	{
		m_BG.enabled	= true;
		m_Button.interactable = true;
		m_Level.enabled	= true;
		// Turns on every image in m_Stars; nothing here shows only some of them.
		foreach(Image s in m_Stars) s.enabled = true;
		m_LockIco.enabled	= false ;
	}

	/**************************************/
	public void SetDisabledLevel()
	{
		m_BG.enabled	= false;
		m_Button.interactable = false;
		m_Level.enabled	= false;
		foreach(Image s in m_Stars) s.enabled = false;
		m_LockIco.enabled	= false ;
	}
}
