/*
 * Lists the kinds of step a cutscene can hold, such as showing characters, text, items and SMS
 * messages; Empty, first, is 0.
 */
using DRAVATRO.iCloud;
using UnityEngine;

namespace CutsceneSystem
{
public enum CutsceneEventType
{
Empty,
ShowCharacter,
HideCharacter,
Wait,
NextButton,
PlayAnimation,
ShowBubble,
HideBubble,
AddEmojis,
MoveCharacter,
ChangeBackground,
ShowText,
PlaySound,
ShowVideo,
HideText,
ShowItem,
MoveItem,
HideItem,
Swipe,
PlayItemAnimation,
StartSMSConversation,
AddSMS,
AddSMSEmojis,
StopSMSConversation,
Pause,
PlayVO,
PlayFX,
StopFX,
SwapMaterials

}
}
