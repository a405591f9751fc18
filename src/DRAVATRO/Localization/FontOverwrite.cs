using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Localization
{
	/// <summary>
	/// Per-language replacements for one font, looked up by LocalizationManager.GetLanguageNewFontInfo.
	/// </summary>
	[System.Serializable]
	public class FontOverwrite
	{
		public Font m_Font;
		public List<LanguageFontInfo> m_FontInfos = new List<LanguageFontInfo>();
	}
}
