/*
 * Plays one child audio event picked from a list on each Play, either by weighted chance or from a
 * precomputed shuffle order, and tracks that child as the current one. Weights are summed and the
 * shuffle buffer is built once in Awake, so weight changes after Awake do not change m_WeightMax,
 * and switching to Shuffle after Awake finds no buffer and plays nothing. Pause, resume, volume
 * and stop act only on the current child, and the child's end is forwarded through SendAudioEnded
 * and clears the current child.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace DRAVATRO.Audio
{
    [RequireComponent(typeof(AudioController))]
    public class AudioRandom : AudioEventBase
    {
        public enum RandomType
        {
            FullRandom,
            /// <summary>
            /// Same weighted pick as FullRandom, but a pick equal to the current child moves on to
            /// the next entry, wrapping to the first.
            /// </summary>
            NoRepeat,
            Shuffle,
        }

        public RandomType m_RandomType;

        [Serializable]
        public class AudioEventCollection
        {
            public AudioEventBase m_AudioEvent;
            /// <summary>
            /// Relative chance; entries default to the maximum weight, so an untouched list picks
            /// evenly.
            /// </summary>
            public float m_Weight = AudioRandom.m_SliderWeightMax;
        }

        public const float m_SliderWeightMax = 100;
        /// <summary>
        /// Number of shuffled copies of the index list stored back to back in m_RandomShuttle.
        /// </summary>
        public const int m_ShuttleLoopMax = 4;
        public List<AudioEventCollection> m_AudioEventList = new List<AudioEventCollection>();

        /// <summary>
        /// Sum of all weights, computed in Awake by CalcutWeight.
        /// </summary>
        private float m_WeightMax = 0;
       
        /// <summary>
        /// Null before the first pick, after Stop, and after the current child reports its end.
        /// </summary>
        private AudioEventCollection m_CurrentPlayedAudio;

        /// <summary>
        /// Event indexes stored as bytes, in m_ShuttleLoopMax blocks that each hold every index
        /// once.
        /// </summary>
        private byte[] m_RandomShuttle;
        private int m_RandomShuttleIndex;

        protected override void Awake()
        {
            base.Awake();
            m_CurrentPlayedAudio = null;
            CalcutWeight();
            
            enabled = false;
            
            PrepareShuttlebuffer();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_CurrentPlayedAudio = null; 
        }

        public override void Play(Transform i_Transform = null)
        {
            // Resuming replays the paused child without a new pick; if no child is current, a new
            // one is picked instead.
            if (Paused)
            {
                Paused = false;
                if (m_CurrentPlayedAudio != null)
                {
                    m_CurrentPlayedAudio.m_AudioEvent.Play();
                    return;
                }
            }

            base.Play();

            
            if (i_Transform == null)
                i_Transform = transform;

            switch (m_RandomType)
            {
                case RandomType.FullRandom:
                    PlayFullRandom(i_Transform); break;
                case RandomType.NoRepeat:
                    PlayFullRandom(i_Transform); break;
                case RandomType.Shuffle:
                    if (m_RandomShuttle != null)
                    {
                        // The index grows and is wrapped by the buffer length, so after the last
                        // block the same order repeats: with 3 events the buffer holds 12 entries
                        // and the 13th Play reads entry 0 again.
                        m_CurrentPlayedAudio = m_AudioEventList[m_RandomShuttle[m_RandomShuttleIndex++ % m_RandomShuttle.Length]];
                        // Any earlier subscription is removed before Play and the handler is added
                        // after it, so it is subscribed once. The end callback removes it.
                        m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded -= CallbackAudioEnded;
                        m_CurrentPlayedAudio.m_AudioEvent.Play(i_Transform);
                        m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
                    }
                    break;
            }
        }

        public override void Stop()
        {
            Paused = false;
            base.Stop();
            
            if (m_CurrentPlayedAudio != null)
            {
                m_CurrentPlayedAudio.m_AudioEvent.Stop();
                m_CurrentPlayedAudio = null;
            }
        }

        public override bool IsPlaying()
        {
            if (m_CurrentPlayedAudio != null)
                return m_CurrentPlayedAudio.m_AudioEvent.IsPlaying();
            return false;
        }
        public override void Pause()
        {
            base.Pause();
            // Paused is set only when a child was actually playing, so pausing an idle event
            // leaves Paused false and a later Play picks afresh.
            if (m_CurrentPlayedAudio != null && m_CurrentPlayedAudio.m_AudioEvent.IsPlaying())
            {
                m_CurrentPlayedAudio.m_AudioEvent.Pause();
                Paused = true;
            }
        }
        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            if (i_Enable)
                SetVolume(0);
        }

        public override void SetVolume(float i_Volume)
        {
            if (m_CurrentPlayedAudio == null ||  m_CurrentPlayedAudio.m_AudioEvent == null) return;
            m_CurrentPlayedAudio.m_AudioEvent.SetVolume(i_Volume);
        }

        /// <summary>
        /// Walks the cumulative weights until they reach a random number drawn from 0 to
        /// m_WeightMax inclusive. Example: weights 100 and 50 give a total of 150; a draw of 120 is
        /// not reached by 100 at the first entry but is by 150 at the second, so the second plays.
        /// An empty list plays nothing.
        /// </summary>
        private void PlayFullRandom(Transform i_Transform)
        {
            var kWeight = 0.0f;
            var fRand = UnityEngine.Random.Range(0f, m_WeightMax);
            int size = m_AudioEventList.Count;
            for (int i = 0; i < size; ++i)
            {
                kWeight += m_AudioEventList[i].m_Weight;
                if (kWeight >= fRand)
                {
                    if (m_RandomType == RandomType.NoRepeat && m_CurrentPlayedAudio == m_AudioEventList[i])
                        i = ++i % m_AudioEventList.Count;

                    m_CurrentPlayedAudio = m_AudioEventList[i];
                    m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded -= CallbackAudioEnded;
                    m_CurrentPlayedAudio.m_AudioEvent.Play(i_Transform);
                    m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
                    break;
                }
            }
        }

        /// <summary>
        /// Fills each block with the indexes 0 to Count-1 and shuffles the blocks separately, so
        /// every event plays once per block.
        /// </summary>
        private void PrepareShuttlebuffer()
        {
            if (m_RandomType != RandomType.Shuffle)
                return;
            m_RandomShuttle = new byte[m_AudioEventList.Count * m_ShuttleLoopMax];

            //Fill buffer
            for (int i = 0; i < m_ShuttleLoopMax; ++i)
                for (int j = 0; j < m_AudioEventList.Count; ++j)
                    m_RandomShuttle[i * m_AudioEventList.Count + j] = (byte)j;

            for (int i = 0; i < m_ShuttleLoopMax; ++i)
                Shuffle(m_RandomShuttle, i * m_AudioEventList.Count, m_AudioEventList.Count);

            //Avoid first of next cycle same audio
            for(int i = 0;i < m_ShuttleLoopMax;++i)
            if (m_RandomShuttle[m_AudioEventList.Count - 1] == m_RandomShuttle[m_AudioEventList.Count])
            {
                var result = m_RandomShuttle[m_AudioEventList.Count];
                m_RandomShuttle[m_AudioEventList.Count] = m_RandomShuttle[m_AudioEventList.Count + 1];
                m_RandomShuttle[m_AudioEventList.Count + 1] = result;
            }

            m_RandomShuttleIndex = 0;

        }

        /// <summary>
        /// Fisher-Yates shuffle of the i_Size entries starting at i_StartIndex, leaving the rest of
        /// the array untouched.
        /// </summary>
        private void Shuffle(byte[] list, int i_StartIndex, int i_Size)
        {
            byte result;
            for (int i = i_Size - 1; i > 0; --i)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                result = list[j + i_StartIndex];
                list[j+ i_StartIndex] = list[i+ i_StartIndex];
                list[i+ i_StartIndex] = result;
            }
        }


        /// <summary>
        /// Unsubscribes itself so each subscription fires once, and clears the current child so
        /// IsPlaying turns false.
        /// </summary>
        private void CallbackAudioEnded(AudioEventBase i_Event)
        {
            SendAudioEnded();
            i_Event.m_AudioEnded -= CallbackAudioEnded;
            m_CurrentPlayedAudio = null;
        }

        private void CalcutWeight()
        {
            m_WeightMax = 0;
            for (int i = 0; i < m_AudioEventList.Count; ++i)
                m_WeightMax += m_AudioEventList[i].m_Weight;
        }
    }
}
