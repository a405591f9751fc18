using UnityEngine;
using TMPro;
using DRAVATRO;

// Allows class to be assigned to a game object
public class WaitPopup : BaseWindow 
{
}
