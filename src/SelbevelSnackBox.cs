/*
 * LaunchSecondaryAnimation activates the effect object, sets its image to the native size and
 * plays a sound through the AudioManager singleton. CompleteFX sends "OnFXDone" to the popup
 * object. OnFX_Moved, which matches MoveTo.OnMoveEnded, unsubscribes itself and then calls
 * OnFXDone if it is set.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using DRAVATRO;

using DRAVATRO.Audio;



/**************************************/
public class SelbevelSnackBox : MonoBehaviour
{
    [SerializeField]
    private GameObject m_SelbevelSnackBoxPopup = null;
    [SerializeField]
    private GameObject m_SelbevelBoxFX = null;
    [SerializeField]
    private UnityEngine.UI.Image m_SelbevelBoxImage = null;

    public Action OnFXDone = null;

    //           SHOW
    public void LaunchSecondaryAnimation()
    {
        m_SelbevelBoxFX.SetActive(true);
        m_SelbevelBoxImage.SetNativeSize();
        m_SelbevelBoxFX.gameObject.SetActive(true);

        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_movement_scoobysnack_to_score, null);        
    }    

    private void OnFX_Moved(MoveTo i_MovingItem)
    {
        // Unsubscribing first means each subscription triggers the handler only once.
        i_MovingItem.OnMoveEnded -= OnFX_Moved;

        if (OnFXDone != null)
        {
            OnFXDone();
        }
    }

    public void CompleteFX()
    {
        m_SelbevelSnackBoxPopup.SendMessage("OnFXDone");
    }
}
