/*
 * Drives a set of layered audio events from one blend power value (0 to
 * AudioEventGroup.m_MaxPower), where each layer is heard only while the power sits inside its own
 * start-to-end range, with optional fade curves at either edge. Play marks the container as
 * playing and applies the power. While it stays playing, Update re-applies it every frame, so
 * changing the power crossfades the layers. Pause and resume, mute and unmute all act on the
 * layers and then return to SetPower to recompute the volumes. The cached m_ContainAudioSource
 * flag, set once any group has a layer, gates most of these paths.
 */
namespace DRAVATRO.Audio
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class AudioBlendContainer : AudioEventBase
    {
        /// <summary>
        /// Set true by CheckForAudioSource and never reset to false here; Pause, Mute and
        /// ResumeSound touch layers only while it is set.
        /// </summary>
        private bool m_ContainAudioSource;
        /// <summary>
        /// Set by Play and cleared by Stop; pausing leaves it true and sets Paused instead.
        /// </summary>
        private bool m_IsPlaying;
        /// <summary>
        /// Direct assignment is not clamped, but Update passes the value through SetPower each
        /// frame while playing, which clamps it then.
        /// </summary>
        public float m_BlendPower;
        [SerializeField]
        public List<AudioEventGroup> m_AudioEventGroupList = new List<AudioEventGroup>();

        protected override void Awake()
        {
            base.Awake();
            this.m_IsPlaying = false;
            this.CheckForAudioSource();
        }

        /// <summary>
        /// Returns true at the first group holding any entry, even if that entry's m_AudioEvent is
        /// null; an empty group list returns false and leaves the flag untouched.
        /// </summary>
        private bool CheckForAudioSource()
        {
            for (int i = 0; i < this.m_AudioEventGroupList.Count; i++)
            {
                if (this.m_AudioEventGroupList[i].m_BlendAudioEvents.Count > 0)
                {
                    this.m_ContainAudioSource = true;
                    return true;
                }
            }
            return false;
        }

        private bool IsInRange(float i_Value, float i_Min, float i_Max)
        {
            // Inclusive at both ends, so with adjacent ranges 0-50 and 50-100 a power of exactly
            // 50 counts as inside both layers.
            return ((i_Value >= i_Min) && (i_Value <= i_Max));
        }

        /// <summary>
        /// With no layers yet cached this rescans the groups first, then reports whether the
        /// container was started and is not paused.
        /// </summary>
        public override bool IsPlaying()
        {
            if (this.m_ContainAudioSource)
            {
                return (!this.Paused && this.m_IsPlaying);
            }
            return (CheckForAudioSource() && !this.Paused && this.m_IsPlaying);
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            if (this.m_ContainAudioSource)
            {
                // Muting writes volume 0 straight to every layer; unmuting does not restore
                // earlier volumes but recomputes them from the current blend power.
                if (i_Enable)
                {
                    for (int i = 0; i < this.m_AudioEventGroupList.Count; i++)
                    {
                        for (int j = 0; j < this.m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
                        {
                            if (this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                            {
                                this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.SetVolume(0f);
                            }
                        }
                    }
                }
                else
                {
                    this.SetPower(this.m_BlendPower);
                }
            }
        }

        protected override void OnDestroy()
        {
        }

        /// <summary>
        /// With no layers the Paused flag is never set, so a later Play takes the normal start path
        /// rather than the resume path.
        /// </summary>
        public override void Pause()
        {
            if (this.m_ContainAudioSource)
            {
                for (int i = 0; i < this.m_AudioEventGroupList.Count; i++)
                {
                    for (int j = 0; j < this.m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
                    {
                        if (this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                        {
                            this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Pause();
                        }
                    }
                }
                // IsPlaying reports false while Paused, so Update stops reapplying the power until
                // Play resumes.
                this.Paused = true;
            }
        }

        /// <summary>
        /// The transform argument is ignored and base.Play always receives null; a resume from
        /// pause skips base.Play entirely.
        /// </summary>
        public override void Play(Transform i_Transform = null)
        {
            if (this.Paused)
            {
                this.Paused = false;
                this.ResumeSound();
            }
            else
            {
                if (!this.IsPlaying())
                {
                    if (!this.m_IsPlaying)
                    {
                        this.m_IsPlaying = true;
                    }
                    // m_IsPlaying is set first so the IsPlaying check inside SetPower passes
                    // (given a layer exists) and the layers get their volumes.
                    this.SetPower(this.m_BlendPower);
                }
                base.Play(null);
            }
        }

        /// <summary>
        /// Restarts every non-null layer, including ones outside the current range; the SetPower
        /// that follows zeroes and stops those again.
        /// </summary>
        private void ResumeSound()
        {
            if (this.m_ContainAudioSource)
            {
                for (int i = 0; i < this.m_AudioEventGroupList.Count; i++)
                {
                    for (int j = 0; j < this.m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
                    {
                        if (this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                        {
                            this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Play(null);
                        }
                    }
                }
            }
            this.SetPower(this.m_BlendPower);
        }

        /// <summary>
        /// Out-of-range input is clamped, e.g. 130 becomes 100 and -5 becomes 0, and is stored even
        /// when muted or not playing so the next Play or unmute uses it.
        /// </summary>
        public void SetPower(float i_Power)
        {
            this.m_BlendPower = Mathf.Clamp(i_Power, 0f, AudioEventGroup.m_MaxPower);
            if (!this.m_Mute && this.IsPlaying())
            {
                for (int i = 0; i < this.m_AudioEventGroupList.Count; i++)
                {
                    for (int j = 0; j < this.m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
                    {
                        if (this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                        {
                            this.UpdateBlendAudioEventVolume(this.m_AudioEventGroupList[i].m_BlendAudioEvents[j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every layer gets the same flat volume, overriding the blend until the next SetPower,
        /// which Update runs each frame while playing.
        /// </summary>
        public override void SetVolume(float i_Volume)
        {
            base.SetVolume(i_Volume);
            for (int i = 0; i < this.m_AudioEventGroupList.Count; i++)
            {
                for (int j = 0; j < this.m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
                {
                    if (this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                    {
                        this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.SetVolume(this.m_Mute ? 0f : i_Volume);
                    }
                }
            }
        }

        /// <summary>
        /// Only layers that currently report playing are stopped.
        /// </summary>
        public override void Stop()
        {
            this.m_IsPlaying = false;
            base.Stop();
            for (int i = 0; i < this.m_AudioEventGroupList.Count; i++)
            {
                for (int j = 0; j < this.m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
                {
                    if ((this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null) && this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.IsPlaying())
                    {
                        this.m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Stop();
                    }
                }
            }
        }

        public void Update()
        {
            if (this.IsPlaying())
            {
                this.SetPower(this.m_BlendPower);
            }
        }

        /// <summary>
        /// Example: a layer from 0 to 50 whose end curve has keys at 40 and 50; at power 45 the
        /// volume is that curve evaluated at 45, at 20 neither curve covers it so volume is 1, and
        /// at 60 it is out of range, set to 0 and stopped. A curve is used only with exactly two
        /// keys, and the end curve is checked before the start curve when both cover the power.
        /// </summary>
        private void UpdateBlendAudioEventVolume(BlendAudioEvent i_AudioEvent)
        {
            if (this.IsInRange(this.m_BlendPower, i_AudioEvent.m_StartPower, i_AudioEvent.m_EndPower))
            {
                // Entering its range starts a layer that is not already playing.
                if (!i_AudioEvent.m_AudioEvent.IsPlaying())
                {
                    i_AudioEvent.m_AudioEvent.Play(null);
                }
                if (((i_AudioEvent.m_EndCurve.keys.Length == 2) && this.IsInRange(this.m_BlendPower, i_AudioEvent.m_EndCurve.keys[0].time, i_AudioEvent.m_EndCurve.keys[1].time)))
                {
                    i_AudioEvent.m_AudioEvent.SetVolume(i_AudioEvent.m_EndCurve.Evaluate(this.m_BlendPower));
                }
                else if (((i_AudioEvent.m_StartCurve.keys.Length == 2) && this.IsInRange(this.m_BlendPower, i_AudioEvent.m_StartCurve.keys[0].time, i_AudioEvent.m_StartCurve.keys[1].time)))
                {
                    i_AudioEvent.m_AudioEvent.SetVolume(i_AudioEvent.m_StartCurve.Evaluate(this.m_BlendPower));
                }
                else
                {
                    i_AudioEvent.m_AudioEvent.SetVolume(1f);
                }
            }
            else
            {
                i_AudioEvent.m_AudioEvent.SetVolume(0f);
                if (i_AudioEvent.m_AudioEvent.IsPlaying())
                {
                    i_AudioEvent.m_AudioEvent.Stop();
                }
            }
        }
        [Serializable]
        public class AudioEventGroup
        {
            public string m_GroupName;
            public List<BlendAudioEvent> m_BlendAudioEvents = new List<BlendAudioEvent>();
            /// <summary>
            /// Static, so one limit is shared by every group and container; it sets both the
            /// SetPower clamp and the spread in AjustBlendAudioEvents.
            /// </summary>
            public static float m_MaxPower = 100f;

            /// <summary>
            /// Splits 0 to m_MaxPower into equal back-to-back slices by list index, e.g. four
            /// layers with a maximum of 100 get 0-25, 25-50, 50-75 and 75-100. It overwrites any
            /// hand-set ranges, leaves the curves alone and does nothing for an empty list.
            /// </summary>
            public void AjustBlendAudioEvents()
            {
                for (int i = 0; i < this.m_BlendAudioEvents.Count; i++)
                {
                    this.m_BlendAudioEvents[i].m_StartPower = Mathf.Clamp((((float)i) / ((float)this.m_BlendAudioEvents.Count)) * m_MaxPower, 0f, m_MaxPower);
                    this.m_BlendAudioEvents[i].m_EndPower = Mathf.Clamp((((float)(i + 1)) / ((float)this.m_BlendAudioEvents.Count)) * m_MaxPower, 0f, m_MaxPower);
                }
            }
        }

        [Serializable]
        public class BlendAudioEvent
        {
            public AudioEventBase m_AudioEvent;
            public float m_StartPower;
            public float m_EndPower;
            /// <summary>
            /// The two key times mark the span over which the curve value replaces the layer's full
            /// volume.
            /// </summary>
            public AnimationCurve m_StartCurve = new AnimationCurve();
            public AnimationCurve m_EndCurve = new AnimationCurve();
        }
    }
}
