/*
 * An ingredient that stays kinematic for its first 0.75 seconds of physics steps, then falls. It
 * destroys up to m_IngredientsToBreak ingredients it hits and then removes itself; touching the
 * platform removes it at once.
 */
using UnityEngine;
using DRAVATRO.Audio;

public class ObstacleIngredient : Ingredient
{
	int m_IngredientsToBreak = 2;
    float m_SecondsBeforeFall = 0.75f;

	public int IngredientsToBreak
	{ set { m_IngredientsToBreak = value; } }

    protected void Start()
    {
        m_Body.bodyType = RigidbodyType2D.Kinematic;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (m_SecondsBeforeFall > 0.0f)
        {
            m_SecondsBeforeFall -= Time.fixedDeltaTime;
            if (m_SecondsBeforeFall < 0.0f)
            {
                m_Body.bodyType = RigidbodyType2D.Dynamic;
            }
        }

		// Once below the bottom edge of the main camera's view, it stops destroying anything it
		// touches.
		if (transform.position.y < Camera.main.transform.position.y - Camera.main.orthographicSize)
		{
			m_IngredientsToBreak = 0;
		}
    }

    /// <summary>
    /// Does not call the base handler, so an obstacle never snaps; the wrong item sound plays on
    /// every ingredient contact.
    /// </summary>
    protected override void OnCollisionEnter2D(Collision2D collision)
    {
		Ingredient ingredient					= collision.collider.gameObject.GetComponentInChildren<Ingredient>();

		if(ingredient != null)
		{
			if(ingredient is PlatformIngredient)
			{
				m_Manager.DestroyIngredient(this);
			}
			else if(m_IngredientsToBreak > 0)
			{
				m_Manager.DestroyIngredient(ingredient);
				--m_IngredientsToBreak;

				if(m_IngredientsToBreak == 0)
				{
					m_Manager.DestroyIngredient(this);
				}
			}

            DRAVATRO.Singleton<AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_sandwichtower_wrongitem, null);
        }
    }
}
