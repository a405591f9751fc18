/*
 * Button handler that asks the WindowManager singleton to open the BuyOnDVDPopup window, with null
 * as the second argument.
 */
using UnityEngine;

using DRAVATRO;

/**************************************/
public class PromoLevelButton : MonoBehaviour
{
    /**************************************/
    // INTERACTION
    public void ShowBuyDVDPopup()
    {
        Singleton<WindowManager>.Instance.AddWindow( WindowID.ID.BuyOnDVDPopup, null );
    }
}
