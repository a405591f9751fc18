/*
 * Does nothing except end on its first OnExecute, acting as a no-op step in a cutscene.
 */
namespace CutsceneSystem
{
    public class EmptyEvent : CutsceneEvent
    {
        public EmptyEvent(Cutscene i_Cutscene, EmptyEventData i_Data) : base(i_Cutscene) {}

        public override void OnExecute()
        {
            base.OnExecute();

            OnEnd();
        }
    }
}
