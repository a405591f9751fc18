/*
 * Hosts a cutscene character as the villain of the flashlight search and reveals it after a delay.
 * Init instantiates the character under the visual object. Show unlights and spreads any
 * LitableCharacter children, parks the character far off to the side and turns the visual towards
 * the given side. 2.5 seconds later, the character moves into place with a sound, its
 * HiddenObjectIN animation and an interrupting voice line.
 */
using UnityEngine;
using System.Collections;
using CutsceneSystem;
using DRAVATRO.Audio;
using RenneVan;

public class FlashlightVillain : MonoBehaviour
{
    [SerializeField] private GameObject m_VisualObject;
    public CutsceneCharacter Character { get { return m_Character; } }

    private CutsceneCharacter m_Character;

    public void Init(CutsceneCharacter i_CharacterPrefab)
    {
        if (i_CharacterPrefab != null)
        {
            m_Character = Instantiate(i_CharacterPrefab, m_VisualObject.transform);
            m_Character.transform.localPosition = Vector3.zero;
            m_Character.transform.localScale = Vector3.one;
        }
    }

    public void Show(SideType i_Side)
    {
        // Does nothing unless Init received a character prefab.
        if (m_Character != null)
        {
            LitableCharacter[] litableCharacters = GetComponentsInChildren<LitableCharacter>();
            for (int i = 0; i < litableCharacters.Length; i++)
            {
                litableCharacters[i].Unlit();
                // Spreads the children along z by index, so the first three sit at z -2, 0 and 2.
                litableCharacters[i].transform.localPosition = new Vector3(0, 0.5f, (i - 1) * 2);
            }
            m_Character.transform.localPosition = new Vector3(10000f, 0, 0);
            transform.localScale = Vector3.one;
            Vector3 desiredScale = m_VisualObject.transform.localScale;
            // The side's integer value multiplies the current x scale, so a negative value mirrors
            // the visual.
            m_VisualObject.transform.localScale = new Vector3((int)i_Side * desiredScale.x, desiredScale.y, desiredScale.z);
            StartCoroutine(PlayVillainAnim());
        }
    }

    private IEnumerator PlayVillainAnim()
    {
        yield return new WaitForSeconds(2.5f);
        DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_flashlight_villain_spotted);
        m_Character.transform.localPosition = new Vector3(0, 0, 4f);
        m_Character.SetTrigger("HiddenObjectIN");
        VOManager.Instance.Play(AudioID_Global.vo_various_monster_appears, VOManager.PlayMode.Interrupt);
    }
}
