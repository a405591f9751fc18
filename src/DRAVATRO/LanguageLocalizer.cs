using System.Collections.Generic;
using System.Text.Json;
using DRAVATRO.Localization;

namespace DRAVATRO
{
	/// <summary>
	/// String tables, one per language, read from Resources/Languages/&lt;code&gt;.json (for example
	/// Languages/EN.json), each a flat JSON object of key to text: {"id_Van_Play":"Play", ...}.
	/// </summary>
	public static class LanguageLocalizer
	{
		private static Dictionary<LanguageCode, Dictionary<string, string>> m_Languages = new Dictionary<LanguageCode, Dictionary<string, string>>();
		private static Dictionary<string, string> m_CurrentLanguage = new Dictionary<string, string>();

		#region Public methods
		/// <summary>
		/// Reads the table of every language that has a file; a language without one has no
		/// strings.
		/// </summary>
		public static void ReadLanguages()
		{
			m_Languages.Clear();
			foreach (LanguageCode _code in System.Enum.GetValues(typeof(LanguageCode)))
			{
				UnityEngine.TextAsset _table = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Languages/" + _code);
				if (_table != null)
				{
					m_Languages[_code] = JsonSerializer.Deserialize<Dictionary<string, string>>(_table.text);
				}
			}
		}

		public static void SwitchLanguage(LanguageCode i_Code)
		{
			if (!m_Languages.TryGetValue(i_Code, out m_CurrentLanguage))
			{
				m_CurrentLanguage = new Dictionary<string, string>();
			}
		}

		/// <summary>
		/// A key missing from the current table gives the empty string; LocalizationManager then
		/// shows the key itself.
		/// </summary>
		public static string Get(string i_Key)
		{
			string _text;
			if (m_CurrentLanguage.TryGetValue(i_Key, out _text) && _text != null)
			{
				return _text;
			}
			return string.Empty;
		}
		#endregion
	}
}
