/*
 * Defines the serialized data behind cutscenes. A CutsceneData asset holds a list of
 * CutsceneEventData entries. Each entry names its event type as a string and points at a
 * CutsceneEventInfoData subclass that carries that event's parameters. The event classes read
 * those parameters at run time: for example, ShowCharacterEvent reads Name, Side, X, Y, Z, Scale,
 * Anim and FadeTime. Each subclass that overrides GetLayoutRect returns two floats per field it
 * declares, and a few override IsBlocking to report true where the base reports false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CutsceneSystem
{
    /// <summary>
    /// One entry of a cutscene: a type name plus the info object holding that event's parameters.
    /// </summary>
    [System.Serializable]
    public class CutsceneEventData
    {
        /// <summary>
        /// Stores a CutsceneEventType member name rather than the enum value.
        /// CutsceneEventTypeHelper.ParseEventType converts it back and throws if the name no longer
        /// exists, so renaming an enum member breaks entries already saved.
        /// </summary>
        [Enum(typeof(CutsceneEventType))]
        public string m_Type;
        public CutsceneEventInfoData m_Info;
        public int m_ListIndex = -1;
        /// <summary>
        /// This default is independent of CutsceneEventInfoData.Blocking (also true) and of
        /// IsBlocking (false in the base); nothing here ties the three together.
        /// </summary>
        public bool m_Blocking = true;
    }

    /// <summary>
    /// Emojis for a named character. This is one of the four info types whose IsBlocking reports
    /// true.
    /// </summary>
    [System.Serializable]
    public class AddEmojisEventData : CutsceneEventInfoData
    {
        [SerializeField]
        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "", false)]
        public string Name;

        [SerializeField]
        public ResourcesAsset Emojis;

        [SerializeField]
        public float Delay = -1;

        /// <summary>
        /// Six entries, two per field, covering Name, Emojis and Delay.
        /// </summary>
        public override float[] GetLayoutRect()
        {
            return new float[6] { 0.1f, 0.2f, 0.1f, 0.2f, 0.1f, 0.2f };
        }

        public override bool IsBlocking()
        {
            return true;
        }
    }

    /// <summary>
    /// Same fields as AddEmojisEventData except that a Side replaces the character Name. IsBlocking
    /// is not overridden, so it reports false.
    /// </summary>
    [System.Serializable]
    public class AddSMSEmojisEventData : CutsceneEventInfoData
    {    
        [SerializeField]
        public SideType Side;

        [SerializeField]
        public ResourcesAsset Emojis;

        [SerializeField]
        public float Delay = -1;

        public override float[] GetLayoutRect()
        {
            return new float[6] { 0.1f, 0.2f, 0.1f, 0.2f, 0.1f, 0.2f };
        }
    }

    [System.Serializable]
    public class AddSMSEventData : CutsceneEventInfoData
    {
        /// <summary>
        /// Emojis is an int here, unlike the ResourcesAsset of the same name in the two emoji
        /// types.
        /// </summary>
        [SerializeField]
        public SideType Side;

        [SerializeField]
        public int Emojis;


        /// <summary>
        /// Four entries: one pair for Side and one for Emojis.
        /// </summary>
        public override float[] GetLayoutRect() {
            return new float[4] { 0.1f, 0.2f, 0.1f, 0.2f };
        }
    }

    /// <summary>
    /// Carries only a texture asset, so its layout is a single pair.
    /// </summary>
    [System.Serializable]
    public class ChangeBackgroundEventData : CutsceneEventInfoData
    {
        [SerializeField]
        public ResourcesAsset Texture;

        public override float[] GetLayoutRect()
        {
            return new float[2] { 0.1f, 0.25f };
        }
    }

    /// <summary>
    /// Has no fields and no overrides, and lacks the Serializable attribute. It inherits the
    /// one-entry layout and a false IsBlocking, as does PauseEventData.
    /// </summary>
    public class EmptyEventData : CutsceneEventInfoData
    {

    }

    [System.Serializable]
    public class HideBubbleEventData : CutsceneEventInfoData
    {
        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "", false)]
        [SerializeField]
        public string Name;

        public override float[] GetLayoutRect()
        {
            return new float[2] { 0.1f, 0.25f };
        }

    }

    [System.Serializable]
    public class HideCharacterEventData : CutsceneEventInfoData
    {
        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "", false)]
        [SerializeField]
        public string Name;

        /// <summary>
        /// Sits next to FadeTime, whose 0.4 default matches ShowCharacterEventData.FadeTime.
        /// </summary>
        [SerializeField]
        public bool Instant;

        [SerializeField]
        public float FadeTime = 0.4f;

        public override float[] GetLayoutRect()
        {
            return new float[6] { 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f };
        }
    }

    [System.Serializable]
    public class HideItemEventData : CutsceneEventInfoData
    {
        [File("Assets\\Prefabs\\CutsceneElements\\Items\\", "", false)]
        [SerializeField]
        public string Name;

        public override float[] GetLayoutRect()
        {
            return new float[2] { 0.1f, 0.2f };
        }
    }

    /// <summary>
    /// Declares no fields and no GetLayoutRect override, so its layout is the base one-entry array.
    /// </summary>
    [System.Serializable]
    public class HideTextEventData : CutsceneEventInfoData
    {
    }

    /// <summary>
    /// Holds only a horizontal target X for a named character, plus a Time that defaults to 1.
    /// </summary>
    [System.Serializable]
    public class MoveEventData : CutsceneEventInfoData
    {
        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "", false)]
        [SerializeField]
        public string Name;

        [SerializeField]
        public float X;

        [SerializeField]
        public float Time = 1.0f;

        public override float[] GetLayoutRect()
        {
            // Six entries in three pairs: Name, X and Time.
            return new float[6] { 0.1f, 0.2f, 0.05f, 0.1f, 0.1f, 0.1f };
        }
    }

    /// <summary>
    /// The item variant adds Y and Z, so its layout grows to five pairs.
    /// </summary>
    [System.Serializable]
    public class MoveItemEventData : CutsceneEventInfoData
    {
        [SerializeField]
        [File("Assets\\Prefabs\\CutsceneElements\\Items\\", "", false)]
        public string Name;

        [SerializeField]
        public float X;

        [SerializeField]
        public float Y;

        [SerializeField]
        public float Z;

        [SerializeField]
        public float Time = 1.0f;

        public override float[] GetLayoutRect()
        {
            return new float[10] { 0.1f, 0.2f, 0.05f, 0.1f, 0.05f, 0.1f, 0.05f, 0.1f, 0.1f, 0.1f };
        }
    }

    /// <summary>
    /// Not marked Serializable, unlike most siblings. IsBlocking reports true, and HideText
    /// defaults to true.
    /// </summary>
    public class NextWaitEventData : CutsceneEventInfoData
    {
        [SerializeField]
        public bool HideText = true;

        public override bool IsBlocking()
        {
            return true;
        }

        public override float[] GetLayoutRect()
        {
            return new float[2] { 0.1f, 0.1f };
        }
    }

    public class PauseEventData : CutsceneEventInfoData
    {

    }

    [System.Serializable]
    public class PlayAnimationEventData : CutsceneEventInfoData
    {
        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "", false)]
        [SerializeField]
        public string Name;

        /// <summary>
        /// The attribute draws animator parameter names from the character prefabs. The empty
        /// default differs from the "None" default used by the item variant.
        /// </summary>
        [SerializeField]
        [CutsceneAnimatorParameter("Assets\\Prefabs\\CutsceneElements\\Characters\\", "prefab")]
        public string Animation = string.Empty;

        public override float[] GetLayoutRect()
        {
            return new float[4] { 0.1f, 0.25f, 0.25f, 0.25f };
        }
    }

    [System.Serializable]
    public class PlayFXEventData : CutsceneEventInfoData
    {
        /// <summary>
        /// Names an FX prefab. Layout pairs follow the order FX, Z, X, Y, with X and Y defaulting
        /// to 0.5.
        /// </summary>
        [SerializeField]
        [File("Assets\\Art\\FX\\Resources\\", "prefab", false)]
        public string FX;

        [SerializeField]
        public float Z;

        [SerializeField]
        public float X = 0.5f;

        [SerializeField]
        public float Y = 0.5f;

        public override float[] GetLayoutRect()
        {
            return new float[8] { 0.1f, 0.2f, 0.05f, 0.1f, 0.05f, 0.1f, 0.05f, 0.1f };
        }
    }

    [System.Serializable]
    public class PlayItemAnimationEventData : CutsceneEventInfoData
    {
        [File("Assets\\Prefabs\\CutsceneElements\\Items\\", "", false)]
        [SerializeField]
        public string Name;

        [CutsceneAnimatorParameter("Assets\\Prefabs\\CutsceneElements\\Items\\", "prefab")]
        [SerializeField]
        public string Animation = "None";

        public override float[] GetLayoutRect()
        {
            return new float[4] { 0.1f, 0.25f, 0.25f, 0.25f };
        }
    }

    [System.Serializable]
    public class PlaySoundEventData : CutsceneEventInfoData
    {
        /// <summary>
        /// Holds an AudioID_Global member name, NONE by default. PlayVOEventData uses the same
        /// attribute with the vo_ prefix in place of an empty one.
        /// </summary>
        [SerializeField]
        [EnumGroup(typeof(RenneVan.AudioID_Global), "")]
        public string Sound = RenneVan.AudioID_Global.NONE.ToString();

        public override float[] GetLayoutRect()
        {
            return new float[2] { 0.1f, 0.25f };
        }
    }

    [System.Serializable]
    public class PlayVOEventData : CutsceneEventInfoData
    {
        [SerializeField]
        [EnumGroup(typeof(RenneVan.AudioID_Global), "vo_")]
        public string VO = RenneVan.AudioID_Global.NONE.ToString();

        public override float[] GetLayoutRect()
        {
            return new float[2] { 0.1f, 0.25f };
        }
    }

    /// <summary>
    /// Five fields (Name, OffsetX, OffsetY, Emojis, Inverted), hence the ten-entry layout.
    /// </summary>
    [System.Serializable]
    public class ShowBubbleEventData : CutsceneEventInfoData
    {
        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "", false)]
        [SerializeField]
        public string Name;

        [SerializeField]
        public float OffsetX;

        [SerializeField]
        public float OffsetY;

        [SerializeField]
        public int Emojis;

        [SerializeField]
        public bool Inverted;

        public override float[] GetLayoutRect()
        {
            return new float[10] { 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.15f, 0.05f };
        }
    }

    /// <summary>
    /// Read by ShowCharacterEvent. X and Side go to the view's GetPosition and Y to
    /// GetHeightPosition, while Z is used as given. Scale multiplies the pooled object's current
    /// scale, Anim is the trigger fired on entry, and FadeTime goes to FadeToWhite.
    /// </summary>
    [System.Serializable]
    public class ShowCharacterEventData : CutsceneEventInfoData
    {
        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "", false)]
        [SerializeField]
        public string Name;

        [SerializeField]
        public float X;

        [SerializeField]
        public float Z;

        [SerializeField]
        public SideType Side = SideType.Left;

        [CutsceneAnimatorParameter("Assets\\Prefabs\\CutsceneElements\\Characters\\", "prefab")]
        [SerializeField]
        public string Anim = "IdleIn";

        [SerializeField]
        public float Y = -0.25f;

        [SerializeField]
        public float Scale = 1.0f;

        [SerializeField]
        public float FadeTime = 0.4f;

        /// <summary>
        /// These pairs follow the inline labels, not declaration order: Side comes right after X,
        /// and Z sits near the end.
        /// </summary>
        public override float[] GetLayoutRect()
        {
            return new float[16] { 0.06f, 0.1f,             // 0. Name
                                   0.05f, 0.075f,           // 2. X
                                   0.05f, 0.16f,            // 4. Side
                                   0.035f, 0.05f,           // 6. Anim
                                   0.035f, 0.05f,           // 8. Y
                                   0.035f, 0.05f,          // 10. Scale
                                   0.06f, 0.05f,            // 12. Z
                                   0.08f, 0.05f };           // 14. FadeTime
        }
    }

    /// <summary>
    /// No Side field: ShowItemEvent always positions items with SideType.Left.
    /// </summary>
    [System.Serializable]
    public class ShowItemEventData : CutsceneEventInfoData
    {
        [File("Assets\\Prefabs\\CutsceneElements\\Items\\", "", false)]
        [SerializeField]
        public string Name;
            
        [SerializeField]
        public float X;

        [SerializeField]
        public float Y;

        [SerializeField]
        public float Z;

        public override float[] GetLayoutRect()
        {
            return new float[8] { 0.1f, 0.2f, 0.05f, 0.1f, 0.05f, 0.1f, 0.05f, 0.1f };
        }
    }

    [System.Serializable]
    public class ShowTextEventData : CutsceneEventInfoData
    {
        /// <summary>
        /// Name defaults to "None". If ShowTextEvent finds no character for the name, it shows the
        /// text without a speaker.
        /// </summary>
        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "prefab", true)]
        [SerializeField]
        public string Name = "None";

        /// <summary>
        /// Must stay a valid LocID member name, because ShowTextEvent parses it with Enum.Parse,
        /// which throws on an unknown name.
        /// </summary>
        [SerializeField]
        public string Text = LocID.NONE.ToString();

        public override float[] GetLayoutRect()
        {
            return new float[4] { 0.1f, 0.2f, 0.1f, 0.25f };
        }
    }

    /// <summary>
    /// ShowVideoEvent passes both names to the view and ends when the view raises OnVideoHidden.
    /// IsBlocking reports true.
    /// </summary>
    [System.Serializable]
    public class ShowVideoEventData : CutsceneEventInfoData
    {
        [File("Assets\\Videos\\", "", false)]
        [SerializeField]
        public string Name;

        [File("Assets\\Art\\Textures\\VideoCollages\\", "", false)]
        [SerializeField]
        public string ReplacementImageName;

        public override float[] GetLayoutRect()
        {
            return new float[4] { 0.1f, 0.25f, 0.2f, 0.25f };
        }

        public override bool IsBlocking()
        {
            return true;
        }
    }

    /// <summary>
    /// StartSMSConversationEvent loads Background as a Sprite and passes the Left and Right
    /// character names to the view.
    /// </summary>
    [System.Serializable]
    public class StartSMSConversationEventData : CutsceneEventInfoData
    {
        [SerializeField]
        public ResourcesAsset Background;

        [SerializeField]
        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "", false)]
        public string Left;

        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "", false)]
        [SerializeField]
        public string Right;

        public override float[] GetLayoutRect()
        {
            return new float[6] { 0.16f, 0.2f, 0.05f, 0.1f, 0.05f, 0.1f };
        }
    }

    [System.Serializable]
    public class StopFXEventData : CutsceneEventInfoData
    {
        /// <summary>
        /// The name StopFXEvent hands to Cutscene.RemoveFX when it ends.
        /// </summary>
        [SerializeField]
        [File("Assets\\Art\\FX\\Resources\\", "prefab", false)]
        public string FX;

        public override float[] GetLayoutRect()
        {
            return new float[2] { 0.1f, 0.2f };
        }
    }
    
    [System.Serializable]
    public class StopSMSConversationEventData : CutsceneEventInfoData
    {
    }

    [System.Serializable]
    public class SwapMaterialsEventData : CutsceneEventInfoData
    {    
        [SerializeField]
        [File("Assets\\Prefabs\\CutsceneElements\\Characters\\", "", false)]
        public string Name;

        public override float[] GetLayoutRect()
        {
            return new float[2] { 0.1f, 0.1f };
        }
    }

    /// <summary>
    /// SwipeEvent compares X and Y with the swipe's viewport position, so the 0.5, 0.5 default is
    /// the screen centre and Range is the allowed distance. A Down direction also reverses the
    /// finger animation.
    /// </summary>
    [System.Serializable]
    public class SwipeEventData : CutsceneEventInfoData
    {
        [SerializeField]
        public float X = 0.5f;

        [SerializeField]
        public float Y = 0.5f;

        [SerializeField]
        public float Range = 0.1f;

        [SerializeField]
        public FingerInput.SwipeType Direction = FingerInput.SwipeType.Up;

        public override float[] GetLayoutRect()
        {
            // Eight entries, one pair each for X, Y, Range and Direction.
            return new float[] { 0.1f, 0.05f, 0.1f, 0.05f, 0.1f, 0.05f, 0.1f, 0.15f };
        }
    }

    [System.Serializable]
    public class WaitEventData : CutsceneEventInfoData
    {
        /// <summary>
        /// Seconds. WaitEvent accumulates Time.deltaTime until this is reached, so 0 or a negative
        /// value ends the wait on its first execution.
        /// </summary>
        public float Time;

        public override float[] GetLayoutRect()
        {
            return new float[] { 0.1f, 0.25f };
        }

        public override bool IsBlocking()
        {
            return true;
        }
    }

    /// <summary>
    /// Base for every parameter type. As a ScriptableObject, each info is its own Unity object. The
    /// Blocking field and the IsBlocking method are separate, and neither reads the other.
    /// </summary>
    [System.Serializable]
    public class CutsceneEventInfoData : ScriptableObject
    {
        public bool Blocking = true;

        public virtual float[] GetLayoutRect()
        {
            // A one-element array holding a single 0. Types with no GetLayoutRect override, such
            // as HideTextEventData and StopSMSConversationEventData, use it.
            return new float[1];
        }

        public virtual bool IsBlocking()
        {
            return false;
        }
    }

    /// <summary>
    /// The asset that CutsceneDataHolder.GetCutsceneData loads by name.
    /// </summary>
    public class CutsceneData : ScriptableObject
    {
        [SerializeField]
        public List<CutsceneEventData> m_Events = new List<CutsceneEventData>();

        public string m_FileName = string.Empty;

        public bool m_Skippable = true;
    }
}
