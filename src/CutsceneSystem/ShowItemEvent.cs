/*
 * Instantiates an item prefab under the view's elements at the data's X, Y and Z, registers it
 * with the cutscene, and ends on its first execution.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class ShowItemEvent : CutsceneEvent
    {
        ShowItemEventData m_Data = null;

        public ShowItemEvent(Cutscene i_Cutscene, ShowItemEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();
            // GetItem throws for a name missing from CutsceneResources.
            CutsceneItem item = m_Cutscene.Resources.GetItem(m_Data.Name);
            CutsceneItem inst = GameObject.Instantiate(item, m_Cutscene.View.Elements, true);
            inst.ItemName = m_Data.Name;
            // Items always use the left-side mapping of X, since the data carries no side.
            float x = m_Cutscene.View.GetPosition(SideType.Left, m_Data.X);
            float y = m_Cutscene.View.GetHeightPosition(m_Data.Y);
            inst.transform.localPosition = new Vector3(x, y, m_Data.Z);
            inst.transform.localRotation = Quaternion.identity;
            m_Cutscene.AddItem(inst);
        }

        public override void OnExecute()
        {
            base.OnExecute();
            OnEnd();
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
