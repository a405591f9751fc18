using UnityEngine;

namespace DRAVATRO.Localization
{
	/// <summary>
	/// One inspector entry of LocalizationManager: a device language and the game language it
	/// starts in.
	/// </summary>
	[System.Serializable]
	public class AvailableLanguage
	{
		public LanguageCode m_LanguageCode;
		public SystemLanguage m_SystemLanguage;
	}
}
