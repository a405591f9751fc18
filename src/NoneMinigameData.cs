/*
 * MinigameData subtype that adds no fields and overrides nothing.
 */
using UnityEngine;

public class NoneMinigameData : MinigameData
{
}
