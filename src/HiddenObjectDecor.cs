/*
 * Scenery variant of HiddenObject whose rate getters return 100 appearance and 0 validity for
 * every difficulty while the setters discard input, so serialized rates have no effect. The loader
 * also keeps every decor regardless of rates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HiddenObjectDecor : HiddenObject
{
    #region Properties

	public override Dictionary<MysteryUtility.eMinigameDifficulty, float> AppearanceRates
	{
		get
		{
			Dictionary<MysteryUtility.eMinigameDifficulty, float> rates = new Dictionary<MysteryUtility.eMinigameDifficulty, float>();
			rates.Add(MysteryUtility.eMinigameDifficulty.EASY, 100f);
			rates.Add(MysteryUtility.eMinigameDifficulty.MEDIUM, 100f);
			rates.Add(MysteryUtility.eMinigameDifficulty.HARD, 100f);
			return rates;
		}
		set
		{
			// Just insure that decors always appear.
		}
	}

	public override Dictionary<MysteryUtility.eMinigameDifficulty, float> ValidityRates
	{
		get
		{
			Dictionary<MysteryUtility.eMinigameDifficulty, float> rates = new Dictionary<MysteryUtility.eMinigameDifficulty, float>();
			rates.Add(MysteryUtility.eMinigameDifficulty.EASY, 0f);
			rates.Add(MysteryUtility.eMinigameDifficulty.MEDIUM, 0f);
			rates.Add(MysteryUtility.eMinigameDifficulty.HARD, 0f);
			return rates;
		}
		set
		{
			// Just insure that decors are never considered for an object to be found.
		}
	}
	#endregion

	/// <summary>
	/// Replaces the base Start entirely: no tap subscription or animator setup, only the furniture
	/// material (its Flashlight variant in the FlashlightSearch scene) and the texture rebuild.
	/// </summary>
	protected override void Start()
    {
        if (SceneManager.GetActiveScene().name == "FlashlightSearch")
        {
            SetMaterial(GetObjectMaterialName() + "Flashlight");
        }
        else
        {
            SetMaterial(GetObjectMaterialName());
        }
        ResetTexture();
    }

    protected override void Update()
    {
    }

    public override string GetObjectMaterialName()
    {
        return "_spriteColorAdjust_Furnitures";
    }
}
