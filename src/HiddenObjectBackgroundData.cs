/*
 * Holds the background sprite asset that HiddenObjectLoader.LoadBackground applies.
 */
using UnityEngine;

public class HiddenObjectBackgroundData : MonoBehaviour
{
	public ResourcesAsset m_BackgroundSprite;
}
