/*
 * Routes play, stop, pause and query calls to per-bank AudioHandler objects and controls the
 * shared AudioMixer. When the asset bundle named "audio" arrives, it loads the mixer, instantiates
 * one bank prefab per AudioBankID name under itself and then raises OnAudioBundleLoaded. Banks add
 * themselves through Register, which also maps each of the bank's event ids into a global table,
 * so callers can address a sound by AudioID_Global alone and the table finds its owning bank.
 * Overloads taking a bank id go straight to that handler, while those taking only an event id or a
 * string go through the global table; strings are parsed into enums first. Calls naming an unknown
 * bank or event do nothing, and the bool queries then return false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using RenneVan;

namespace DRAVATRO.Audio
{
    public class AudioManager : Singleton<AudioManager>
    {
        public string m_SFXVolumeParameter;
        public string m_MusicVolumeParameter;
        
        /// <summary>
        /// When true, SetVolumeBank returns without touching any bank.
        /// </summary>
        private bool m_AllSoundsModified = false;
        /// <summary>
        /// Snapshot name that RemoveSnapshot transitions back to.
        /// </summary>
        private string m_MainSnapshot = "Main";
        /// <summary>
        /// Null until the "audio" bundle has loaded, so the mixer methods below need that load to
        /// have happened first.
        /// </summary>
        private AudioMixer m_MainMixer;
        
        [SerializeField]
        private ResourcesAsset m_MainMixerAsset;      
        
        /// <summary>
        /// One handler per bank; Register keeps the first handler for a bank and ignores later
        /// ones.
        /// </summary>
        private Dictionary<AudioBankID, AudioHandler> m_AudioHandler = new Dictionary<AudioBankID, AudioHandler>();
        /// <summary>
        /// Maps each event id to the bank that registered it first; the global Play, Stop, Pause
        /// and query overloads use it to find the handler.
        /// </summary>
        private Dictionary<AudioID_Global,AudioBankID> m_UnifyAudioID = new Dictionary<AudioID_Global, AudioBankID>();
        
        public delegate void AudioBundleLoaded();
        /// <summary>
        /// Raised after the audio bundle's mixer and bank prefabs are set up; null when nothing has
        /// subscribed.
        /// </summary>
        public AudioBundleLoaded OnAudioBundleLoaded;
        
        public override void Awake()
        {
            m_DontDestroyOnLoad = true;
            base.Awake();
            AssetbundleManager.Instance.RegisterOnBundleLoaded(OnBundleLoaded);
        }

        /// <summary>
        /// Names that don't parse to an AudioBankID give NONE and are ignored, as is a second
        /// handler for a bank already registered. Dictionary.Add throws on a key already present
        /// and the empty catch swallows it, so an event id listed by two banks stays owned by
        /// whichever registered first. Example: banks A then B both list the same id; playing it by
        /// id alone goes to A, and once A unregisters the id is unmapped rather than passed to B.
        /// </summary>
        public void Register(string i_BankName, AudioHandler i_AudioHandler)
        {
            AudioBankID eBankName = GetBankID(i_BankName);
            if (eBankName != AudioBankID.NONE)
            {
                if (!m_AudioHandler.ContainsKey(eBankName))
                {
                    m_AudioHandler.Add(eBankName, i_AudioHandler);

                    foreach (var pair in i_AudioHandler.m_controller.m_AudioEvents)
                    {
                        try
                        {
                            m_UnifyAudioID.Add(pair.Key, eBankName);
                        }
                        catch
                        {
                        }
                    }
                }
            }          
        }
        /// <summary>
        /// Removes every id this bank owns from the global map. Ids that another bank
        /// registered first stay mapped to that bank.
        /// </summary>
        public void Unregister(string i_BankName)
        {
            AudioBankID eBankName = GetBankID(i_BankName);
            if (m_AudioHandler.ContainsKey(eBankName))
            {
                foreach (var pair in m_AudioHandler[eBankName].m_controller.m_AudioEvents)
                {
                    AudioBankID eOwner;
                    if (m_UnifyAudioID.TryGetValue(pair.Key, out eOwner) && eOwner == eBankName)
                        m_UnifyAudioID.Remove(pair.Key);
                }

                m_AudioHandler.Remove(eBankName);
            }
        }
        private void LoadData()
        {
            m_MainMixer = m_MainMixerAsset.Load<AudioMixer>();
        }
        private void OnBundleLoaded(AssetBundle i_Bundle)
        {
            // Any other bundle is ignored. The mixer is loaded before the bank prefabs are
            // instantiated and before listeners run.
            if (i_Bundle.name == "audio")
            {
                LoadData();

                // The audio bundle holds the sound banks, one prefab per AudioBankID name; each
                // registers itself with this manager in its Start and lives under it.
                foreach (AudioBankID eBank in Enum.GetValues(typeof(AudioBankID)))
                {
                    GameObject oBank = i_Bundle.LoadAsset<GameObject>(eBank.ToString());
                    if (oBank != null)
                        Instantiate(oBank, transform);
                }

                if (OnAudioBundleLoaded != null)
                {
                    OnAudioBundleLoaded();
                }
            }
        }

        public void Play(AudioBankID i_BankName, string i_SoundEvent, Transform i_Transform = null)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                m_AudioHandler[i_BankName].Play(i_SoundEvent, i_Transform);
        }
        public void Play(AudioBankID i_BankName, AudioID_Global i_SoundEvent, Transform i_Transform = null)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                m_AudioHandler[i_BankName].Play(i_SoundEvent, i_Transform);
        }

        /// <summary>
        /// The handler lookup stays valid because Unregister drops a bank's ids from m_UnifyAudioID
        /// before removing the bank itself.
        /// </summary>
        public void Play(AudioID_Global i_SoundEvent, Transform i_Transform = null)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
                m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].Play(i_SoundEvent, i_Transform);
        }
        /// <summary>
        /// The string is parsed by GetSoundID, so a slash-separated name is looked up with
        /// underscores; a string that names no AudioID_Global becomes NONE and plays nothing unless
        /// NONE itself was registered by a bank.
        /// </summary>
        public void Play(string i_SoundEvent, Transform i_Transform = null)
        {
            AudioID_Global eSoundEvent = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(eSoundEvent))
                m_AudioHandler[m_UnifyAudioID[eSoundEvent]].Play(eSoundEvent, i_Transform);
        }

        /// <summary>
        /// i_StartTime is passed unchanged to the handler's PlayAtTime.
        /// </summary>
        public void PlayAtTime(AudioBankID i_BankName, string i_SoundEvent, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                m_AudioHandler[i_BankName].PlayAtTime(i_SoundEvent, i_Transform, i_StartTime);
        }

        public void PlayAtTime(AudioBankID i_BankName, AudioID_Global i_SoundEvent, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                m_AudioHandler[i_BankName].PlayAtTime(i_SoundEvent, i_Transform, i_StartTime);
        }

        public void PlayAtTime(AudioID_Global i_SoundEvent, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
                m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].PlayAtTime(i_SoundEvent, i_Transform, i_StartTime);
        }
        public void PlayAtTime(string i_SoundEvent, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            AudioID_Global eSoundEvent = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(eSoundEvent))
                m_AudioHandler[m_UnifyAudioID[eSoundEvent]].PlayAtTime(eSoundEvent, i_Transform, i_StartTime);
        }

        public void Stop(AudioBankID i_BankName, string i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                m_AudioHandler[i_BankName].Stop(i_SoundEvent);
        }
        public void Stop(AudioBankID i_BankName, AudioID_Global i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                m_AudioHandler[i_BankName].Stop(i_SoundEvent);
        }

        public void Stop(AudioID_Global i_SoundEvent)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
                m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].Stop(i_SoundEvent);
        }
        public void Stop(string i_SoundEvent, Transform i_Transform = null)
        {
            AudioID_Global eSoundEvent = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(eSoundEvent))
                m_AudioHandler[m_UnifyAudioID[eSoundEvent]].Stop(eSoundEvent);
        }

        public void Pause(AudioBankID i_BankName, string i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                m_AudioHandler[i_BankName].Pause(i_SoundEvent);
        }
        public void Pause(AudioBankID i_BankName, AudioID_Global i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                m_AudioHandler[i_BankName].Pause(i_SoundEvent);
        }
        public void Pause(AudioID_Global i_SoundEvent)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
                m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].Pause(i_SoundEvent);
        }
        public void Pause(string i_SoundEvent, Transform i_Transform = null)
        {
            AudioID_Global eSoundEvent = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(eSoundEvent))
                m_AudioHandler[m_UnifyAudioID[eSoundEvent]].Pause(eSoundEvent);
        }

        /// <summary>
        /// Returns false both when the sound is not playing and when the bank is not registered.
        /// </summary>
        public bool IsPlaying(AudioBankID i_BankName, string i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                return m_AudioHandler[i_BankName].IsPlaying(i_SoundEvent);
            return false;
        }
        public bool IsPlaying(AudioBankID i_BankName, AudioID_Global i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                return m_AudioHandler[i_BankName].IsPlaying(i_SoundEvent);
            return false;
        }
        public bool IsPlaying(AudioID_Global i_SoundEvent)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
                return m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].IsPlaying(i_SoundEvent);
            return false;
        }
        public void IsPlaying(string i_SoundEvent, Transform i_Transform = null)
        {

            AudioID_Global eSoundEvent = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(eSoundEvent))
                m_AudioHandler[m_UnifyAudioID[eSoundEvent]].IsPlaying(eSoundEvent);
        }
        
        public bool IsLooping(AudioBankID i_BankName, string i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                return m_AudioHandler[i_BankName].IsLooping(i_SoundEvent);
            return false;
        }
        public bool IsLooping(AudioBankID i_BankName, AudioID_Global i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
                return m_AudioHandler[i_BankName].IsLooping(i_SoundEvent);
            return false;
        }
        public bool IsLooping(AudioID_Global i_SoundEvent)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
                return m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].IsLooping(i_SoundEvent);
            return false;
        }
        public void IsLooping(string i_SoundEvent, Transform i_Transform = null)
        {

            AudioID_Global eSoundEvent = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(eSoundEvent))
                m_AudioHandler[m_UnifyAudioID[eSoundEvent]].IsLooping(eSoundEvent);
        }

        /// <summary>
        /// Writes the exposed mixer parameter "volume" in decibels: -80, the mixer's silent floor,
        /// to mute and 0 for unity gain.
        /// </summary>
        public void MuteAll(bool i_Mute)
        {
            Singleton<AudioManager>.Instance.m_MainMixer.SetFloat("volume", i_Mute ? -80 : 0);
        }
        public void MuteBank(AudioBankID i_BankName, bool i_Mute)
        {
        }
        public void SetVolumeAll(float i_Volume)
        {
        }
        /// <summary>
        /// Does nothing while m_AllSoundsModified is true or when the bank is not registered.
        /// </summary>
        public void SetVolumeBank(AudioBankID i_BankName, float i_Volume)
        {
            if (m_AllSoundsModified)
                return;

            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                SetVolumeHandler(m_AudioHandler[i_BankName], i_Volume);
            }
        }

        public void SetExposedParameter(string i_Parameter, float i_Value)
        {
            Singleton<AudioManager>.Instance.m_MainMixer.SetFloat(i_Parameter, i_Value);
        }

        /// <summary>
        /// Returns -80, the silent end of the mixer's decibel range, when GetFloat finds no exposed
        /// parameter by that name.
        /// </summary>
        public float GetExposedParameter(string i_Parameter)
        {
            float result;

            if(Singleton<AudioManager>.Instance.m_MainMixer.GetFloat(i_Parameter,out result))
                return result;

            result = -80;
            return -80;
        }
        private void SetVolumeHandler(AudioHandler i_Handler, float i_Volume)
        {
        }

        /// <summary>
        /// i_Transition is the blend time in seconds handed to AudioMixerSnapshot.TransitionTo; the
        /// snapshot is looked up by name on each call.
        /// </summary>
        public void SetSnapshot(string i_Snapshot, float i_Transition)
        {
            Singleton<AudioManager>.Instance.m_MainMixer.FindSnapshot(i_Snapshot).TransitionTo(i_Transition);
        }
        /// <summary>
        /// Blends back to the snapshot named by m_MainSnapshot, undoing a SetSnapshot.
        /// </summary>
        public void RemoveSnapshot(float i_Transition)
        {
            Singleton<AudioManager>.Instance.m_MainMixer.FindSnapshot(m_MainSnapshot).TransitionTo(i_Transition);
        }

        /// <summary>
        /// Needs the exact member name; Enum.Parse also accepts numeric strings, and any failure,
        /// including null or an unknown name, returns NONE.
        /// </summary>
        private AudioBankID GetBankID(string i_ID)
        {
            try
            {
                return (AudioBankID)System.Enum.Parse(typeof(AudioBankID), i_ID);
            }
            catch
            {
                if (!String.IsNullOrEmpty(i_ID)) { }
                return AudioBankID.NONE;
            }
        }
        /// <summary>
        /// Slashes become underscores before parsing, so "A/B" is parsed as A_B. A null id makes
        /// Replace throw, which the catch turns into NONE like any other unparsable string.
        /// </summary>
        private AudioID_Global GetSoundID(string i_ID)
        {
            try
            {
                return (AudioID_Global)System.Enum.Parse(typeof(AudioID_Global), i_ID.Replace("/", "_"));
            }
            catch
            {
                if (!String.IsNullOrEmpty(i_ID)) { }
                return AudioID_Global.NONE;
            }
        }

    }
}
