/*
 * Sends its GameObject back to PoolManager once m_ReturnIn seconds have passed since the pool
 * started it.
 */
using UnityEngine;
using DRAVATRO;


public class ReturnToPool : MonoBehaviour
{

    public float m_ReturnIn = 1.5f;

    float m_Timer = -1;

	// Use this for initialization
	void PoolOnStart () 
    {
        m_Timer = Time.time;
	}

    void PoolOnDestroy()
    {
        m_Timer = -1;

    }
	
	// Update is called once per frame
	void Update () 
    {
	    // -1 marks the idle state; it is reset on pool destroy and right after returning, so each
	    // start triggers only one return.
	    if(m_Timer == -1)
            return;

        if(Time.time - m_Timer >= m_ReturnIn)
        {
            Singleton<PoolManager>.Instance.PoolObject(this.gameObject);
            m_Timer = -1;
        }
        
	}
}
