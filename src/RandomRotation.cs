using UnityEngine;
public class RandomRotation : MonoBehaviour
{
    public float m_RotationRange; // Maximum value of rotation
    public bool m_RandomRotX, m_RandomRotY, m_RandomRotZ; // Choose if a component of the GameObject should be rotated

    /// <summary>
    /// Unselected axes keep their last value: zero at first, or what was rolled before an axis was
    /// switched off.
    /// </summary>
    float m_ValueX, m_ValueY, m_ValueZ; // The value that the Object rotates by

    Transform m_Transform; // Caches this component version of Transform


    // Get component transform
    void Awake()
    {
        m_Transform = gameObject.transform;
    }


    // Executes when the script is enabled
    void OnEnable()
    {
        // Sets the Values of rotation depending on what is toggled
        if(m_RandomRotX)
        {
            // Float range, inclusive at both ends; a range of 30 gives an angle from -30 to 30
            // degrees.
            m_ValueX = Random.Range(-m_RotationRange, m_RotationRange);
        }
        if (m_RandomRotY)
        {
            m_ValueY = Random.Range(-m_RotationRange, m_RotationRange);
        }
        if (m_RandomRotZ)
        {
            m_ValueZ = Random.Range(-m_RotationRange, m_RotationRange);
        }

        // Sets the Transform local rotation depending on the valules
        m_Transform.localRotation = Quaternion.Euler(m_ValueX, m_ValueY, m_ValueZ);
    }
}
