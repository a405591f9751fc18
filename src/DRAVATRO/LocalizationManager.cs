using UnityEngine;
using System.Collections.Generic;
using DRAVATRO.Localization;

namespace DRAVATRO
{
	public class LocalizationManager : Singleton<LocalizationManager> 
	{
    public List<FontOverwrite> m_LanguageOverwriteFonts = new List<FontOverwrite>();
		public List<AvailableLanguage> m_AvailableLanguages = new List<AvailableLanguage>();
		public LanguageCode m_DefaultLanguage = LanguageCode.EN;

		private LanguageCode[] m_AllAvailableLanguages = new LanguageCode[0];
		private LanguageCode m_CurLangCode;

		public OnLanguageChanged OnLanguageChange;
		public delegate void OnLanguageChanged();
		public LanguageCode[] AllAvailableLanguages { get { return m_AllAvailableLanguages; } }
		private LanguageCode CurrentLanguage { get { return m_CurLangCode; } }

		#region Intialization
		/// <summary>
		/// Sets the starting language once at startup: the device language if some entry maps it,
		/// otherwise the default. The options manager is not read here.
		/// </summary>
		public override void Awake()
		{
			m_DontDestroyOnLoad = true;

            base.Awake();

            // Must run before the first CurrentLang set, since IsLanguageExist only searches the
            // array built here.
            SetAllAvailableLanguages();

			//Read all the languages
			LanguageLocalizer.ReadLanguages();

			//Check if current language is available in the game
			AvailableLanguage _lang = GetLanguage(Application.systemLanguage);
			if(_lang != null)
			{
				m_CurLangCode = _lang.m_LanguageCode;
				// The setter is bypassed, so no localized assets are refreshed and
				// OnLanguageChange is not raised at startup.
				LanguageLocalizer.SwitchLanguage(_lang.m_LanguageCode);
			}
            else
            {
                //Set language to default if not found
                m_CurLangCode = m_DefaultLanguage;
                LanguageLocalizer.SwitchLanguage(m_DefaultLanguage);
            }
			
		}
        #endregion

        #region Functions
        /// <summary>
        /// Called once to put all the available languages
		/// from the editor into an array
        /// </summary>
        private void SetAllAvailableLanguages()
		{
			// Duplicate codes are kept once: two entries mapping different system languages to one
			// code give a single array slot.
			List<LanguageCode> _allAvailable = new List<LanguageCode>();
			foreach(AvailableLanguage _lang in m_AvailableLanguages)
			{
				if(!_allAvailable.Contains(_lang.m_LanguageCode))
					_allAvailable.Add(_lang.m_LanguageCode);
			}
			m_AllAvailableLanguages = _allAvailable.ToArray();
		}

        /// <summary>
        /// Called to get a reference to the target Available Language
        /// from the Unity Language Enum
        /// </summary>
        /// <param name="i_Language"></param>
        /// <returns></returns>
        private AvailableLanguage GetLanguage(SystemLanguage i_Language) {
			foreach(AvailableLanguage _lang in m_AvailableLanguages)
			{
				// The first entry with a matching system language wins; later duplicates are never
				// returned.
				if(_lang.m_SystemLanguage == i_Language)
					return _lang;
			}
			return null;
		}

        /// <summary>
        /// Called to check if the language is found
        /// inside the localization Manager
        /// </summary>
        /// <param name="i_Lang"></param>
        /// <returns></returns>
        private bool IsLanguageExist(LanguageCode i_Lang)
		{
			for(int i=0; i<m_AllAvailableLanguages.Length; ++i)
			{
				if(m_AllAvailableLanguages[i] == i_Lang)
					return true;
			}
			return false;
		}

        /// <summary>
        /// Called to get the system language bu using
        /// the target language code
        /// </summary>
        /// <param name="i_Code"></param>
        /// <returns></returns>
        private SystemLanguage GetLanguageByCode(LanguageCode i_Code)
		{
			for(int i=0; i<m_AvailableLanguages.Count; ++i)
			{
				if(m_AvailableLanguages[i].m_LanguageCode == i_Code)
					return m_AvailableLanguages[i].m_SystemLanguage;
			}
			return SystemLanguage.English;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Get/set actual language of the app.
		/// Reset the Language of the Languagemanager on 
		///  every sets is called.
		/// </summary>
		public LanguageCode CurrentLang
		{
			get
			{
				return m_CurLangCode;
			}
			set
			{
				// Setting the current language, or one missing from the available list, does
				// nothing, so listeners only fire on a real change.
				if(m_CurLangCode != value && IsLanguageExist(value))
				{
					//Set current language
					m_CurLangCode = value;

					//Reset
					LanguageLocalizer.SwitchLanguage(value);

					//Update all localized assets
					UpdateLocalizedAssets();

					// Listeners run after every LocalizedAsset in the scene has been refreshed,
					// and before the choice is stored in the options manager.
					if(OnLanguageChange != null) OnLanguageChange.Invoke();
		            //Save new current language to options manager
		            Singleton<OptionsManager>.Instance.Language = m_CurLangCode;
				}
			}
		}

		/// <summary>
		/// Update all the localized GOs in the scene.
		/// </summary>
		private void UpdateLocalizedAssets()
		{
			// Finds only active objects in loaded scenes; inactive ones pick up the language in
			// their own Awake.
			object[] _objects = FindObjectsOfType(typeof(LocalizedAsset));
			foreach(LocalizedAsset l in _objects)
			{
				l.LocalizeAsset();
			}
		}

		public string GetString(string i_Key) 
		{
            if (string.IsNullOrEmpty(i_Key))
            {
                return string.Empty;
            }

			string _str = "";
			_str = LanguageLocalizer.Get(i_Key); //get correct string

			// Every '*' in a translation becomes a line break, so a literal asterisk cannot be
			// shown.
			_str = _str.Replace ("*", "\n");	//'Enter'
			_str = _str.Replace ("[br]", "\n"); //another 'Enter' shortcut

			//Manually convert typed '&' escape sequence
			_str = _str.Replace("&apos;", "'");
			_str = _str.Replace("&quot;", "\"");
			// "&amp;" is replaced last so that "&amp;quot;" yields the text "&quot;" rather than a
			// quote mark.
			_str = _str.Replace("&amp;", "&");

			// A missing or empty translation falls back to the key itself, so untranslated text
			// shows its key.
			if (string.IsNullOrEmpty (_str))
				_str = i_Key;

			return _str;
		}

		public string GetString (LocID i_Key) 
		{
			return GetString (i_Key.ToString ());
		}

        //load the localized asset from the resources.
		//asset MUST follow the folder structure
		public Object GetAsset(string i_Name)
		{
			// Example: with language FR and name "logo", loads "Languages/Assets/FR/logo"; returns
			// null when no such resource exists.
			return Resources.Load("Languages/Assets/" + CurrentLang + "/" + i_Name);
		}

		public LanguageFontInfo GetLanguageNewFontInfo(Font i_Font) {
			FontOverwrite _overwrite = m_LanguageOverwriteFonts.Find( delegate(FontOverwrite FontOverwrite) { return FontOverwrite.m_Font == i_Font; });
			if (_overwrite == null)
				return null;

			if (_overwrite.m_FontInfos == null)
				return null;

			// Returns null when the font has no override or no entry for the current language; the
			// caller then keeps its font.
			return _overwrite.m_FontInfos.Find( delegate(LanguageFontInfo LanguageFont) { return LanguageFont.m_LanguageCode == CurrentLang; });
		}
		#endregion

	}
}
