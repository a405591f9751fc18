using System;
using System.Collections;
using System.Collections.Generic;
using DRAVATRO;
using TMPro;
using UnityEngine;

namespace TutorialSystem
{
    /// <summary>
    /// Overlay that shows the current state of a tutorial: a fade (or the alternate one), a text
    /// bubble, a next button, and the state's interactive items lifted above the fade with a
    /// pointer on them. A tap on the next button or on a fade (both wired to OnClick_Resume)
    /// raises OnResume; the requester decides what that completes.
    /// </summary>
    public class TutorialWindow : BaseWindow
    {
        //
        // Member variables
        //

        [Header("Tutorial")]
        [SerializeField] private GameObject m_Fade = null;
        [SerializeField] private GameObject m_AlternateFade = null;
        /// <summary>
        /// Active while the state blocks the inputs of what lies below the window.
        /// </summary>
        [SerializeField] private GameObject m_InputBlocker = null;
        [SerializeField] private GameObject m_TextPanel = null;
        [SerializeField] private TextMeshProUGUI m_TextLabel = null;
        [SerializeField] private GameObject m_NextButton = null;
        /// <summary>
        /// Items of a state with m_Convert set are put under this transform, above the fade.
        /// </summary>
        [SerializeField] private Transform m_InteractiveObjectTransform = null;
        [SerializeField] private TutorialFinger m_Finger = null;
        [SerializeField] private TutorialFinger m_Arrow = null;

        public Action OnResume;

        private Tutorial m_Tutorial;
        private List<TutorialInteractiveItem> m_Items = new List<TutorialInteractiveItem>();
        private bool m_InputAllowed = true;


        //
        // Properties
        //

        public Transform InteractiveObjectTransform => m_InteractiveObjectTransform;
        public GameObject Fade => m_Fade;
        public GameObject AlternateFade => m_AlternateFade;


#region Public Interface

        public void SetTutorial(Tutorial i_Tutorial)
        {
            m_Tutorial = i_Tutorial;
            m_Tutorial.OnNextState += OnTutorial_NextState;
            m_Tutorial.OnCompleted += OnTutorial_Completed;
        }

        /// <summary>
        /// Ignored while a state's delay disables the input.
        /// </summary>
        public void OnClick_Resume()
        {
            if (!m_InputAllowed)
            {
                return;
            }

            if (OnResume != null)
            {
                OnResume();
            }
        }

#endregion


#region Private Methods

        /// <summary>
        /// Runs after the requester has filled the state. The previous state is cleared at once;
        /// the new one shows after its delay.
        /// </summary>
        private void OnTutorial_NextState(TutorialState i_State)
        {
            StopAllCoroutines();

            if (!i_State.m_KeepItems)
            {
                RestoreItems();
            }
            ShowPointer(m_Finger, false);
            ShowPointer(m_Arrow, false);
            if (!i_State.m_KeepText)
            {
                SetActive(m_TextPanel, false);
            }
            SetActive(m_NextButton, false);

            if (i_State.m_Delay > 0f)
            {
                m_InputAllowed = !i_State.m_DisableInputDuringDelay;
                SetActive(m_InputBlocker, i_State.m_BlockInputs || i_State.m_DisableInputDuringDelay);
                if (!i_State.m_KeepFade)
                {
                    ShowFade(i_State.m_Fading && i_State.m_DarkenDuringDelay, i_State.m_UseAlternateFade);
                }
                StartCoroutine(ShowStateDelayed(i_State));
            }
            else
            {
                ShowState(i_State);
            }
        }

        private IEnumerator ShowStateDelayed(TutorialState i_State)
        {
            yield return new WaitForSeconds(i_State.m_Delay);
            ShowState(i_State);
        }

        private void ShowState(TutorialState i_State)
        {
            m_InputAllowed = true;
            SetActive(m_InputBlocker, i_State.m_BlockInputs);
            if (!i_State.m_KeepFade)
            {
                ShowFade(i_State.m_Fading, i_State.m_UseAlternateFade);
            }

            if (!string.IsNullOrEmpty(i_State.m_Text))
            {
                m_TextLabel.text = Singleton<LocalizationManager>.Instance.GetString(i_State.m_Text);
                SetActive(m_TextPanel, true);
            }
            SetActive(m_NextButton, i_State.m_NextButton);

            for (int i = 0; i < i_State.m_InteractiveItems.Count; ++i)
            {
                TutorialInteractiveItem item = i_State.m_InteractiveItems[i];
                if (!m_Items.Contains(item))
                {
                    m_Items.Add(item);
                }

                if (item.m_Convert && m_InteractiveObjectTransform != null)
                {
                    item.Item.transform.SetParent(m_InteractiveObjectTransform, true);
                    GenericFunctions.SetLayerRecursively(item.Item, i_State.m_LayerName);
                }

                if (!string.IsNullOrEmpty(item.m_AnimationTrigger))
                {
                    PointAt(item, i_State.m_SpecificChildName);
                }
            }
        }

        /// <summary>
        /// The pointer goes on the item's child of the given name when it has one, offset and
        /// flipped as the item asks.
        /// </summary>
        private void PointAt(TutorialInteractiveItem i_Item, string i_ChildName)
        {
            TutorialFinger pointer = i_Item.m_FingerType == TutorialInteractiveItem.FingerType.Arrow ? m_Arrow : m_Finger;
            if (pointer == null)
            {
                return;
            }

            Transform target = i_Item.Item.transform;
            if (!string.IsNullOrEmpty(i_ChildName))
            {
                Transform child = GenericFunctions.FindNode(target, i_ChildName);
                if (child != null)
                {
                    target = child;
                }
            }

            ShowPointer(pointer, true);
            pointer.transform.position = target.position + new Vector3(i_Item.m_HandXOffset, i_Item.m_HandYOffset, 0f);
            pointer.transform.localScale = new Vector3(i_Item.m_HandXScale, i_Item.m_HandYScale, 1f);
            pointer.Trigger(i_Item.m_AnimationTrigger);
        }

        private void ShowFade(bool i_Show, bool i_Alternate)
        {
            SetActive(m_Fade, i_Show && !i_Alternate);
            SetActive(m_AlternateFade, i_Show && i_Alternate);
        }

        private void ShowPointer(TutorialFinger i_Pointer, bool i_Show)
        {
            if (i_Pointer != null)
            {
                i_Pointer.gameObject.SetActive(i_Show);
            }
        }

        private void SetActive(GameObject i_Object, bool i_Active)
        {
            if (i_Object != null)
            {
                i_Object.SetActive(i_Active);
            }
        }

        /// <summary>
        /// Puts every item back where its state found it, so none goes away with this window.
        /// </summary>
        private void RestoreItems()
        {
            for (int i = 0; i < m_Items.Count; ++i)
            {
                if (m_Items[i].Item != null)
                {
                    m_Items[i].Restore();
                }
            }
            m_Items.Clear();
        }

#endregion


#region Callbacks

        private void OnTutorial_Completed()
        {
            StopAllCoroutines();
            RestoreItems();
            m_Tutorial.OnNextState -= OnTutorial_NextState;
            m_Tutorial.OnCompleted -= OnTutorial_Completed;
        }

#endregion
    }
}
