/*
 * Drives a character linked through AnimatedTrigger from the tombstone's animator callbacks. The
 * character's mesh and costume root stay hidden except while the move-idle state runs, and the
 * tombstone's collider is off while it moves.
 */
using UnityEngine;
using System.Collections;
using CutsceneSystem;
using CostumeSystem;

/// <summary>
/// Handles Daphnes character mess up and fix
/// </summary>
public class InteractiveTombstone : MonoBehaviour
{
    [SerializeField]
    private BoxCollider2D m_Collider;

    private CutsceneCharacter m_Character;
    private CostumeCharacter m_CostumeCharacter;

    void Start()
    {
        // Requires an AnimatedTrigger whose Character carries both a CutsceneCharacter and a
        // CostumeCharacter component.
        m_Character = GetComponent<AnimatedTrigger>().Character.GetComponent<CutsceneCharacter>();
        m_CostumeCharacter = m_Character.GetComponent<CostumeCharacter>();

        m_Character.MeshObject.SetActive(false);
        m_CostumeCharacter.FashionRoot.SetActive(false);
    }

    public void OnMove_Start()
    {
        m_Collider.enabled = false;
    }

    public void OnMove_Ended()
    {
        m_Collider.enabled = true;
    }

    /// <summary>
    /// called by animator on state enter.
    /// </summary>
    public void OnMoveIdle_Enter()
    {
        m_Character.SetTrigger("HiddenObject.Tombstone", null);

        StartCoroutine(DelayMeshActivation());
    }
    
    /// <summary>
    /// called by animator on state exit.
    /// </summary>
    public void OnMoveIdle_Exit()
    {
        m_Character.MeshObject.SetActive(false);
        m_CostumeCharacter.FashionRoot.SetActive(false);
    }

    private IEnumerator DelayMeshActivation()
    {
        // A zero wait still resumes on a later frame, so the mesh appears only after the Tombstone
        // trigger has been set.
        yield return new WaitForSeconds(0.0f);
        m_Character.MeshObject.SetActive(true);
        m_CostumeCharacter.FashionRoot.SetActive(true);
    }
    
}
