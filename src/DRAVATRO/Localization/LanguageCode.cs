namespace DRAVATRO.Localization
{
	/// <summary>
	/// Languages the game can be shown in. The name is stored in the options save and names the
	/// string table file (Languages/EN, Languages/FR ...), so members must not be renamed.
	/// </summary>
	public enum LanguageCode
	{
		EN,
		EN_US,
		FR,
		DE,
		ES,
		IT,
		PT,
		NL,
		PL,
		RU,
		JA,
		ZH,
		CA
	}
}
