/*
 * Property attribute that only stores the folder and file extension passed to its constructor.
 */
using UnityEngine;

/**************************************/
public class CutsceneAnimatorParameterAttribute : PropertyAttribute
{
	public string m_Folder;
	public string m_Extension;

	/**************************************/
	public CutsceneAnimatorParameterAttribute( string i_Folder, string i_Extension )
	{
		m_Folder = i_Folder;
		m_Extension = i_Extension;
	}
}
