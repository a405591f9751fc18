/*
 * Hides the view's dialogue text and plays the text-out sound, both inside OnEnd, which its first
 * OnExecute calls, and before base.OnEnd.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;

namespace CutsceneSystem
{
    public class HideTextEvent : CutsceneEvent
    {
        public HideTextEvent(Cutscene i_Cutscene, HideTextEventData i_Data) : base(i_Cutscene)
        {

        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnExecute()
        {
            base.OnExecute();

            OnEnd();
        }

        public override void OnEnd()
        {
            Singleton<AudioManager>.Instance.Play(AudioID_Global.seq_dialog_text_out);
            m_Cutscene.View.HideText();
            base.OnEnd();
        }
    }
}
