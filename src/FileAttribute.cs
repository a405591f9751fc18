/*
 * Property attribute holding a list of file names and a separator string; the constructor fills
 * the list with GetFileNames, which returns a new empty list.
 */
using System.Collections.Generic;

using UnityEngine;

/**************************************/
public class FileAttribute : PropertyAttribute
{
	public List<string> m_FileNames;
	public string m_Separator;

	/**************************************/
	public FileAttribute( string i_Folder, string i_Filetype = "", bool i_IncludeNone = false, string i_Separator = "¬" )
	{
		m_FileNames = GetFileNames( i_Folder, i_Filetype, i_IncludeNone, i_Separator );
		m_Separator = i_Separator;
	}

	/**************************************/
	public List<string> GetFileNames( string i_Folder, string i_Filetype, bool i_IncludeNone, string i_Separator )
	{
		return new List<string>();
	}
}
