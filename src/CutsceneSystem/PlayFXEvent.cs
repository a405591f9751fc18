/*
 * Creates an effect prefab from Resources under the view's elements at the data's position and
 * registers it with the cutscene. The event ends once the longest particle system duration in the
 * effect has passed.
 */
using System;
using UnityEngine;

namespace CutsceneSystem
{
    public class PlayFXEvent : CutsceneEvent
    {
        private PlayFXEventData m_Data;

        private float m_Duration;
        private float m_Timer;

        public PlayFXEvent(Cutscene i_Cutscene, PlayFXEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            CutsceneWindow window = m_Cutscene.View;

            GameObject fx_prefab = Resources.Load<GameObject>(m_Data.FX);
            GameObject fx = UnityEngine.Object.Instantiate<GameObject>(fx_prefab, window.Elements);
            // "Sparks(Clone)" becomes "Sparks", so the instance keeps the prefab's name.
            fx.name = fx.name.Replace("(Clone)", string.Empty);

            float position_x = window.GetPosition(SideType.Left, m_Data.X);
            float position_y = window.GetHeightPosition(m_Data.Y);
            fx.transform.localPosition = new Vector3(position_x, position_y, m_Data.Z);
            // Replaces the prefab's own local scale with one.
            fx.transform.localScale = Vector3.one;

            m_Cutscene.AddFX(fx);

            CalculateDuration(fx);
        }

        public override void OnExecute()
        {
            base.OnExecute();

            m_Timer += Time.deltaTime;
            if (m_Timer >= m_Duration)
                OnEnd();
        }

        private void CalculateDuration(GameObject i_FX)
        {
            // Takes the longest main duration among the systems in the effect and its children:
            // 1.2 and 2.5 give 2.5. With no systems, m_Duration stays 0 and the event ends on its
            // first OnExecute.
            ParticleSystem[] particles = i_FX.GetComponentsInChildren<ParticleSystem>();
            if (particles != null)
            {
                for (int i = 0; i < particles.Length; i++)
                {
                    if (particles[i].main.duration > m_Duration)
                        m_Duration = particles[i].main.duration;
                }
            }
        }
    }
}
