using UnityEngine;

/// <summary>
/// Moves its object, in world space, from where it is at Begin to GoalPosition over m_Time
/// seconds, then calls OnMoveEnded once.
/// </summary>
public class MoveTo : MonoBehaviour
{
    public delegate void MoveEnded(MoveTo i_MoveTo);

    public float m_Time = 1f;
    public Vector3 GoalPosition;
    /// <summary>
    /// A plain field, so callers may assign it as well as add to it.
    /// </summary>
    public MoveEnded OnMoveEnded;

    private Vector3 m_StartPosition;
    private float m_Timer;
    private bool m_Moving;

    /// <summary>
    /// The move ends in a later Update, never inside this call, so a handler added just after
    /// Begin is still called.
    /// </summary>
    public void Begin()
    {
        m_StartPosition = transform.position;
        m_Timer = 0f;
        m_Moving = true;
    }

    /// <summary>
    /// Leaves the object where it is and does not call OnMoveEnded.
    /// </summary>
    public void Stop()
    {
        m_Moving = false;
    }

    private void Update()
    {
        if (!m_Moving)
            return;

        m_Timer += Time.deltaTime;
        float t = m_Time > 0f ? Mathf.Clamp01(m_Timer / m_Time) : 1f;
        transform.position = Vector3.Lerp(m_StartPosition, GoalPosition, t);

        if (t >= 1f)
        {
            m_Moving = false;
            if (OnMoveEnded != null)
                OnMoveEnded(this);
        }
    }
}
