/*
 * Result window adding no behaviour beyond BaseWindow.
 */
using UnityEngine;
using DRAVATRO;

public class MinigameResultWindow : BaseWindow
{
}
