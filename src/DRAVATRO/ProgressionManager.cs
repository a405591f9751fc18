/*
 * Holds player progression in a serializable record that SaveGameManager loads, saves and resets
 * through callbacks registered in Start. The record covers snack and coin counts, last login, age
 * and tutorial flags, the villain name and one-time popup flags. FirstLaunch and the age-input
 * flag are written after the record, and one session flag is never saved. Reads are gated by the
 * file version that SaveGameManager reports, so older saves load with newer fields untouched,
 * while writes always emit the full current layout. Several getters act as markers: reading one
 * returns the old value and sets the flag to true.
 */
using DRAVATRO.Serialization;
using System;
using System.IO;
using UnityEngine;

namespace DRAVATRO
{
    public class ProgressionManager : Singleton<ProgressionManager>
    {
        // The save game structure
        public class ProgressionSaveInfo : IDravatroSerializable
        {
            /// <summary>
            /// ResetData runs on a new record, so m_VillainName keeps its empty initial value after
            /// a reset.
            /// </summary>
            public bool m_IsUnder13 = true;
            public bool m_CostumeTutorial = true;
            public int m_SelbevelSnacks;
            public int m_BonanzaCoins;
            /// <summary>
            /// Stored as DateTime ticks, so 0 reads back as DateTime.MinValue.
            /// </summary>
            public long m_LastLogin;
            public string m_VillainName = string.Empty;
            public bool m_BonanzaMysterySelectorScrolled = false;
            public bool m_BonanzaIntroPopupShown = false;
            public bool m_SelbevelBoxRateThisAppAsked = false;
            public bool m_TalvivoMysteryCompleted = false;
            public bool m_MysteriesUnlockedPopup = false;

            public ProgressionSaveInfo()
            {
            }

            public void ResetData()
            {
                m_SelbevelSnacks = 0;
                m_BonanzaCoins = 0;
                m_LastLogin = 0;
                m_IsUnder13 = true;
                m_CostumeTutorial = true;
                m_BonanzaMysterySelectorScrolled = false;
                m_BonanzaIntroPopupShown = false;
                m_SelbevelBoxRateThisAppAsked = false;
                m_TalvivoMysteryCompleted = false;
                m_MysteriesUnlockedPopup = false;
            }

            /// <summary>
            /// The file version gates which fields exist: 2 added coins and the three Bonanza
            /// flags, 4 added the Talvivo flag and 6 the unlock popup flag. Fields absent from
            /// older saves keep the values they already hold.
            /// </summary>
            public IDravatroSerializable ReadBinary(BinaryReader aInput)
            {
                DravatroSerializer<int>.Read(aInput, ref m_SelbevelSnacks);
                DravatroSerializer<long>.Read(aInput, ref m_LastLogin);
                DravatroSerializer<bool>.Read(aInput, ref m_IsUnder13);
                DravatroSerializer<bool>.Read(aInput, ref m_CostumeTutorial);
                DravatroSerializer<string>.Read(aInput, ref m_VillainName);
                // The version is looked up under this manager's type name, the same key used with
                // Register in Start.
                if (Singleton<SaveGameManager>.Instance.GetCurrentFileVersion(typeof(ProgressionManager).ToString()) >= 2)
                {
                    DravatroSerializer<int>.Read(aInput, ref m_BonanzaCoins);
                    DravatroSerializer<bool>.Read(aInput, ref m_BonanzaMysterySelectorScrolled);
                    DravatroSerializer<bool>.Read(aInput, ref m_BonanzaIntroPopupShown);
                    DravatroSerializer<bool>.Read(aInput, ref m_SelbevelBoxRateThisAppAsked);
                }
                if (Singleton<SaveGameManager>.Instance.GetCurrentFileVersion(typeof(ProgressionManager).ToString()) >= 4)
                {
                    DravatroSerializer<bool>.Read(aInput, ref m_TalvivoMysteryCompleted);
                }
                if (Singleton<SaveGameManager>.Instance.GetCurrentFileVersion(typeof(ProgressionManager).ToString()) >= 6)
                {
                    DravatroSerializer<bool>.Read(aInput, ref m_MysteriesUnlockedPopup);
                }
                else
                {
                    // Unlike the other version-gated fields, this one is forced to false for saves
                    // older than version 6 instead of keeping its current value.
                    m_MysteriesUnlockedPopup = false;
                }

                return (this);
            }

            /// <summary>
            /// Always writes every field, so a save produced here carries all versioned fields. The
            /// read side depends on the reported version matching this layout.
            /// </summary>
            public void WriteBinary(BinaryWriter aOutput)
            {
                DravatroSerializer<int>.Write(aOutput, m_SelbevelSnacks);
                DravatroSerializer<long>.Write(aOutput, m_LastLogin);
                DravatroSerializer<bool>.Write(aOutput, m_IsUnder13);
                DravatroSerializer<bool>.Write(aOutput, m_CostumeTutorial);
                DravatroSerializer<string>.Write(aOutput, m_VillainName);
                DravatroSerializer<int>.Write(aOutput, m_BonanzaCoins);
                DravatroSerializer<bool>.Write(aOutput, m_BonanzaMysterySelectorScrolled);
                DravatroSerializer<bool>.Write(aOutput, m_BonanzaIntroPopupShown);
                DravatroSerializer<bool>.Write(aOutput, m_SelbevelBoxRateThisAppAsked);
                DravatroSerializer<bool>.Write(aOutput, m_TalvivoMysteryCompleted);
                DravatroSerializer<bool>.Write(aOutput, m_MysteriesUnlockedPopup);
            }
        }

        /// <summary>
        /// Saved after the record. ResetData sets it to true.
        /// </summary>
        public bool FirstLaunch
        {
            get { return m_FirstLaunch; }

            set { m_FirstLaunch = value; }
        }

        public bool IsAgeInputAsked
        {
            get { return m_AgeInputAsked; }

            set { m_AgeInputAsked = value; }
        }

        /// <summary>
        /// Not part of the save. It returns false on the first read in this instance's lifetime and
        /// true afterwards, because the getter sets the flag.
        /// </summary>
        public bool AskedToRateThisSession
        {
            get { 
                bool result = m_AskedToRateThisSession;

                m_AskedToRateThisSession = true;

                return result;
            }
        }

        // Unity callbacks and ProgressionManager initialization:
        public override void Awake()
        {
            // The flag is set before base.Awake so the base setup sees it.
            Singleton<ProgressionManager>.m_DontDestroyOnLoad = true;

            base.Awake();
        }

        void Start()
        {
            // Register the resourcemanager methods so we get called when importnat events happen:
            Singleton<SaveGameManager>.Instance.Register(this.GetType().ToString(), LoadGame, this.SaveGame, ResetData);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Builds a fresh record. Until ResetData or LoadGame has run, m_SaveGameInfo is null and
        /// every record-backed property throws NullReferenceException.
        /// </summary>
        public void ResetData()
        {
            m_SaveGameInfo = new ProgressionSaveInfo();
            m_SaveGameInfo.ResetData();
            m_FirstLaunch = true;
            m_AgeInputAsked = false;
        }

        // Called when the game is saving, should write all the information being managed
        // by the ProgressionManager:
        public void SaveGame(BinaryWriter ao_OutputStream)
        {
            DravatroSerializerClass<ProgressionSaveInfo>.Write(ao_OutputStream, m_SaveGameInfo);
            // These two flags follow the record in the stream in this order, and LoadGame must
            // read them the same way.
            DravatroSerializer<bool>.Write(ao_OutputStream, m_FirstLaunch);
            DravatroSerializer<bool>.Write(ao_OutputStream, m_AgeInputAsked);
        }

        // Called when the game is loading, should read back all the information required to restore
        // the ProgressionManager to it's previous state.
        public void LoadGame(BinaryReader ao_InputStream)
        {
            DravatroSerializerClass<ProgressionSaveInfo>.Read(ao_InputStream, out m_SaveGameInfo);
            DravatroSerializer<bool>.Read(ao_InputStream, ref m_FirstLaunch);
            // The age flag exists only from version 5 on. Older saves leave m_AgeInputAsked at its
            // current value, which is false on a new instance.
            if (Singleton<SaveGameManager>.Instance.GetCurrentFileVersion(typeof(ProgressionManager).ToString()) >= 5)
            {
                DravatroSerializer<bool>.Read(ao_InputStream, ref m_AgeInputAsked);
            }
        }

        public int SelbevelSnacks
        {
            get { return m_SaveGameInfo.m_SelbevelSnacks; }
            // Negative values clamp to 0; for example, setting -5 stores 0.
            set { m_SaveGameInfo.m_SelbevelSnacks = Mathf.Max(0, value); }
        }

        public int BonanzaCoins
        {
            get { return m_SaveGameInfo.m_BonanzaCoins; }
            // Same clamp as SelbevelSnacks.
            set { m_SaveGameInfo.m_BonanzaCoins = Mathf.Max(0, value); }
        }

        public DateTime LastLogin
        {
            // Round-trips through ticks, so full precision is kept. Kind is not stored and reads
            // back as Unspecified.
            get { return new DateTime(m_SaveGameInfo.m_LastLogin); }
            set { m_SaveGameInfo.m_LastLogin = value.Ticks; }
        }

        public bool IsUnder13
        {
            get { return m_SaveGameInfo.m_IsUnder13; }
            set { m_SaveGameInfo.m_IsUnder13 = value; }
        }

        public bool CostumeTutorial
        {
            get { return m_SaveGameInfo.m_CostumeTutorial; }
            set { m_SaveGameInfo.m_CostumeTutorial = value; }
        }

        public string VillainName
        {
            get { return m_SaveGameInfo.m_VillainName; }
            set { m_SaveGameInfo.m_VillainName = value; }
        }

        public bool BonanzaMysterySelectorScrolled
        {
            // Read-once marker: the first read returns false and sets the flag, so later reads
            // return true. Because the flag lives in the record, it stays true across saves.
            get {
                bool result = m_SaveGameInfo.m_BonanzaMysterySelectorScrolled;
                m_SaveGameInfo.m_BonanzaMysterySelectorScrolled = true;
                return result;
            }
        }

        public bool BonanzaIntroPopupShown
        {
            // Same read-and-set pattern as BonanzaMysterySelectorScrolled.
            get
            {
                bool result = m_SaveGameInfo.m_BonanzaIntroPopupShown;
                m_SaveGameInfo.m_BonanzaIntroPopupShown = true;
                return result;
            }
        }

        public bool SelbevelBoxRateThisAppAsked
        {
            // Same read-and-set pattern as BonanzaMysterySelectorScrolled.
            get
            {
                bool result = m_SaveGameInfo.m_SelbevelBoxRateThisAppAsked;
                m_SaveGameInfo.m_SelbevelBoxRateThisAppAsked = true;
                return result;
            }
        }

        public bool TalvivoMysteryCompleted
        {
            get
            {
                return m_SaveGameInfo.m_TalvivoMysteryCompleted;
            }
            set
            {
                m_SaveGameInfo.m_TalvivoMysteryCompleted = value;
            }
        }

        public bool MysteriesUnlockedPopup
        {
            get
            {
                return m_SaveGameInfo.m_MysteriesUnlockedPopup;
            }
            set
            {
                m_SaveGameInfo.m_MysteriesUnlockedPopup = value;
            }
        }

        private bool m_AgeInputAsked = false;
        private bool m_AskedToRateThisSession = false;
        private bool m_FirstLaunch = true;
        /// <summary>
        /// Replaced by ResetData and LoadGame, and null before either has run.
        /// </summary>
        private ProgressionSaveInfo m_SaveGameInfo;
    }
}
