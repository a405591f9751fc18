/*
 * Waits for the player to swipe in a set direction near a set point. OnStart subscribes to the
 * view's swipe input and spawns a finger hint at that point. OnSwipe checks each swipe's direction
 * and viewport position, and a match ends the event. OnEnd plays a sound, unsubscribes, and
 * destroys the hint, so it must run once for each start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CutsceneSystem
{
    public class SwipeEvent : CutsceneEvent
    {
        SwipeEventData m_Data;
        GameObject m_SwipeFinger = null;
        
        public SwipeEvent(Cutscene i_Cutscene, SwipeEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();
            m_Cutscene.View.Input.Swipe_Evt += OnSwipe;

            m_SwipeFinger = GameObject.Instantiate(m_Cutscene.Resources.SwipeFinger, m_Cutscene.View.Elements, true);
            if(m_Data.Direction == FingerInput.SwipeType.Down)
            {
                // Plays the finger animation backwards for a downward swipe, so one animation
                // serves both directions.
                m_SwipeFinger.GetComponent<Animator>().SetFloat("Speed", -1);
            }

            float x = m_Cutscene.View.GetPosition(SideType.Left, m_Data.X);
            float y = m_Cutscene.View.GetHeightPosition(m_Data.Y);
            // Sets the world position, whereas the other events in this folder set localPosition.
            m_SwipeFinger.transform.position = new Vector3(x, y, 0);
        }

        public override void OnExecute()
        {
            base.OnExecute();
        }

        public void OnSwipe(PointerEventData i_Data, FingerInput.SwipeType i_Direction)
        {
            if(i_Direction == m_Data.Direction)
            {
                Camera cam = DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.UICamera;
                // Converts pixels to 0..1 viewport space so the check uses the same units as X, Y
                // and Range; a swipe at the screen centre gives (0.5, 0.5).
                var point = cam.ScreenToViewportPoint(i_Data.position);

                // Both axes must pass InRange with the same Range. A right-direction swipe outside
                // that area is ignored, and the event keeps waiting.
                if (point.x.InRange(m_Data.X, m_Data.Range) && point.y.InRange(m_Data.Y, m_Data.Range))
                {
                    OnEnd();
                }
            }
        }

        public override void OnEnd()
        {
            // With no current mystery, or with a villain other than the named one, the first sound
            // plays; otherwise the second.
            if (MysteryManager.Instance.CurrentMystery == null || MysteryManager.Instance.CurrentMystery.Data.m_Villain != "CrimsonCloak")
                DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.seq_outro_villain_unmask);
            else
                DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.seq_various_dropper);
 

            // Unsubscribing stops later swipes from calling OnEnd a second time.
            m_Cutscene.View.Input.Swipe_Evt -= OnSwipe;
            GameObject.Destroy(m_SwipeFinger);
            base.OnEnd();
        }
    }
}
