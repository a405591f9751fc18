namespace DRAVATRO.Localization
{
	/// <summary>
	/// The entry of a FontOverwrite that applies to one language.
	/// </summary>
	[System.Serializable]
	public class LanguageFontInfo
	{
		public LanguageCode m_LanguageCode;
	}
}
