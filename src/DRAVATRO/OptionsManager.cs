/*
 * Keeps the sound, music and language options in one serializable record, which SaveGameManager
 * loads, saves and resets through callbacks registered in Start. Enable-sound and enable-music
 * messages update the record and drive the audio mixer. Disabled groups are set to -80, and
 * enabled ones go back to the levels read from the mixer when the audio bundle loads. Loading also
 * pushes the stored language into LocalizationManager. The record starts as a fresh
 * OptionsSaveInfo, so the properties work before any load.
 */
using DRAVATRO.Audio;
using DRAVATRO.Serialization;
using System;
using System.IO;
using UnityEngine;
using RenneVan;
using DRAVATRO.Localization;

namespace DRAVATRO
{
    public class OptionsManager : Singleton<OptionsManager>
    {
        // The save game structure
        public class OptionsSaveInfo : IDravatroSerializable
        {
            /// <summary>
            /// These defaults match ResetData, so a new record and a reset one hold the same
            /// values.
            /// </summary>
            public bool m_SoundsActive = true;
            public bool m_MusicActive = true;
            public string m_Language = LanguageCode.EN.ToString();

            public OptionsSaveInfo()
            {
            }

            public void Clean()
            {
            }

            public void ResetData()
            {
                m_SoundsActive = true;
                m_MusicActive = true;
                m_Language = LanguageCode.EN.ToString();
            }

            /// <summary>
            /// Reads fields in the same order WriteBinary writes them, so any change to one list
            /// must be mirrored in the other or loads will misalign.
            /// </summary>
            public IDravatroSerializable ReadBinary(BinaryReader aInput)
            {
                DravatroSerializer<bool>.Read(aInput, ref m_SoundsActive);
                DravatroSerializer<bool>.Read(aInput, ref m_MusicActive);
                DravatroSerializer<string>.Read(aInput, ref m_Language);

                return this;
            }

            public void WriteBinary(BinaryWriter aOutput)
            {
                DravatroSerializer<bool>.Write(aOutput, m_SoundsActive);
                DravatroSerializer<bool>.Write(aOutput, m_MusicActive);
                DravatroSerializer<string>.Write(aOutput, m_Language);
            }
        }

        // Unity callbacks and OptionsManager initialization:
        public override void Awake()
        {
            // The flag is set before base.Awake so the base setup sees it.
            Singleton<OptionsManager>.m_DontDestroyOnLoad = true;

            base.Awake();
        }

        void Start()
        {
            //This manager depends on the assteb bundle manager and the audio bundle
            // Sound and music states are reapplied only once the audio bundle is loaded, since the
            // mixer parameters exist only then.
            Singleton<AudioManager>.Instance.OnAudioBundleLoaded += OnAudioBundleLoaded;
            // Register the resourcemanager methods so we get called when importnat events happen:
            Singleton<SaveGameManager>.Instance.Register(this.GetType().ToString(), LoadGame, this.SaveGame, ResetData);

            MessageManager.RegisterCallback(MessageIDs.MSG_EnableSound, EnableSound);
            MessageManager.RegisterCallback(MessageIDs.MSG_EnableMusic, EnableMusic);

        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Mirrors the two RegisterCallback calls in Start.
            MessageManager.UnregisterCallback(MessageIDs.MSG_EnableSound, EnableSound);
            MessageManager.UnregisterCallback(MessageIDs.MSG_EnableMusic, EnableMusic);
        }

        public void ResetData()
        {
            // Clean is called on the old record before it is replaced by a fresh one holding
            // default values.
            if (m_SaveGameInfo != null)
                m_SaveGameInfo.Clean();

            m_SaveGameInfo = new OptionsSaveInfo();
            m_SaveGameInfo.ResetData();
        }

        // Called when the game is saving, should write all the information being managed
        // by the OptionsManager:
        public void SaveGame(BinaryWriter ao_OutputStream)
        {
            DravatroSerializerClass<OptionsSaveInfo>.Write(ao_OutputStream, m_SaveGameInfo);
        }

        // Called when the game is loading, should read back all the information required to restore
        // the OptionsManager to it's previous state.
        public void LoadGame(BinaryReader ao_InputStream)
        {
            DravatroSerializerClass<OptionsSaveInfo>.Read(ao_InputStream, out m_SaveGameInfo);

            Singleton<LocalizationManager>.Instance.CurrentLang = Language;

        }

        public bool SoundsActive
        {
            get { return m_SaveGameInfo.m_SoundsActive; }
            set { m_SaveGameInfo.m_SoundsActive = value; }
        }

        public bool MusicActive
        {
            get { return m_SaveGameInfo.m_MusicActive; }
            set { m_SaveGameInfo.m_MusicActive = value; }
        }

        public LanguageCode Language
        {
            get
            {
                // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not
                // in LanguageCode, which also makes LoadGame throw when it applies the language.
                return (LanguageCode)Enum.Parse(typeof(LanguageCode), m_SaveGameInfo.m_Language);
            }
            set
            {
                m_SaveGameInfo.m_Language = value.ToString();
            }
        }

        private void OnBundleLoaded(AssetBundle i_Bundle)
        {
            // Only the bundle named audio is read. For any other bundle the four defaults keep
            // their previous values, which are 0 before the first read.
            if (i_Bundle.name == "audio")
            {
                m_SfxDefaultValue = Singleton<AudioManager>.Instance.GetExposedParameter("SFX_Volume");
                m_MusicDefaultValue = Singleton<AudioManager>.Instance.GetExposedParameter("Music_Volume");
                m_AmbienceDefaultValue = Singleton<AudioManager>.Instance.GetExposedParameter("Ambience_Volume");
                m_CharactersDefaultValue = Singleton<AudioManager>.Instance.GetExposedParameter("Characters_Volume");
            }
        }

        private void OnAudioBundleLoaded()
        {
            // AudioManager raises this from its own bundle callback, which runs before any callback
            // registered later, so the defaults are read here, before the saved flags mute the mixer.
            OnBundleLoaded(Singleton<AssetbundleManager>.Instance.GetAssetBundle("audio"));
            // The defaults must be captured before these calls. If a saved false flag muted a
            // group first, a later re-enable would restore -80 instead of the mixer's own level.
            EnableSound(new object[] { m_SaveGameInfo.m_SoundsActive });
            EnableMusic(new object[] { m_SaveGameInfo.m_MusicActive });
        }

        private void EnableSound(object[] ao_Params)
        {
            // Storing through the property updates the record, so the next SaveGame persists the
            // choice.
            SoundsActive = ao_Params[0].ResultToBool();

            if (!SoundsActive)
            {
                // Sound covers both the SFX and Characters groups; music below covers the Music
                // and Ambience groups.
                Singleton<AudioManager>.Instance.SetExposedParameter("SFX_Volume", -80f);
                Singleton<AudioManager>.Instance.SetExposedParameter("Characters_Volume", -80f);
            }
            else
            {
                Singleton<AudioManager>.Instance.SetExposedParameter("SFX_Volume", m_SfxDefaultValue);
                Singleton<AudioManager>.Instance.SetExposedParameter("Characters_Volume", m_CharactersDefaultValue);
            }
            
        }

        private void EnableMusic(object[] ao_Params)
        {
            MusicActive = ao_Params[0].ResultToBool();

            if (!MusicActive)
            {
                Singleton<AudioManager>.Instance.SetExposedParameter("Music_Volume", -80f);
                Singleton<AudioManager>.Instance.SetExposedParameter("Ambience_Volume", -80f);
            }
            else
            {
                Singleton<AudioManager>.Instance.SetExposedParameter("Music_Volume", m_MusicDefaultValue);
                Singleton<AudioManager>.Instance.SetExposedParameter("Ambience_Volume", m_AmbienceDefaultValue);
            }
        }

        /// <summary>
        /// Mixer levels captured in OnBundleLoaded, restored whenever the matching group is
        /// re-enabled.
        /// </summary>
        float m_SfxDefaultValue;
        float m_MusicDefaultValue;
        float m_AmbienceDefaultValue;
        float m_CharactersDefaultValue;
        OptionsSaveInfo m_SaveGameInfo = new OptionsSaveInfo();
    }
}
