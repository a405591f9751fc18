/*
 * Drives exposed AudioMixer parameters along animation curves while it plays, instead of playing a
 * sound itself. Each frame of play advances a shared clock, evaluates every curve at that time and
 * maps the result into the parameter's min to max range on m_AudioMixer's mixer. A parameter is
 * finished once the clock passes its curve's last key, and a Play that is not resuming from a
 * pause restarts all of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace DRAVATRO.Audio
{
    [Serializable]
    public class AudioParameter : AudioEventBase
    {
        /// <summary>
        /// Value ranges keyed by the text before the first underscore of a parameter name;
        /// GetParamMinMaxValues reads them.
        /// </summary>
        public Dictionary<string, float[]> m_ParameterTypes = new Dictionary<string, float[]>()
    {
        {"pit", new float[] { 0.01f, 10f } },
        {"vol", new float[] { -80f, 20f } },
        {"thr", new float[] { -80f, 0f } },
        {"rat", new float[] { 0.2f, 10f } }
    };

        [Serializable]
        public class ModifiableAudioParameter
        {
            public string m_Name;
            public AnimationCurve m_Curve = AnimationCurve.Linear(0, 0, 1, 1);
            public float m_MinValue;
            public float m_MaxValue;
            /// <summary>
            /// Set once the clock passes the curve's last key; Update then skips this parameter
            /// until a fresh Play clears it.
            /// </summary>
            public bool m_IsOver;
        }

        public AudioMixerGroup m_AudioMixer;
        public List<ModifiableAudioParameter> m_ModifiableAudioParameters = new List<ModifiableAudioParameter>();

        float m_Time = 0;
        /// <summary>
        /// True from Play until Stop; IsPlaying also needs Paused to be false.
        /// </summary>
        bool m_IsPlaying = false;
        

        protected override void Awake()
        {
            base.Awake();
        }

        protected void Update()
        {
            // While paused IsPlaying is false, so the clock holds even though the component stays
            // enabled.
            if (IsPlaying())
            {
                m_Time += UnityEngine.Time.deltaTime;
                for (int i = 0; i < m_ModifiableAudioParameters.Count; ++i)
                {
                    if (m_ModifiableAudioParameters[i].m_IsOver)
                        continue;

                    if (m_Time < m_ModifiableAudioParameters[i].m_Curve.keys[m_ModifiableAudioParameters[i].m_Curve.keys.Length - 1].time)
                    {
                        try
                        {
                            // The curve value is clamped to 0..1 and then scaled into the range:
                            // 0.5 with min -80 and max 20 gives 0.5 * 100 - 80 = -30. Exceptions,
                            // such as from an unassigned m_AudioMixer, are swallowed.
                            m_AudioMixer.audioMixer.SetFloat(m_ModifiableAudioParameters[i].m_Name, Mathf.Clamp01(m_ModifiableAudioParameters[i].m_Curve.Evaluate(m_Time)) * (m_ModifiableAudioParameters[i].m_MaxValue - m_ModifiableAudioParameters[i].m_MinValue) + m_ModifiableAudioParameters[i].m_MinValue);
                        }
                        catch { }
                    }
                    else
                        m_ModifiableAudioParameters[i].m_IsOver = true;
                }
            }
        }

        protected override void OnDestroy()
        {           
        }

        public override void Play(Transform i_Transform = null)
        {
            base.Play();

            m_IsPlaying = true;
            enabled = true;
            if (Paused)
            {
                Paused = false;
            }
            else
            {
                m_Time = 0;
                for (int i = 0; i < m_ModifiableAudioParameters.Count; ++i)
                {
                    m_ModifiableAudioParameters[i].m_IsOver = false;
                }
            }

        }
        public override void Stop()
        {
            enabled = false;
            base.Stop();
            m_IsPlaying = false;
        }

        public override void Pause()
        {
            base.Pause();
            Paused = true;
        }
        public override bool IsPlaying()
        {
            return m_IsPlaying && !Paused;
        }
        public override bool IsLooping()
        {
            return false;
        }

        public void GetParamMinMaxValues(ModifiableAudioParameter m_Param)
        {
            float[] minMax;

            // Only the part before the first underscore picks the range, so "vol_Music" gets -80
            // to 20; an unknown prefix leaves both values unchanged.
            string[] nameParts = m_Param.m_Name.Split('_');

            if (m_ParameterTypes.TryGetValue(nameParts[0], out minMax))
            {
                m_Param.m_MinValue = minMax[0];
                m_Param.m_MaxValue = minMax[1];
            }
        }
    }
}
