/*
 * On Start, keeps this object active only when the CostumeManager singleton reports new costumes.
 */
using CostumeSystem;

using UnityEngine;

using DRAVATRO;

/**************************************/
public class NewCostumeDisplay : MonoBehaviour
{
    /**************************************/
    void Start()
    {
        if(Singleton<CostumeManager>.Instance.HasNewCostumes())
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
