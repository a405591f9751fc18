/*
 * Falling sandwich pieces. Init gives each one a manager, an index and a gravity scale. A
 * collision with the manager's current top ingredient makes it kinematic on that piece and raises
 * OnIngredientSnap. Once snapped, each physics step nudges it sideways toward the horizontal
 * offset it had when it landed, so the stack follows the piece below. EnableGravity pauses and
 * resumes motion by stashing velocity, ProvokeBreakOff returns a piece to free physics, and OnWin
 * removes this component and the body.
 */
using UnityEngine;
using DRAVATRO.Audio;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class Ingredient : MonoBehaviour
{
    public delegate void IngredientSnap(Ingredient ingredient, Ingredient i_SnapTo);

    public IngredientSnap OnIngredientSnap = null;

    protected SandwichTowerManager  m_Manager = null;

    protected bool                  m_IsSnapped = false;
    protected Rigidbody2D           m_Body = null;
	/// <summary>
	/// Transform of the piece this one landed on; set only by Snap and read every physics step
	/// while snapped.
	/// </summary>
	Transform						m_PreviousIngredient = null;
	int								m_IngredientIndex;
	/// <summary>
	/// Horizontal offset, piece below minus this piece, captured at the moment of snapping.
	/// </summary>
	float							m_DeltaX = 0.0f;

    Vector2                         m_SavedVelocity = Vector2.zero;

	public int IngredientIndex { get { return m_IngredientIndex; } }
	public float SnapDeltaX { get { return m_DeltaX; } }

    protected virtual void FixedUpdate()
	{
        if (DRAVATRO.Singleton<FlowManager>.Instance.CurrentPlayState == FlowManager.PlayState.Paused)
            return;

        if (m_IsSnapped)
		{
			float currentDelta = m_PreviousIngredient.position.x - transform.position.x;

			// Closes a quarter of the drift each step and stops once within 0.01; if the offset
			// has drifted by 0.4, this piece moves 0.1 now, then 0.075, and so on.
			if (Mathf.Abs(currentDelta - m_DeltaX) > 0.01f)
			{
				transform.position += new Vector3((currentDelta - m_DeltaX) / 4.0f, 0.0f, 0.0f);
			}
		}
    }

	public void Init(SandwichTowerManager i_Manager, int i_IngredientIndex, float i_GravityFactor)
	{
		m_Body = GetComponent<Rigidbody2D>();
		m_Body.gravityScale = i_GravityFactor;
		m_Manager = i_Manager;
		m_IngredientIndex = i_IngredientIndex;
	}

	public virtual void OnWin()
	{
		Destroy(this);

		Destroy(m_Body);
	}

    public void ProvokeBreakOff()
    {
        m_Body.bodyType = RigidbodyType2D.Dynamic;
        // Tiny impulse one unit below the center, so the now dynamic body starts to move and turn
        // instead of resting in place.
        m_Body.AddForceAtPosition(new Vector2(0.0001f, 0.0001f), transform.position + Vector3.down, ForceMode2D.Impulse);

        m_IsSnapped = false;

        return;
    }

    public void EnableGravity(bool i_GravityOn)
    {
        if (i_GravityOn == true)
        {
            // Restores the velocity saved by the last false call; a true call with no earlier
            // false call restores zero.
            m_Body.velocity = m_SavedVelocity;
        }
        else
        {
            m_SavedVelocity = m_Body.velocity;
            m_Body.velocity = Vector2.zero;
        }

        return;
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        Ingredient ingredient = collision.collider.gameObject.GetComponentInChildren<Ingredient>();

        // Snapping needs the other piece to be the current top and this piece to be unsnapped,
        // within SnapXDistance horizontally and higher. A top piece that fails the distance or
        // height test gets neither a snap nor a sound, because the bounce branch runs only when
        // this first test fails.
        if (ingredient != null && m_Manager.CurrentTopIngredient == ingredient && !m_IsSnapped)
        {
            if (Mathf.Abs(transform.position.x - ingredient.transform.position.x) < m_Manager.Loader.SnapXDistance)
            {
                if (transform.position.y > ingredient.transform.position.y)
                {
                    Snap(ingredient);
                }
            }
        }
        else if (ingredient != null && !m_IsSnapped)
        {
            DRAVATRO.Singleton<AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_sandwichtower_gooditem_bounce, null);
        }
    }

    void Snap(Ingredient i_SnapTo)
    {
        m_IsSnapped = true;

        m_Body.bodyType = RigidbodyType2D.Kinematic;
        m_Body.velocity = Vector3.zero;
        m_Body.angularVelocity = 0;

		m_PreviousIngredient = i_SnapTo.transform;
		m_DeltaX = m_PreviousIngredient.position.x - transform.position.x;

        if (OnIngredientSnap != null)
            OnIngredientSnap(this, i_SnapTo);
    }
}
