/*
 * Turns one serialized cutscene event record into a runtime event object bound to its owning
 * cutscene. It does this in one call: the record's type string is parsed into a CutsceneEventType,
 * and the first branch whose enum value matches builds that event's class. The record's untyped
 * info payload is handed to that class as its own data type. The factory holds no state, so one
 * instance can serve any number of cutscenes and records in any order.
 */
namespace CutsceneSystem
{
    public class CutsceneEventFactory
    {
        /// <summary>
        /// Each call returns a new event object, so calling twice with the same record yields two
        /// separate events; the parsed enum value alone decides which class is built.
        /// </summary>
        public CutsceneEvent CreateEvent(
            Cutscene i_Cutscene,
            CutsceneEventData i_Data)
        {
            // The type is stored as text in the data, so it is converted to the enum once here and
            // every later branch compares against this single value.
            CutsceneEventType type = CutsceneEventTypeHelper.ParseEventType(i_Data.m_Type);

            // Branches are tested top to bottom and each returns immediately, so at most one event
            // is created per call.
            if (type == CutsceneEventType.Empty)
            {
                // Each payload is cast with "as", so a record whose info object is not the
                // expected data class passes null to the constructor instead of throwing here.
                return new EmptyEvent(i_Cutscene, i_Data.m_Info as EmptyEventData);
            }
            else if (type == CutsceneEventType.ShowCharacter)
            {
                return new ShowCharacterEvent(i_Cutscene, i_Data.m_Info as ShowCharacterEventData);
            }
            else if (type == CutsceneEventType.HideCharacter)
            {
                return new HideCharacterEvent(i_Cutscene, i_Data.m_Info as HideCharacterEventData);
            }
            else if (type == CutsceneEventType.Wait)
            {
                return new WaitEvent(i_Cutscene, i_Data.m_Info as WaitEventData);
            }
            else if (type == CutsceneEventType.NextButton)
            {
                // The NextButton type is built as a NextWaitEvent, so the enum name and the class
                // name differ for this case.
                return new NextWaitEvent(i_Cutscene, i_Data.m_Info as NextWaitEventData);
            }
            else if (type == CutsceneEventType.PlayAnimation)
            {
                return new PlayAnimationEvent(i_Cutscene, i_Data.m_Info as PlayAnimationEventData);
            }
            else if (type == CutsceneEventType.ShowBubble)
            {
                return new ShowBubbleEvent(i_Cutscene, i_Data.m_Info as ShowBubbleEventData);
            }
            else if (type == CutsceneEventType.HideBubble)
            {
                return new HideBubbleEvent(i_Cutscene, i_Data.m_Info as HideBubbleEventData);
            }
            else if (type == CutsceneEventType.AddEmojis)
            {
                return new AddEmojisEvent(i_Cutscene, i_Data.m_Info as AddEmojisEventData);
            }
            else if (type == CutsceneEventType.MoveCharacter)
            {
                // MoveCharacter is built as the generic-named MoveEvent, while item movement below
                // has its own MoveItemEvent class.
                return new MoveEvent(i_Cutscene, i_Data.m_Info as MoveEventData);
            }
            else if (type == CutsceneEventType.ChangeBackground)
            {
                return new ChangeBackgroundEvent(i_Cutscene, i_Data.m_Info as ChangeBackgroundEventData);
            }
            else if (type == CutsceneEventType.ShowText)
            {
                return new ShowTextEvent(i_Cutscene, i_Data.m_Info as ShowTextEventData);
            }
            else if (type == CutsceneEventType.PlaySound)
            {
                return new PlaySoundEvent(i_Cutscene, i_Data.m_Info as PlaySoundEventData);
            }
            else if (type == CutsceneEventType.ShowVideo)
            {
                return new ShowVideoEvent(i_Cutscene, i_Data.m_Info as ShowVideoEventData);
            }
            else if (type == CutsceneEventType.HideText)
            {
                return new HideTextEvent(i_Cutscene, i_Data.m_Info as HideTextEventData);
            }
            else if (type == CutsceneEventType.ShowItem)
            {
                return new ShowItemEvent(i_Cutscene, i_Data.m_Info as ShowItemEventData);
            }
            else if (type == CutsceneEventType.MoveItem)
            {
                return new MoveItemEvent(i_Cutscene, i_Data.m_Info as MoveItemEventData);
            }
            else if (type == CutsceneEventType.HideItem)
            {
                return new HideItemEvent(i_Cutscene, i_Data.m_Info as HideItemEventData);
            }
            else if (type == CutsceneEventType.Swipe)
            {
                return new SwipeEvent(i_Cutscene, i_Data.m_Info as SwipeEventData);
            }
            else if (type == CutsceneEventType.PlayItemAnimation)
            {
                return new PlayItemAnimationEvent(i_Cutscene, i_Data.m_Info as PlayItemAnimationEventData);
            }
            else if (type == CutsceneEventType.StartSMSConversation)
            {
                // The SMS events (start, add, add emojis, stop) are separate types, each created
                // independently from its own record.
                return new StartSMSConversationEvent(i_Cutscene, i_Data.m_Info as StartSMSConversationEventData);
            }
            else if (type == CutsceneEventType.AddSMS)
            {
                return new AddSMSEvent(i_Cutscene, i_Data.m_Info as AddSMSEventData);
            }
            else if (type == CutsceneEventType.AddSMSEmojis)
            {
                return new AddSMSEmojisEvent(i_Cutscene, i_Data.m_Info as AddSMSEmojisEventData);
            }
            else if (type == CutsceneEventType.StopSMSConversation)
            {
                return new StopSMSConversationEvent(i_Cutscene, i_Data.m_Info as StopSMSConversationEventData);
            }
            else if (type == CutsceneEventType.Pause)
            {
                return new PauseEvent(i_Cutscene, i_Data.m_Info as PauseEventData);
            }
            else if (type == CutsceneEventType.PlayVO)
            {
                return new PlayVOEvent(i_Cutscene, i_Data.m_Info as PlayVOEventData);
            }
            else if (type == CutsceneEventType.PlayFX)
            {
                return new PlayFXEvent(i_Cutscene, i_Data.m_Info as PlayFXEventData);
            }
            else if (type == CutsceneEventType.StopFX)
            {
                return new StopFXEvent(i_Cutscene, i_Data.m_Info as StopFXEventData);
            }
            else if (type == CutsceneEventType.SwapMaterials)
            {
                return new SwapMaterialsEvent(i_Cutscene, i_Data.m_Info as SwapMaterialsEventData);
            }

            // Reached when the parsed type matches none of the branches above, so callers receive
            // null rather than an exception and must check for it.
            return null;
        }
    }
}
