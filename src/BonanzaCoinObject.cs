/*
 * Shows this object only when a bonanza event is running, checked once in Start.
 */
using UnityEngine;

public class BonanzaCoinObject : MonoBehaviour {

    // Use this for initialization
    void Start () {
        gameObject.SetActive(CostumeBonanzaManager.IsDuringBonanzaEvent());
    }
	
    private void PlayAnimator()
    {
    }
}
