using UnityEngine;


public class InteractivePrisonGate : MonoBehaviour
{
    private const string ANIMATION_TRIGGER = "HiddenObject.Eat";
    private Animator m_SelbevelAnimator;
    private Animator m_ShaggyAnimator;

    /// <summary>
    /// Triggers the eat animation of Selbevel and Shaggy at the prison gates.
    /// </summary>
    void Start()
    {
        // Children are found by name; any missing node or animator ends setup there, so Shaggy is
        // triggered only if Selbevel was.
        Transform selbevelChild = GenericFunctions.FindNode(this.transform, "chaSelbevel");
        if (selbevelChild == null)
        {
            return;
        }

        m_SelbevelAnimator = selbevelChild.GetComponent<Animator>();
        if (m_SelbevelAnimator == null)
        {
            return;
        }
        m_SelbevelAnimator.SetTrigger(ANIMATION_TRIGGER);

        Transform shaggyChild = GenericFunctions.FindNode(this.transform, "chaShaggy");
        if (shaggyChild == null)
        {
            return;
        }

        m_ShaggyAnimator = shaggyChild.GetComponent<Animator>();
        if (m_ShaggyAnimator == null)
        {
            return;
        }
        m_ShaggyAnimator.SetTrigger(ANIMATION_TRIGGER);
    }
}
