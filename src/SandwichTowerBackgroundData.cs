/*
 * Holds resource references for the background, tiling and accessory tiling sprites.
 */
using UnityEngine;

public class SandwichTowerBackgroundData : MonoBehaviour {

    public ResourcesAsset   m_BackgroundSprite;
    public ResourcesAsset   m_TilingBackgroundSprite;
    public ResourcesAsset   m_AccessoryTilingBackgroundSprite;	
}
