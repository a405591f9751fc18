/*
 * Adds fading, material swapping, tap input and random idle and voice choices to an animated
 * cutscene element. FadeToBlack and FadeToWhite collect the materials of child skinned meshes,
 * skipping those whose name contains "Glasses", set a start color and let Update move "_MainColor"
 * toward the target each frame. On arrival Update fires and clears OnFadeEnded, then sets all
 * those materials back to white. Taps from the FingerInput are forwarded as OnTap with this
 * character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using RenneVan;
using UnityEngine.EventSystems;

namespace CutsceneSystem
{

    public class CutsceneCharacter : CutsceneAnimatedElement
    {

        [SerializeField] private GameObject m_Visual = null;
        [SerializeField] private GameObject m_Mesh = null;

        /// <summary>
        /// Only its red channel is read: it decides whether Update raises or lowers the color.
        /// </summary>
        private Color m_FadeTargetColor;
        [SerializeField] private List<Material> m_AlternateMats = new List<Material>();

        private bool m_IsFading = false;

        /// <summary>
        /// Reused by GetMaterialsToFade; Update reads its first entry as the current fade value.
        /// </summary>
        private List<Material> m_MaterialsToFade = new List<Material>();

        /// <summary>
        /// Seconds for a full fade from 0 to 1 or back.
        /// </summary>
        private float m_FadeTime = 0.4f;

        [SerializeField] private FingerInput m_Input = null;
        [SerializeField] private GameObject m_Collider = null;

        [HideInInspector]
        public SideType Side;

        [HideInInspector]
        public CutsceneBubble SpeakBubble = null;
        [HideInInspector]
        public string CharacterName;

        [SerializeField] private Transform m_BubblePosition = null;

        public Transform BubblePosition { get { return m_BubblePosition; } }
        public GameObject Visual { get { return m_Visual; } }
        public GameObject MeshObject { get { return m_Mesh; } }

        [SerializeField] private VOInfo[] m_HubVos = new VOInfo[0];

        [SerializeField] private bool m_Villain;
        public bool IsVillain { get { return m_Villain; } }

        [Serializable]
        public class VOInfo
        {
            /// <summary>
            /// Stored as an enum member name and parsed on each read.
            /// </summary>
            [SerializeField, EnumGroup(typeof(RenneVan.AudioID_Global), "")]
            private string m_VO;
            public RenneVan.AudioID_Global VO
            {
                get
                {
                    // An empty name gives NONE; a name that is not a member makes Enum.Parse throw
                    // ArgumentException.
                    if (string.IsNullOrEmpty(m_VO))
                    {
                        return RenneVan.AudioID_Global.NONE;
                    }
                    else return (RenneVan.AudioID_Global)Enum.Parse(typeof(RenneVan.AudioID_Global), m_VO);
                }
            }
        }

        public delegate void FadeEnded();
        public Action<CutsceneCharacter> OnTap;
        /// <summary>
        /// Callbacks passed to FadeToBlack or FadeToWhite are added here, so several can accumulate
        /// before a fade ends.
        /// </summary>
        public FadeEnded OnFadeEnded;

        #region FADE

        /// <summary>
        /// Trades the renderer's materials with the alternates and keeps the old ones as the new
        /// alternates, so a second call restores the first set.
        /// </summary>
        public void SwapMaterials()
        {
            // Looks only at m_Mesh itself, while the fade searches its children.
            SkinnedMeshRenderer renderer = m_Mesh.GetComponent<SkinnedMeshRenderer>();
            if(renderer != null && m_AlternateMats.Count > 0)
            {
                List<Material> tmp = new List<Material>();
                tmp = m_AlternateMats;
                m_AlternateMats = renderer.materials.ToList();
                renderer.materials = tmp.ToArray();
            }
        }
            
        public void ActivateCollider(bool i_Activate = true)
        {
            m_Collider.SetActive(i_Activate);
        }

        public void FadeToBlack(float i_FadeTime, FadeEnded i_FadeEndedCallback = null)
        {
            if (i_FadeEndedCallback != null)
            {
                OnFadeEnded += i_FadeEndedCallback;
            }

            m_FadeTime = i_FadeTime;

            // Starting from white means the fade runs from 1 down to 0.
            m_MaterialsToFade = GetMaterialsToFade();
            foreach (Material material in m_MaterialsToFade)
            {
                material.SetColor("_MainColor", Color.white);
            }

            m_IsFading = true;
            m_FadeTargetColor = Color.black;
        }

        public void FadeToWhite(float i_FadeTime, FadeEnded i_FadeEndedCallback = null)
        {
            if (i_FadeEndedCallback != null)
            {
                OnFadeEnded += i_FadeEndedCallback;
            }

            m_FadeTime = i_FadeTime;

            m_MaterialsToFade = GetMaterialsToFade();
            foreach (Material material in m_MaterialsToFade)
            {
                material.SetColor("_MainColor", Color.black);
            }

            m_IsFading = true;
            m_FadeTargetColor = Color.white;
        }

        private List<Material> GetMaterialsToFade()
        {
            m_MaterialsToFade.Clear();

            SkinnedMeshRenderer[] meshes = m_Mesh.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            for (int i = 0; i < meshes.Length; i++)
            {
                // Meshes whose name contains "Glasses" keep their colors during fades.
                if (!meshes[i].name.Contains("Glasses"))
                {
                    // Renderer.materials returns per-renderer material instances, so color changes
                    // affect this character only.
                    m_MaterialsToFade.AddRange(meshes[i].materials.ToList());
                }
            }

            return m_MaterialsToFade;
        }

        /// <summary>
        /// Run after every fade, so a character faded to black returns to white right after its
        /// callbacks.
        /// </summary>
        private void SetToWhite()
        {
            List<Material> materials = GetMaterialsToFade();
            foreach (Material material in materials)
            {
                material.SetColor("_MainColor", Color.white);
            }
        }

        protected override void Update()
        {
            base.Update();
            if (m_IsFading)
            {
                Color col = m_MaterialsToFade[0].GetColor("_MainColor");
                // The step is plus or minus deltaTime over fadeTime: with fadeTime 0.4 and a 0.02
                // s frame it is 0.05, so a fade to black takes 20 frames from 1 to 0.
                float newValue = (Time.deltaTime / m_FadeTime) * (m_FadeTargetColor.r - 0.5f) * 2;
                // Clamping lands the value exactly on 0 or 1, which lets the target check below
                // succeed.
                float safeValue = Mathf.Clamp01(col.r + newValue);
                col = new Color(safeValue, safeValue, safeValue);
                foreach (Material mat in m_MaterialsToFade)
                {
                    mat.SetColor("_MainColor", col);
                }

                if (m_MaterialsToFade[0].GetColor("_MainColor") == m_FadeTargetColor)
                {
                    m_IsFading = false;

                    if (OnFadeEnded != null)
                    {
                        // The delegate is copied and cleared before the call, so a callback that
                        // starts a new fade with its own callback is not wiped out.
                        FadeEnded fadeEnded = OnFadeEnded;
                        OnFadeEnded = null;
                        fadeEnded();
                    }

                    SetToWhite();
                }
            }
        }

        #endregion
        private void Awake()
        {
            // Tap input is hooked only when a FingerInput is assigned.
            if(m_Input != null)
            {
                m_Input.Down_Evt += OnPointer_Down;
            }
        }

        private void OnPointer_Down(PointerEventData i_Data)
        {
            if(this.OnTap != null)
            {
                OnTap(this);
            }
        }
        public void ShuffleIdleBreakers ()
        {
            // Random.Range with ints excludes the upper bound, so this sets 0 or 1.
            GetAnimator().SetFloat("Idle.Variety", UnityEngine.Random.Range(0, 2));
        }
        public AudioID_Global GetRandomHUBVO()
        {
            if(m_HubVos.Length == 0)
            {
                return AudioID_Global.NONE;
            }
            // Picks one of the configured voice entries uniformly; an empty array gives NONE
            // above.
            int outputIndex = UnityEngine.Random.Range(0, m_HubVos.Length);
            return m_HubVos[outputIndex].VO;
        }

    }
}
