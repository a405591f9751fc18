/*
 * An ingredient whose empty collision handler never snaps or plays sounds.
 */
using DRAVATRO.Audio;
using UnityEngine;

public class PlatformIngredient : Ingredient
{
	protected override void OnCollisionEnter2D(Collision2D collision)
	{
    }
}
