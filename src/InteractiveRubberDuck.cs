using UnityEngine;

/// <summary>
/// This script will attach the rubber duck
/// in it's final place
/// </summary>
public class InteractiveRubberDuck : MonoBehaviour
{
	void Start () 
    {
        GameObject duckObject = GameObject.Find("HiddenObjectTransform");
        transform.SetParent(duckObject.transform);
        // Zeroing the local position places the duck exactly on the anchor.
        transform.localPosition = Vector3.zero;
	}

}
